/*
 * Connects a code editor to two app-wide request events, autocomplete and autoformat, which are
 * published through the event aggregator. The events are static, so every installed instance
 * receives each request and compares the request's document with its own editor's document before
 * calling the analysis service. Install must run before Uninstall, which cancels the subscriptions
 * that Install collected.
 */
using RalneRa.UI.Panes.CodeEditor.Services;
using RalneRa.Services;
using RalneRa.Tools;
using System.Collections.Generic;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    class ShortcutBehavior : ICodeEditorBehavior
    {
        CodeEditor codeEditor;

        private readonly AnalysisService analysisService;
        private readonly EventAggregator eventAggregator;
        /// <summary>
        /// Holds the handles returned by Subscribe so that Uninstall can cancel them.
        /// </summary>
        List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Static, so one event object is shared by all editors, and the payload identifies which
        /// document the request targets.
        /// </summary>
        public static Event<TxtFileItem> AutocompleteRequested = new Event<TxtFileItem>(nameof(AutocompleteRequested));
        public static Event<TxtFileItem> AutoformatRequested = new Event<TxtFileItem>(nameof(AutoformatRequested));

        public ShortcutBehavior(AnalysisService analysisService, EventAggregator eventAggregator)
        {
            this.analysisService = analysisService;
            this.eventAggregator = eventAggregator;
        }

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            subscriptions.Add(eventAggregator.Subscribe(AutocompleteRequested, doc =>
            {
                // The reference comparison filters out requests meant for other open documents.
                if (this.codeEditor.Document == doc)
                {
                    this.analysisService.UpdateAnalysisAsync(true);
                }
            })); 
            subscriptions.Add(eventAggregator.Subscribe(AutoformatRequested, doc =>
            {
                if(this.codeEditor.Document == doc)
                {
                    this.analysisService.Format();
                }

                var caretLine = codeEditor.avalonEditor.Document.GetLineByOffset(codeEditor.avalonEditor.CaretOffset);
                
                // Needed to scroll caret into view of the code editor after formatting / indentation
                codeEditor.avalonEditor.ScrollToLine(caretLine.LineNumber);
            }));
        }

        public void Uninstall(CodeEditor codeEditor)
        {
            subscriptions.ForEach(s => s.Cancel());
        }
    }
}
