using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using RalneRa.Debugger;
using RalneRa.UI.Main;
using RalneRa.UI.Panes.CodeEditor.Services;

namespace RalneRa.UI.Panes.CodeEditor.Behaviors
{
    /// <summary>When the mouse rests on a symbol or an error, shows the symbol, the errors there and, while the debugger is
    /// paused, the symbol's value.</summary>
    class ToolTipBehavior(AnalysisService analysisService, DebuggerVM debuggerVM) : ICodeEditorBehavior
    {
        private readonly Subject<Point> mouseMoved = new Subject<Point>();
        private CodeEditor codeEditor;
        private IDisposable subscription;

        public void Install(CodeEditor codeEditor)
        {
            this.codeEditor = codeEditor;
            codeEditor.avalonEditor.MouseMove += Editor_MouseMove;
            codeEditor.avalonEditor.MouseLeave += Editor_MouseLeave;
            subscription = mouseMoved.Throttle(TimeSpan.FromMilliseconds(400)).ObserveOn(codeEditor.Dispatcher).Subscribe(async p => await ShowAsync(p));
        }

        private void Editor_MouseMove(object sender, MouseEventArgs e)
        {
            codeEditor.toolTip.IsOpen = false;
            mouseMoved.OnNext(e.GetPosition(codeEditor.avalonEditor.TextArea.TextView));
        }

        private void Editor_MouseLeave(object sender, MouseEventArgs e) => codeEditor.toolTip.IsOpen = false;

        private async Task ShowAsync(Point point)
        {
            var editor = codeEditor.avalonEditor;
            var analysis = analysisService.Analysis;
            var position = editor.TextArea.TextView.GetPosition(new Point(point.X + editor.TextArea.TextView.HorizontalOffset, point.Y + editor.TextArea.TextView.VerticalOffset));
            if (analysis == null || position == null || analysis.Input != editor.Text || !editor.IsMouseOver)
                return;
            var offset = editor.Document.GetOffset(position.Value.Line, position.Value.Column);
            var symbol = (await analysis.GetSymbolsAsync()).LastOrDefault(s => s.IsSelected(offset));
            var errors = (await analysis.GetErrorsAsync()).Where(err => offset >= err.Position && offset <= err.Position + err.Length).ToList();
            string debugValue = null;
            if (symbol != null && debuggerVM.State == TargetState.Paused)
            {
                try
                {
                    debugValue = (await debuggerVM.WatchExpressionAsync(symbol.Text)).DisplayValue;
                }
                catch
                {
                }
            }
            if (symbol == null && errors.Count == 0)
                return;
            codeEditor.toolTip.ContentTemplate = (DataTemplate)codeEditor.Resources["ToolTip"];
            codeEditor.toolTip.Content = new TooltipVM { Symbol = symbol, Errors = errors, DebugValue = debugValue };
            codeEditor.toolTip.PlacementTarget = editor;
            codeEditor.toolTip.IsOpen = true;
        }

        public void Uninstall(CodeEditor codeEditor)
        {
            codeEditor.avalonEditor.MouseMove -= Editor_MouseMove;
            codeEditor.avalonEditor.MouseLeave -= Editor_MouseLeave;
            subscription.Dispose();
        }
    }
}
