using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.ProjectSystem.ProjectServices;

namespace RalneRa.ProjectSystem
{
    public abstract class CodeFile : TxtFileItem
    {
        private IEnumerable<CodeFileErrorInfo> errors = Enumerable.Empty<CodeFileErrorInfo>();

        protected CodeFile(IProject project, string path) : base(project, path)
        {
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Contents) || e.PropertyName == nameof(SelectionStart))
                    UpdateAnalysisSuggested?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>Raised when the text or the caret changed, so that the editor analyses the file again.</summary>
        public event EventHandler UpdateAnalysisSuggested;

        protected abstract Commenter Commenter { get; }

        public virtual IFileBreakpointsCollection Breakpoints => null;

        public IEnumerable<CodeFileErrorInfo> Errors
        {
            get => errors;
            set
            {
                errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        /// <summary>
        /// The code analysis the editor shows (symbols, completions, errors, insight, folding); none for files without one.
        /// </summary>
        public virtual IAnalysis Analyze() => null;

        public virtual Task<IAnalysis> AnalyzeAsync(CancellationToken cancellationToken) => Task.FromResult(Analyze());

        public virtual void Format()
        {
        }

        public virtual Task RenameSymbolAsync(string newName, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public virtual Task<ItemLineData> FindCurrentSymbolDefinitionAsync() => Task.FromResult<ItemLineData>(null);

        public void ToggleLineComment()
        {
            var result = Commenter.ToggleSelectionLineComment(Contents, SelectionStart, SelectionLength);
            Contents = result.Text;
            SelectionStart = result.SelectionStart;
            SelectionLength = result.SelectionLength;
        }
    }
}
