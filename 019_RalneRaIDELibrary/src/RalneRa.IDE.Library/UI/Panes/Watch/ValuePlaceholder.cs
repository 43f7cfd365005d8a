/*
 * Acts as the entry row of a watch tree: text written to NewWatchExpression is evaluated through
 * the DebuggerVM, and the resulting watch node is added under the shared root.
 */
using ICSharpCode.TreeView;
using RalneRa.Tools;
using RalneRa.UI.Main;
using System;

namespace RalneRa.UI.Panes.Watch
{
    class ValuePlaceholder : SharpTreeNode
    {
        private readonly DebuggerVM workspace;
        private readonly SharpTreeNode root;

        public string DataType { get; set; }
        public string DisplayValue { get; set; }

        public ValuePlaceholder(DebuggerVM workspace, SharpTreeNode root)
        {
            this.workspace = workspace;
            this.root = root;
        }

        public string NewWatchExpression
        {
            get => "";
            set
            {
                AddNewExpression(value);
            }
        }

        private async void AddNewExpression(string expression)
        {
            AsyncHelper.CaptureContext();

            try
            {
                var newWatch = await workspace.WatchExpressionAsync(expression);
                // Inserting at Count - 1 puts the new watch just before the root's final child,
                // keeping this placeholder last when it occupies that slot. Evaluation failures
                // are swallowed and add nothing.
                root.Children.Insert(root.Children.Count - 1, newWatch);
            }
            catch
            {
            }
        }
    }
}
