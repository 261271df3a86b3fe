/*
 * Mirrors an eight-byte native shared pointer so that managed code can run its destructor in
 * place.
 */
namespace boost
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass]
    internal struct global_downloader_shared_ptr
    {
        [SpecialName]
        unsafe public static void Destruct(global_downloader_shared_ptr* sharedPtr)
        {
            // The shared count starts four bytes in, after the stored pointer; it is released only
            // when pi_ is non-null, so an empty pointer needs no release.
            detail.shared_count* count = (detail.shared_count*)((byte*)sharedPtr + 4);
            if (count->pi_ != null)
            {
                detail.sp_counted_base_native.release(count->pi_);
            }
        }
    }
}
