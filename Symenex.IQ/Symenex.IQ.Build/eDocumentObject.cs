/*
 * Four members, implicitly 0 (DocInstance, the default) to 3 (idoRelationships).
 */
namespace Symenex.IQ.Build
{
    public enum eDocumentObject
    {
        DocInstance,
        Paragraph,
        Word,
        idoRelationships,
    }
}
