// Stand-in for Word's Document (the host program cannot run here).
namespace Microsoft.Office.Interop.Word
{
    public partial class Document
    {
    }
}
