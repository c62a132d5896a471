/*
 * Opens one Word document, finds a filter by its Id among the filter assembly's types, runs it
 * after its preprocessors and prints its result tree and menu labels. Given a menu label and an
 * item text as well, it runs that command on the first matching item, reprocesses the filter in
 * refresh mode, saves the document and prints again. The Id "SettingsAssistant" instead resolves
 * and runs the defined-terms settings assistant through a Unity container. Host holds the
 * document, its DocumentIQ and run data, one dispatcher and the set of preprocessor names already
 * run, shared by every Run on that Host. Main returns 2 for bad usage or an unknown Id, 1 when the
 * command did not run, 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using Symenex.Filters;
using Symenex.Filters.IgnoredTerms;
using Symenex.Filters.SettingsAssistant;
using Symenex.Helpers.Events;
using Symenex.Helpers.Events.Arguments;
using Symenex.IQ.Build;
using Symenex.IQ.Build.SettingsAssistant;
using Unity;
using Document = Microsoft.Office.Interop.Word.Document;

namespace Symenex.Example
{
    /// <summary>
    /// Does the host's part for one filter on one .docx:
    /// Symenex.Example.exe DOCUMENT.docx FILTER_ID ["MENU LABEL" "RESULT TEXT"]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Three arguments are refused: a menu label needs the item text to go with it.
            if (args.Length != 2 && args.Length != 4)
            {
                Console.Error.WriteLine("usage: Symenex.Example.exe DOCUMENT.docx FILTER_ID [\"MENU LABEL\" \"RESULT TEXT\"]");
                return 2;
            }
            var host = new Host(args[0]);
            // Checked before any filter lookup, so this name takes precedence even over a filter
            // with that Id.
            if (args[1] == "SettingsAssistant")
            {
                host.RunSettingsAssistant(Console.Out);
                return 0;
            }
            IFilter filter = host.CreateFilter(args[1]);
            if (filter == null)
            {
                Console.Error.WriteLine("no filter with Id " + args[1]);
                return 2;
            }
            DataResult dataResult = host.Run(filter);
            Host.Print(dataResult, Console.Out);
            if (args.Length == 4)
            {
                // False when no item matches the text, the item's level has no command with that
                // label, or its can-execute check or action returns false.
                if (!host.Execute(dataResult, args[2], args[3]))
                {
                    Console.Error.WriteLine("command not run: " + args[2] + " on " + args[3]);
                    return 1;
                }
                // Reprocesses into the same DataResult, so the second print shows the state after
                // the command.
                dataResult = host.Refresh(filter, dataResult);
                // Saved only after a command has run successfully.
                host.Document.Save();
                Console.WriteLine();
                Host.Print(dataResult, Console.Out);
            }
            return 0;
        }
    }

    /// <summary>
    /// The add-in's part: builds the document and run data, runs a filter with its preprocessors,
    /// offers its menu commands and refreshes after one.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Filters and preprocessors are all found by reflection in the assembly that defines
        /// Common.
        /// </summary>
        private static readonly Assembly FiltersAssembly = typeof(Common).Assembly;
        /// <summary>
        /// The dispatcher of the thread that builds the Host, handed to every filter and
        /// preprocessor it runs.
        /// </summary>
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
        /// <summary>
        /// Shared by all Run calls on this Host, including an owner filter's run, so a preprocessor
        /// already run for the owner is skipped for the view.
        /// </summary>
        private readonly HashSet<string> _preProcessorsRun = new HashSet<string>();

        public Host(string path)
        {
            Document = Document.Open(path);
            DocumentIQ = new DocumentIQ(Document);
            DataObjectIQ = new DataObjectIQ();
            // The document's full name goes into run data before the DocumentIQ run data is set.
            DataObjectIQ.SetRunData("rd_documentfullname", Document.FullName);
            DataObjectIQ.SetDocumentRunData(DocumentIQ);
            // Logging follows the same variable that Logger reads for its file path: set it and
            // both logging and its file are chosen.
            DataObjectIQ.LoggingEnabled = Environment.GetEnvironmentVariable("SYMENEX_LOG_FILE") != null;
        }

        public Document Document { get; private set; }
        public DocumentIQ DocumentIQ { get; private set; }
        public DataObjectIQ DataObjectIQ { get; private set; }

        /// <summary>
        /// The filter whose Id is filterId, handed the Word document where it takes one.
        /// </summary>
        public IFilter CreateFilter(string filterId)
        {
            // Every candidate is instantiated (non-public constructors allowed) just to read its
            // Id, so constructors of earlier types run too; the first match wins and null means
            // none matched.
            foreach (Type type in FiltersAssembly.GetTypes().Where(t => !t.IsAbstract && typeof(IFilter).IsAssignableFrom(t)))
            {
                var filter = (IFilter)Activator.CreateInstance(type, true);
                if (filter.Id == filterId)
                {
                    // Only a writable property named Document receives the Word document; other
                    // filters get nothing.
                    PropertyInfo document = type.GetProperty("Document");
                    if (document != null && document.CanWrite)
                    {
                        document.SetValue(filter, Document);
                    }
                    return filter;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a filter after its preprocessors. A view of ignored items that is a filter of its
        /// own (namespace IgnoredTerms.FILTER_ID) reads the lists that its filter makes: the
        /// add-in shows it under that filter, so that filter runs first.
        /// </summary>
        public DataResult Run(IFilter filter)
        {
            Type type = filter.GetType();
            // Example: a filter whose type derives directly from object and lives in namespace
            // "<IgnoredTermList's namespace>.X" gets the filter with Id "X" as owner; derived
            // types never do, and if no filter has Id X the view runs alone. The owner's own
            // result is discarded.
            IFilter owner = type.BaseType == typeof(object) && type.Namespace.StartsWith(typeof(IgnoredTermList).Namespace + ".") ? CreateFilter(type.Namespace.Split('.').Last()) : null;
            if (owner != null)
            {
                Run(owner);
            }
            // Preprocessors run before the DataResult is created and the filter processes.
            RunPreProcessors(filter.PreProcessors, _preProcessorsRun);
            DataResult dataResult = filter.CreateDataResult(filter.Id, _dispatcher);
            filter.Process(dataResult, DocumentIQ, DataObjectIQ, _dispatcher);
            return dataResult;
        }

        /// <summary>
        /// Runs each named preprocessor once, its own preprocessors first.
        /// </summary>
        private void RunPreProcessors(IEnumerable<string> ids, HashSet<string> done)
        {
            foreach (string id in ids)
            {
                // Add returns false for a name already run or being run; marking before the
                // recursion below also stops a cycle such as A needing B needing A.
                if (!done.Add(id))
                {
                    continue;
                }
                // Matched by class name, not by an Id property; the first non-abstract
                // IPreProcessor with that name is used.
                Type type = FiltersAssembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(IPreProcessor).IsAssignableFrom(t) && t.Name == id);
                if (type == null)
                {
                    // Another pack of the add-in provides it; this pack doesn't.
                    Console.Error.WriteLine("preprocessor " + id + " is not in this pack: skipped");
                    continue;
                }
                var preProcessor = (IPreProcessor)Activator.CreateInstance(type, true);
                // Its own preprocessors run first, then it processes all stories' paragraphs.
                RunPreProcessors(preProcessor.PreProcessors, done);
                preProcessor.Process(DocumentIQ, DocumentIQ.StoriesParagraphsAll, DataObjectIQ, _dispatcher);
            }
        }

        /// <summary>
        /// Runs the menu command labelled menuLabel on the first item whose text, or whose line as
        /// printed (to tell a child from its parent), is itemText.
        /// </summary>
        public bool Execute(DataResult dataResult, string menuLabel, string itemText)
        {
            // Starts at level 0 with the top-level result items.
            return Execute(dataResult, 0, dataResult.Results.Keys.ToList(), menuLabel, itemText);
        }

        private static bool Execute(DataResult dataResult, int level, List<GroupWordsIQ> items, string menuLabel, string itemText)
        {
            // Depth first: each item is tried before its children, at level + 1, and Any stops at
            // the first success, so at most one command runs; a matching item whose check fails
            // lets the search go on.
            return items.Any(item => Invoke(dataResult, level, item, menuLabel, itemText) || Execute(dataResult, level + 1, item.Children.Keys.ToList(), menuLabel, itemText));
        }

        private static bool Invoke(DataResult dataResult, int level, GroupWordsIQ item, string menuLabel, string itemText)
        {
            Dictionary<string, object[]> commands;
            // An item matches by its text or its printed line, for example "Seller [paragraph 3]
            // (reviewed)"; commands are looked up by the item's depth in DataDelegates.
            if ((item.Text != itemText && Describe(item) != itemText) || dataResult.DataDelegates == null || !dataResult.DataDelegates.TryGetValue(level, out commands) || !commands.ContainsKey(menuLabel))
            {
                return false;
            }
            // Each command entry holds the action at index 0 and its can-execute check at index 1;
            // the action runs only when the check returns true.
            var action = (Function_Bool_1P_GroupWordsIQ)commands[menuLabel][0];
            var canExecute = (Function_Bool_1P_GroupWordsIQ)commands[menuLabel][1];
            return canExecute(item) && action(item);
        }

        /// <summary>
        /// Runs the filter again after an ignore or review, as the add-in refreshes its view.
        /// </summary>
        public DataResult Refresh(IFilter filter, DataResult dataResult)
        {
            // The flag is raised only for this reprocess and lowered afterwards.
            DataObjectIQ.RefreshViewDueToIgnoreOrReview = true;
            filter.Process(dataResult, DocumentIQ, DataObjectIQ, _dispatcher);
            DataObjectIQ.RefreshViewDueToIgnoreOrReview = false;
            return dataResult;
        }

        public static void Print(DataResult dataResult, System.IO.TextWriter output)
        {
            output.WriteLine("== " + dataResult.Header);
            var labels = new SortedSet<string>();
            // Walks ResultsWatch, printing each item and then its children.
            Print(dataResult.ResultsWatch.ToList(), string.Empty, output);
            if (dataResult.DataDelegates != null)
            {
                // Only levels below 100 give labels; the sorted set drops duplicates across levels
                // and orders them.
                foreach (var level in dataResult.DataDelegates.Where(level => level.Key < 100))
                {
                    labels.UnionWith(level.Value.Keys);
                }
            }
            output.WriteLine("menu: " + string.Join(" | ", labels));
        }

        private static void Print(List<GroupWordsIQ> items, string indent, System.IO.TextWriter output)
        {
            foreach (var item in items)
            {
                output.WriteLine(indent + Describe(item));
                // Each child level is indented four more spaces.
                Print(item.Children.Keys.ToList(), indent + "    ", output);
            }
        }

        private static string Describe(GroupWordsIQ item)
        {
            // The paragraph index is added only when the item's first word belongs to a sentence,
            // giving lines such as "Seller [paragraph 3]".
            string position = item.FirstWord != null && item.FirstWord.Sentence != null ? " [paragraph " + item.FirstWord.Sentence.Paragraph.Position.ParagraphIndex + "]" : string.Empty;
            return item.Text + position + (item.IsReviewed ? " (reviewed)" : string.Empty);
        }

        /// <summary>
        /// Resolves the settings assistant through FiltersRegistration, runs it, prints and saves
        /// its recommendations, and forgets the document as on close.
        /// </summary>
        public void RunSettingsAssistant(System.IO.TextWriter output)
        {
            var container = new UnityContainer();
            // FiltersRegistration supplies the registrations; both the assistant and the close
            // handler below are resolved by the name "DefinedTermsSettingsAssistant".
            container.AddExtension(new FiltersRegistration());
            var assistant = container.Resolve<ISettingsAssistant>("DefinedTermsSettingsAssistant");
            // Returning here skips the close handler too.
            if (!assistant.IsRun(DataObjectIQ))
            {
                output.WriteLine("settings assistant: nothing to run");
                return;
            }
            var settings = (IDefinedTermsRecommendedSettings)assistant.Run(DataObjectIQ, DocumentIQ);
            // A null result still reaches the close handler below.
            if (settings == null)
            {
                output.WriteLine("settings assistant: nothing to recommend");
            }
            else
            {
                output.WriteLine("recommended descriptions:");
                foreach (DescriptionIQ description in settings.Descriptions)
                {
                    // The term sits between prefix and suffix; for example prefix "(" and suffix
                    // ")" print as "(term)".
                    output.WriteLine(string.Format("  {0}term{1} bold={2} italic={3} underline={4} definitions={5}", description.PatternPrefix, description.PatternSuffix, description.Bold, description.Italic, description.Underline, description.Definitions.Count));
                }
                var table = new TermDefinitionStorage().TermDefinition;
                // Each recommended description becomes one row of a new TermDefinitionStorage's
                // TermDefinition table, and those rows are saved before Finish(false).
                settings.Save(settings.Descriptions.Select(description => table.NewTermDefinitionRow(description)).ToList());
                settings.Finish(false);
            }
            // Calls the close handler with the document's full name, as when the document closes.
            container.Resolve<IHandle<DocumentBeforeCloseArgs>>("DefinedTermsSettingsAssistant").Handle(new DocumentBeforeCloseArgs(Document.FullName));
            // The storage path is printed whether or not anything was recommended.
            output.WriteLine("saved to " + TermDefinitionStorage.USER_DATA_STORAGE_FILE);
        }
    }
}
