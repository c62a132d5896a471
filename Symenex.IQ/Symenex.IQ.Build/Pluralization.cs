namespace Symenex.IQ.Build
{
    /// <summary>
    /// Singular and plural forms of terms.
    /// </summary>
    public partial class Pluralization
    {
        /// <summary>
        /// Singularize: the forms to search for a defined term (other defined terms left out).
        /// Deterministic: every form, to find the defined term a found term belongs to.
        /// </summary>
        public enum PluralizationType
        {
            Singularize,
            Deterministic,
        }
    }
}
