using System.Collections.Generic;
using System.Linq;
using RalneRa.ProjectSystem.ProjectServices;

namespace RalneRa.ProjectSystem
{
    public abstract class CodeFile : TxtFileItem
    {
        private IEnumerable<CodeFileErrorInfo> errors = Enumerable.Empty<CodeFileErrorInfo>();

        protected CodeFile(IProject project, string path) : base(project, path)
        {
        }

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

        public void ToggleLineComment()
        {
            var result = Commenter.ToggleSelectionLineComment(Contents, SelectionStart, SelectionLength);
            Contents = result.Text;
            SelectionStart = result.SelectionStart;
            SelectionLength = result.SelectionLength;
        }
    }
}
