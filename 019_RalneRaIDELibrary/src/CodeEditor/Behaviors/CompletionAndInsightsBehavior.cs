/*
 * Drives code completion, parameter insight and snippet expansion for one code editor, all from
 * analysis results pushed by a shared analysis service. Install hooks editor key, focus and text
 * events plus the analysis event, and Uninstall removes the same handlers. Each analysis update
 * first refreshes or closes the insight popup, then decides whether to fetch completions and show,
 * update or hide the completion popup. Both popups are created lazily, and their fields are set
 * back to null when they close. The field holding the active snippet switches snippet suggestions
 * off until that snippet deactivates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Search;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Rendering;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Snippets;
using RalneRa.Services;
using System.Windows.Media;
using RalneRa.UI.Panes.CodeEditor;
using System.Runtime.ExceptionServices;
using System.Windows.Threading;
using RalneRa.Lang.Common.AutocompleteFileters;
using RalneRa.Tools;
using RalneRa.UI.Undocked;
using System.Windows.Interop;
using RalneRa.UI.Panes.CodeEditor.Services;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    class CompletionAndInsightsBehavior : ICodeEditorBehavior
    {
        /// <summary>
        /// Tests one character at a time while scanning backwards from the caret for the word being
        /// completed.
        /// </summary>
        private static Regex wordCharRegex = new Regex(@"\w", RegexOptions.Compiled);
        /// <summary>
        /// Snippet currently being edited, or null. While it is set, no snippet alternatives are
        /// offered in the completion list.
        /// </summary>
        private Snippet snippet = null;

        InsightWindow _insightsWindow = null;
        CompletionWindow _completionWindow = null;
        private CodeEditor codeEditor;
        private readonly EditorSettings editorSettings;
        private readonly RalneRa.Services.SnippetManager snippetManager;
        private readonly AnalysisService analysisService;
        private readonly ITextItemsFilterFactory autoCompleteFilterFactory;
        private readonly UIManager uiManager;

        /// <summary>
        /// Set by any text entry and cleared after each analysis update. It lets an already open
        /// completion list keep updating only for the analysis that follows a keystroke.
        /// </summary>
        bool textEntered = false;

        public CompletionAndInsightsBehavior(EditorSettings editorSettings, RalneRa.Services.SnippetManager snippetManager, AnalysisService analysisService, ITextItemsFilterFactory autoCompleteFilterFactory, UIManager uiManager)
        {
            this.editorSettings = editorSettings;
            this.snippetManager = snippetManager;
            this.analysisService = analysisService;
            this.autoCompleteFilterFactory = autoCompleteFilterFactory;
            this.uiManager = uiManager;
        }


        public void Install(CodeEditor codeEditor)
        {
            // Stored for later lookups of the editor, its document and its resources. Uninstall
            // does not clear it.
            this.codeEditor = codeEditor;

            TextEditor textEditor = codeEditor.avalonEditor;
            textEditor.LostFocus += AvalonEditor_LostFocus;
            // Unloading is handled like losing focus, so both popups are dismissed when the editor
            // leaves the visual tree.
            textEditor.Unloaded += AvalonEditor_LostFocus;

            textEditor.PreviewKeyDown += AvalonEditor_PreviewKeyDown;
            textEditor.TextArea.TextEntering += TextArea_TextEntering;

            analysisService.AnalysisUpdated += AnalysisService_AnalysisUpdated;
        }

        private async void AnalysisService_AnalysisUpdated(object sender, AnalysisChangedArgs e)
        {
            try
            {
                var analysis = e.Analysis;
                var insightInfo = await analysis.GetInsightInfoAsync();
                UpdateInsights(insightInfo, analysis.Input, analysis.CaretPosition);
                // Completions are fetched when the user explicitly asked, when an open list should
                // keep refreshing (automatic mode, or text was just typed), or when the caret
                // position itself suggests a completion. Otherwise an open completion window is
                // only hidden, not closed.
                if (e.Requested
                    || (editorSettings.AutocompleteBehavior == AutoCompleteBehavior.Automatic && _completionWindow != null)
                    || (textEntered && _completionWindow != null)
                    || PositionSuggestOpeningAutoComplete(analysis))
                {
                    //The await statement marshal back to UI thread. Thread switching is undesired from 2 reasons: perf, Double dispatch causes Enter key strikes to 'miss'   
                    AsyncHelper.CaptureContext();
                    var compOptions = await analysis.GetCodeCompletionsAsync();
                    OfferAutocompleteOptions(compOptions, e.Requested);
                }
                else _completionWindow?.Hide();
                // Reset here so that later updates not caused by typing (for example caret moves)
                // do not keep refreshing the list.
                textEntered = false;

            }
            catch
            {
                // Any failure while fetching or displaying results closes the insight popup. The
                // completion window is left in its current state.
                _insightsWindow?.Close();
            }
        }

        private void TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {
            textEntered = true;
        }

        private static bool PositionSuggestOpeningAutoComplete(IAnalysis analysis)
        {
            // True when the character just before the caret is a word character, '.', or '<'. The
            // second test reverses the text before the caret, so it is true when that text ends
            // with "override " (trailing space included).
            return (analysis.CaretPosition > 0 && Regex.IsMatch(analysis.Input.Substring(analysis.CaretPosition - 1, 1), @"[\w_.<]")) ||
            (new string(analysis.Input.Substring(0, analysis.CaretPosition).Reverse().ToArray())).StartsWith(" edirrevo");
        }

        private void AvalonEditor_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Caret navigation keys hide the completion list. It can reappear on the next
            // qualifying analysis.
            if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End)
            {
                _completionWindow?.Hide();
            }

            // Tab expands a snippet only when no completion window exists. Handled is set only
            // when an expansion happened, so otherwise a normal tab is typed.
            if (e.Key == Key.Tab)
                if (_completionWindow == null)
                    e.Handled = TryExpandSnippet();

        }

        private void AvalonEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            // If keyboard focus moved into one of the popups themselves, they are kept open.
            if (_completionWindow?.IsKeyboardFocusWithin != true &&
                     _insightsWindow?.IsKeyboardFocusWithin != true)
            {
                _completionWindow?.Hide();
                _insightsWindow?.Close();
            }
        }

        void UpdateInsights(InsightInfo insightInfo, String inputText, int caretPosition)
        {

            var textEditor = codeEditor.avalonEditor;
            // Insight needs at least one function signature and a visible text view. Otherwise the
            // final Close below runs.
            if (insightInfo != null && insightInfo.Functions.Count() > 0 && textEditor.TextArea.TextView.IsVisible)
            {
                // A new insight popup opens only right after typing '(' or ','. Once one is open,
                // it keeps being refreshed wherever the caret goes, as long as functions are
                // reported.
                if (_insightsWindow != null || (inputText.Length > 0 && Regex.IsMatch(inputText.Substring(caretPosition - 1, 1), @"[(,]$")))
                {
                    if (_insightsWindow == null)
                    {
                        _insightsWindow = new InsightWindow(textEditor.TextArea);

                        _insightsWindow.Background = new SolidColorBrush(Color.FromArgb(255, 255, 255, 242));
                        _insightsWindow.ResizeMode = ResizeMode.NoResize;
                        _insightsWindow.MinWidth = 100;

                        new WindowInteropHelper(_insightsWindow).Owner = uiManager.Hwnd;

                        // Clearing the field on close is what makes the next qualifying update
                        // create a fresh window.
                        _insightsWindow.Closed += (a, b) =>
                        {
                            _insightsWindow = null;
                        };
                        _insightsWindow.CloseAutomatically = true;
                        _insightsWindow.ContentTemplate = (DataTemplate)codeEditor.Resources["Insights"];
                        _insightsWindow.KeyDown += InsightsWindow_KeyDown;

                        // Repositions the completion list once the insight popup has its rendered
                        // size.
                        _insightsWindow.ContentRendered += (s, a) => AdjustAutocompleteInsightsPositions(); ;

                        _insightsWindow.Content = new InsightInfoVM(insightInfo);
                        _insightsWindow.Show();
                        return;
                    }
                    else
                    {
                        var context = _insightsWindow.Content as InsightInfoVM;
                        // A different symbol gets a new view model. The same symbol is updated in
                        // place, keeping the existing view model instance.
                        if (!object.Equals(context.InsightInfo.Symbol, insightInfo.Symbol))
                        {
                            _insightsWindow.Content = new InsightInfoVM(insightInfo);
                        }
                        else
                        {
                            context.Update(insightInfo);
                        }
                        return;
                    }
                }
            }
            _insightsWindow?.Close();
        }

        private void InsightsWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Plain Up/Down in the insight popup steps through overloads, and the key is consumed
            // only when a step was possible.
            if (e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.None && _insightsWindow != null)
            {
                if ((_insightsWindow.Content as InsightInfoVM).NextOverloadCommand.CanExecute(null))
                {
                    (_insightsWindow.Content as InsightInfoVM).NextOverloadCommand.Execute(null);
                    e.Handled = true;
                }
            }
            else
            if (e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.None && _insightsWindow != null)
            {
                if ((_insightsWindow.Content as InsightInfoVM).PrevOverloadCommand.CanExecute(null))
                {
                    (_insightsWindow.Content as InsightInfoVM).PrevOverloadCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private void OfferAutocompleteOptions(IEnumerable<ICompletionOption> alternatives, bool requested)
        {
            var textEditor = codeEditor.avalonEditor;
            // Walks back from the caret over word characters to find the partial word. For
            // "list.Ad|", the word is "Ad" and startWordOffset is caret minus 2.
            var characters = textEditor.Text.Take(textEditor.CaretOffset).Reverse();

            var wordToReplace = new String(characters.TakeWhile(a => wordCharRegex.IsMatch(a.ToString())).Reverse().ToArray());
            int startWordOffset = textEditor.CaretOffset - wordToReplace.Length;

            // Options with an unknown symbol type are shown only when completion was explicitly
            // requested.
            var alternativesFiltered = alternatives.Where(i => requested || i.Type != SymbolType.Unknown);
            // Snippet shortcuts are added only when no snippet is active and a partial word
            // exists. They all share the same start offset and referenced word.
            if (this.snippet == null)
            {
                if (!string.IsNullOrEmpty(wordToReplace))
                {
                    var snippetAlternatives = GetSnippets().Select(snippet => new ProjectSystem.Alternative(SymbolType.Snippet, startWordOffset, snippet.Shortcut, wordToReplace, "Snippet, press Enter or tab+tab to expand."));
                    alternativesFiltered = alternativesFiltered.Concat(snippetAlternatives.Cast<ICompletionOption>());

                }
            }
            // Filtering and sorting happen here, so the list's own filtering is turned off below.
            var filter = autoCompleteFilterFactory.CreateFilter(wordToReplace);
            alternativesFiltered = alternativesFiltered.Where(a => filter.Filter(a.DisplayText));
            alternativesFiltered = alternativesFiltered.OrderBy(a => a.DisplayText);
            var data = alternativesFiltered.Select(a => new AutoCompleteItem(a)).ToList();
            if (data.Count() > 0)
            {
                // An explicit request with exactly one known match is applied directly, without
                // showing a list.
                if ((data.Count() == 1) & requested && data.Single().Alternative.Type != SymbolType.Unknown)
                {
                    var offset = textEditor.TextArea.Caret.Offset;
                    var RelocateCaret = 0;
                    // Changes are applied from the highest position down, so earlier positions
                    // stay valid. Only changes before the caret shift it: with the caret at 10,
                    // replacing 2 characters at 4 with "abcde" moves it to 13.
                    foreach (var change in data.Single().Alternative.Changes.OrderByDescending(x => x.Position))
                    {
                        if (change.Position < offset)
                        {
                            RelocateCaret += change.NewText.Length - change.Length;
                        }
                        textEditor.TextArea.Document.Replace(change.Position, change.Length, change.NewText);
                    }

                    textEditor.TextArea.Caret.Offset = offset + RelocateCaret;
                    _completionWindow?.Hide();
                    return;
                }

                if (_completionWindow == null)
                {

                    _completionWindow = new CompletionWindow(textEditor.TextArea);
                    _completionWindow.Width = 300;
                    new WindowInteropHelper(_completionWindow).Owner = uiManager.Hwnd;

                    _completionWindow.Closed += (a, b) =>
                    {
                        _completionWindow = null;
                    };
                    // The window's lifetime is driven by analysis updates and focus handling, not
                    // by AvalonEdit's automatic closing rules.
                    _completionWindow.CloseAutomatically = false;
                    _completionWindow.CloseWhenCaretAtBeginning = false;
                    _completionWindow.CompletionList.IsFiltering = false;
                    _completionWindow.CompletionList.BorderThickness = new Thickness(0);
                    _completionWindow.CompletionList.InsertionRequested += CompletionList_InsertionRequested;
                    _completionWindow.WindowStyle = WindowStyle.None;
                    AdjustAutocompleteInsightsPositions();
                }
                // The replaced range comes from the first item. This assumes all items reference
                // the same start position and text.
                _completionWindow.StartOffset = data.First().Alternative.StartPosition;
                _completionWindow.EndOffset = data.First().Alternative.StartPosition + data.First().Alternative.ReferencedText.Length;

                _completionWindow.CompletionList.CompletionData.Clear();
                foreach (var item in data)
                {
                    _completionWindow.CompletionList.CompletionData.Add(item);
                }

                var itemsCount= data.Count();
                // Ranks items to preselect: an exact case-insensitive match scores -1, a prefix
                // match 1, anything else 3. Snippets add the item count, so with 5 items a
                // prefix-matching snippet scores 6 and ranks below a fuzzy non-snippet. OrderBy is
                // stable, so ties keep alphabetical order.
                var selectedItem = data
                    .OrderBy(item => {
                        var options = item.Alternative;
                        var bonus = options.Type == SymbolType.Snippet ? itemsCount : 0;
                        var textToMatch = options.ReferencedText;
                        if (string.Equals(item.Text, textToMatch, StringComparison.OrdinalIgnoreCase))
                            return -1; //exact matches
                        if (item.Text.StartsWith(textToMatch, StringComparison.OrdinalIgnoreCase))
                            return 1  + bonus; //case insensitive prefix
                        return 3 + bonus; //fuzzy matches
                    })
                    .FirstOrDefault();

                // The selection is assigned only when it changes.
                if (selectedItem != _completionWindow.CompletionList.SelectedItem)
                    _completionWindow.CompletionList.SelectedItem = selectedItem;

                // Scrolling is deferred until layout has run. The null check covers the window
                // closing in the meantime.
                this._completionWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this._completionWindow != null)
                    {
                        _completionWindow.CompletionList.ScrollIntoView(selectedItem);
                    }

                }), DispatcherPriority.Background);
                _completionWindow.Show();


            }
            else
            {
                // No surviving options closes the window outright, so the next offer builds a new
                // one.
                if (_completionWindow != null)
                    _completionWindow.Close();
            }
        }

        private void AdjustAutocompleteInsightsPositions()
        {
            if (_insightsWindow != null)
            {
                if (_completionWindow != null)
                {
                    // Stacks the completion list 5 units below the insight popup's bottom edge.
                    _completionWindow.Top = _insightsWindow.Top + (_insightsWindow.Height + 5);
                }
            }
            if (_completionWindow?.IsVisible == true)
                _completionWindow.MaxHeight = Math.Min(300, Math.Max(50, GetOwningScreenHeight(_completionWindow) - _completionWindow.Top - 20));
        }

        public static int GetOwningScreenHeight(Window window)
        {
            // Screen.FromHandle picks the monitor holding the window's handle. WorkingArea
            // excludes taskbars.
            var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(window).Handle);
            return screen.WorkingArea.Height;
        }

        private void CompletionList_InsertionRequested(object sender, EventArgs e)
        {
            // When Enter inserts a snippet item, the inserted shortcut is expanded straight away.
            if ((sender as CompletionList)?.SelectedItem is AutoCompleteItem target && target.Alternative.Type == SymbolType.Snippet && Keyboard.IsKeyDown(Key.Return))
            {
                TryExpandSnippet();
            }

        }

        public bool TryExpandSnippet()
        {
            var textEditor = this.codeEditor.avalonEditor;
            // Takes the run of word characters ending at the caret as the snippet shortcut,
            // lowercased for the lookup.
            var match = Regex.Match(textEditor.Text.Substring(0, textEditor.CaretOffset), @"(?<word>\w+)$");
            var snippet = snippetManager.GetExpandSnippet(match.Groups["word"].Value?.ToLower(), GetLanguages());
            if (snippet != null)
            {
                // Selecting the shortcut makes the snippet insertion replace it.
                textEditor.Select(textEditor.CaretOffset - match.Groups["word"].Length, match.Groups["word"].Length);
                // Each template parameter becomes one editable field preset to its default value.
                // The second map records whether that field has been placed yet.
                var replaceableElements = snippet.Parameters.ToDictionary(p => p.Id, p => new SnippetReplaceableTextElement { Text = p.Value });
                var usedReplaceableElements = replaceableElements.ToDictionary(re => re.Key, re => false);

                this.snippet = new Snippet();
                // Splits the template into literal text, $name$ placeholders and lone '$'
                // characters, which stay literal. $end$ marks the final caret and $selected$
                // becomes an element with no text set. The first use of a parameter is the
                // editable field, and later uses are bound copies that mirror it. A placeholder
                // with no matching parameter makes the dictionary lookup throw
                // KeyNotFoundException.
                Regex.Matches(snippet.CodeTemplate, @"([^\$]+)|(\$(?<var>[\w\d_]+)\$)|(\$)", RegexOptions.IgnorePatternWhitespace)
                    .OfType<Match>()
                    .Select(m =>
                    {
                        var cg = m.Groups["var"];
                        if (cg.Success)
                        {
                            if (cg.Value == "end")
                                return new SnippetCaretElement();
                            if (cg.Value == "selected")
                                return new SnippetTextElement();
                            var el = replaceableElements[cg.Value];
                            if (usedReplaceableElements[cg.Value])
                                return new SnippetBoundElement { TargetElement = el };
                            usedReplaceableElements[cg.Value] = true;
                            return (SnippetElement)el;
                        }
                        return new SnippetTextElement() { Text = m.Value };
                    })
                    .ToList()
                    .ForEach(se => this.snippet.Elements.Add(se));

                // Clearing the field on deactivation re-enables snippet suggestions.
                this.snippet.Insert(textEditor.TextArea).Deactivated += (s, a) => this.snippet = null;

                return true;
            }
            return false;
        }

        public IEnumerable<QSSnippet> GetSnippets()
        {
            return snippetManager.GetExpandSnippets(GetLanguages());
        }
        IEnumerable<string> GetLanguages()
        {
            // The document supplies the snippet languages, and both expansion and suggestion
            // lookups are limited to them.
            return this.codeEditor.Document.GetSnippetLanguages();
        }

        /// <summary>
        /// Removes exactly the handlers added by Install, including the analysis service
        /// subscription. Without this, the shared service would keep calling into this editor.
        /// </summary>
        public void Uninstall(CodeEditor codeEditor)
        {
            TextEditor textEditor = codeEditor.avalonEditor;
            textEditor.LostFocus -= AvalonEditor_LostFocus;
            textEditor.Unloaded -= AvalonEditor_LostFocus;

            textEditor.PreviewKeyDown -= AvalonEditor_PreviewKeyDown;
            textEditor.TextArea.TextEntering -= TextArea_TextEntering;

            analysisService.AnalysisUpdated -= AnalysisService_AnalysisUpdated;
        }
    }
}
