/*
 * Twenty-one run scopes, numbered implicitly 0 (AccumulativeSections) to 20 (Sync) in declaration
 * order; None is 13, so an unset eRunScope reads as AccumulativeSections, not None.
 */
namespace Symenex.IQ.Build
{
    public enum eRunScope
    {
        AccumulativeSections,
        AfterLoad,
        AllStories,
        Both,
        ClearAndLoadAllSelected,
        DOCUMENT_RUN,
        DocGroup,
        Document,
        DocumentLevel,
        DocumentResult,
        Either,
        Element,
        GROUP_GROUPLEVEL,
        None,
        OnLoadCurrentDocumentAsync,
        PreProcessor,
        ProcessRunSingleDocument,
        RunScopeAllSolutions,
        Selected,
        Single,
        Sync,
    }
}
