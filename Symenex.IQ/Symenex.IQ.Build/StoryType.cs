/*
 * Enumerates four story kinds: endnote, footnote, main story and paragraphs.
 */
namespace Symenex.IQ.Build
{
    public enum StoryType
    {
        EndNoteStory,
        FootNoteStory,
        MainStory,
        Paragraphs,
    }
}
