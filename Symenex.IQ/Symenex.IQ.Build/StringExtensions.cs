namespace Symenex.IQ.Build
{
    /// <summary>
    /// String helpers shared by the filters.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// A 64-bit hash (FNV-1a) of the text. It is kept in documents, so it must stay the same
        /// from run to run, unlike string.GetHashCode.
        /// </summary>
        public static long GetHashCode64(this string text)
        {
            unchecked
            {
                ulong hash = 14695981039346656037UL;
                foreach (char c in text)
                {
                    hash = (hash ^ c) * 1099511628211UL;
                }
                return (long)hash;
            }
        }
    }
}
