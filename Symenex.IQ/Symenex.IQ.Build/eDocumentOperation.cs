/*
 * Four members, implicitly 0 (Adding, the default) to 3 (idoNewInstancesInParagraphs).
 */
namespace Symenex.IQ.Build
{
    public enum eDocumentOperation
    {
        Adding,
        ReprocessPiece,
        RequestReprocessParagraph,
        idoNewInstancesInParagraphs,
    }
}
