namespace Symenex.IQ.Build
{
    public partial class DocumentIQ
    {
        /// <summary>
        /// The Word document this model was built from; ignored and reviewed items are kept in it.
        /// </summary>
        public Microsoft.Office.Interop.Word.Document WordDocument { get; private set; }
    }
}
