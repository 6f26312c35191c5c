namespace cliext
{
    /// <summary>
    /// Limits used for sorting.
    /// </summary>
    internal class _ISort
    {
        /// <summary>
        /// Limiting size for a partition.
        /// </summary>
       public const int MaxSize = 32;
    }

    /// <summary>
    /// A flag that is always set.
    /// </summary>
    internal struct EnabledFlag
    {
        /// <summary>
        /// A static field, not a constant, so it can be changed at run time for every user.
        /// </summary>
        public static bool value = true;
    }
}
