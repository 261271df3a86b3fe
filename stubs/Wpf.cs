// Stand-in for WPF, which does not run here: a licence dialog's owner window, and the interop namespace.
namespace System.Windows
{
    public class Window { }
}

namespace System.Windows.Interop { }
