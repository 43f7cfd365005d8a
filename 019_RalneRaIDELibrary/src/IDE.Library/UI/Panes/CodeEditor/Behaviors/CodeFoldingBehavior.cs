/*
 * Keeps the editor's code folds in line with the analysis service's folding segments, for code
 * file documents only. Install hooks the settings so the CodeFolding flag can switch folding on or
 * off at any time. Switching on creates a FoldingManager on the text area, subscribes to
 * AnalysisStabilized and loads folds at once; switching off undoes all three. Each stabilized
 * analysis rebuilds the full fold list.
 */
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeEditor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    class CodeFoldingBehavior : ICodeEditorBehavior
    {
        public CodeFoldingBehavior(EditorSettings codeEditorSettings, AnalysisService analysisService)
        {
            this.codeEditorSettings = codeEditorSettings;
            this.analysisService = analysisService;
        }

        private CodeEditor codeEditor;
        private readonly EditorSettings codeEditorSettings;
        private readonly Services.AnalysisService analysisService;
        private FoldingManager foldingManager;

        public void Install(CodeEditor codeEditor)
        {
            if (codeEditor.Document is CodeFile)
            {
                this.codeEditor = codeEditor;
                codeEditorSettings.PropertyChanged += CodeEditorSettings_PropertyChanged;

                UpdateEnabledStatus();
            }
        }

        private void CodeEditorSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EditorSettings.CodeFolding))
            {
                UpdateEnabledStatus();
            }
        }

        private void UpdateEnabledStatus()
        {
            if (codeEditorSettings.CodeFolding)
            {
                // The null check makes repeated enable notifications harmless and keeps the
                // handler from being subscribed twice.
                if (foldingManager == null)
                {
                    analysisService.AnalysisStabilized += AnalysisService_AnalysisStabilized;
                    foldingManager = FoldingManager.Install(codeEditor.avalonEditor.TextArea);
                    // Started without awaiting; UpdateFoldingAsync catches its own exceptions.
                    _ = UpdateFoldingAsync();
                }
            }
            else
            {
                if (foldingManager != null)
                {
                    analysisService.AnalysisStabilized -= AnalysisService_AnalysisStabilized;
                    FoldingManager.Uninstall(foldingManager);
                    foldingManager = null;
                }
            }
        }

        private void AnalysisService_AnalysisStabilized(object sender, EventArgs e)
        {
            _ = UpdateFoldingAsync();
        }

        private async Task UpdateFoldingAsync()
        {
            try
            {
                List<NewFolding> foldings = new List<NewFolding>();

                if (analysisService?.Analysis != null)
                {
                    var segments = await analysisService.Analysis.GetFoldingSegmentsAsync(CancellationToken.None);
                    // Segments are position and length, folds are start and end offsets: a segment
                    // at 120 of length 40 becomes a fold from 120 to 160.
                    foldings.AddRange(segments.Select(s => new NewFolding(s.Position, s.Position + s.Length)));
                }

                // UpdateFoldings needs folds ordered by start offset, hence the sort.
                foldingManager.UpdateFoldings(foldings.OrderBy(f => f.StartOffset), 0);
            }
            catch (Exception)
            {
                // Any failure while fetching segments falls back to passing an empty fold list.
                foldingManager.UpdateFoldings((new NewFolding[0]).OrderBy(f => f.StartOffset), 0);
            }
        }

        public void Uninstall(CodeEditor codeEditor)
        {
            codeEditorSettings.PropertyChanged -= CodeEditorSettings_PropertyChanged;
        }
    }
}
