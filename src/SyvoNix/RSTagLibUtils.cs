/*
 * Declares an internal unsafe class in the SyvoNix namespace with no members.
 */
namespace SyvoNix
{
    using TormeraComponents.MetadataAttachment;
    using TormeraComponents;

    internal unsafe class RSTagLibUtils
    {
    }
}
