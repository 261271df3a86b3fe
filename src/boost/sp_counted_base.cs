namespace boost.detail
{
    /// <summary>
    /// A shared pointer's control block: how many shared pointers use the object.
    /// </summary>
    internal struct sp_counted_base
    {
        public int use_count_;
    }

    internal unsafe struct shared_count
    {
        public sp_counted_base* pi_;
    }

    internal static unsafe class sp_counted_base_native
    {
        /// <summary>
        /// Drops one use; the last use frees the control block.
        /// </summary>
        public static void release(sp_counted_base* pi)
        {
            if (--pi->use_count_ == 0)
                CrtMemory.Delete(pi, sizeof(sp_counted_base));
        }
    }
}
