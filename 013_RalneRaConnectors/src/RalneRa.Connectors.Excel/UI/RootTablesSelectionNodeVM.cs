/*
 * Tree view model for choosing tables. One root group holds a checkable node for each table query,
 * and the entry that matches selectedTabularName starts checked. The checked nodes set the
 * subtext, decide whether the dialog can be accepted, and form the name-to-query dictionary stored
 * on accept.
 */
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Connectors.UI
{
    internal class RootTablesSelectionNodeVM : TreeVM
    {
        readonly string title;

        public override string Title => title;

        IEnumerable<NodeVM> nodes;
        GroupNode rootNode;

        public override IEnumerable<NodeVM> Nodes => nodes;

        public IDictionary<string, IQuery> SelectedTables { get; private set; }

        public RootTablesSelectionNodeVM(string title, string rootNodeName, Dictionary<string, IQuery> tableQueries, string selectedTabularName)
        {
            var tableImageUri = new Uri("/RalneRa.Connectors;component/Resources/table.png", UriKind.Relative);

            rootNode = new GroupNode(rootNodeName, false, true);
            tableQueries.ToList().ForEach(kvp =>
            {
                var tableNode = new TableSelectionNodeVM(kvp.Key, kvp.Value, tableImageUri);
                // Only a key equal to selectedTabularName starts checked; if none matches, nothing
                // is preselected and Accept stays unavailable until the user checks a table.
                tableNode.IsChecked = kvp.Key == selectedTabularName;
                rootNode.Nodes.Add(tableNode);
                // The handler is attached after IsChecked is set, so the initial check does not
                // update SubText.
                tableNode.PropertyChanged += NodePropertyChanged;
            });
            this.nodes = new[] { rootNode };

            this.title = title;
        }

        /// <summary>
        /// The cast holds because the constructor adds only TableSelectionNodeVM children to the
        /// root.
        /// </summary>
        private IEnumerable<TableSelectionNodeVM> GetSelectedTableNodes() => rootNode.Nodes.Where(n => n.IsChecked == true).Cast<TableSelectionNodeVM>();

        private void NodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Recounts on any property change of any node, not only IsChecked; for example, with
            // two of five tables checked the text reads "2 tables selected".
            SubText = $"{GetSelectedTableNodes().Count()} tables selected";
        }

        protected override void Accept()
        {
            // The keys are node names, which come from the original dictionary keys, so they stay
            // unique.
            this.SelectedTables = GetSelectedTableNodes().ToDictionary(n => n.Name, n => n.Query);
        }

        protected override bool CanAccept() => GetSelectedTableNodes().Any();
    }
}
