// Stand-in for AvalonEdit (not served here): keeps the foldable sections of a text area. The stand-in's TextView
// does not collapse them.
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class FoldingManager
    {
        private List<NewFolding> foldings = new List<NewFolding>();

        public static FoldingManager Install(TextArea textArea) => new FoldingManager();

        public static void Uninstall(FoldingManager manager) => manager.foldings.Clear();

        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset) => foldings = newFoldings.ToList();
    }

    public class NewFolding
    {
        public NewFolding(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
    }
}
