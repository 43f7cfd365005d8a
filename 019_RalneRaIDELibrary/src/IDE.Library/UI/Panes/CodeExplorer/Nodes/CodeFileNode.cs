/*
 * A tree node for a code file in a project. Activating it opens the document in the workspace, and
 * rename, move and delete go through the project. Its children stay in step with the project items
 * under the file's nesting path and are resynced whenever the project reports an item added or
 * deleted. Its filter accepts quoted segments that search the file contents, alongside the usual
 * path filters.
 */
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.Tools.NodeCommands;
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
	class CodeFileNode : ProjectItemNode
	{
		private readonly Workspace2 workspace;
		private readonly Apps.Contract.IDialogService dialogService;

		public CodeFile Document { get; private set; }

		public CodeFileNode(Workspace2 workspace, CodeFile document, Apps.Contract.IDialogService dialogService) : base(document, dialogService)
		{
			this.workspace = workspace;
			Document = document;
			this.dialogService = dialogService;
			ContextCommands.Add(new ActivateCommand(this));
			// Adds and deletes both route to the same handler, which resyncs this node's children
			// from the project.
			document.Project.ItemAdded += Module_DocumentsUpdated;
			document.Project.ItemDeleted += Module_DocumentsUpdated;
		}

		private void Module_DocumentsUpdated(object sender, EventArgs e)
		{
			PopulateNodes(Nodes);
		}

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			// Project items are matched to existing child nodes by equality with each node's item.
			// Unmatched items get new nodes, and nodes left without an item are removed.
			Helpers.SyncList(
				Document.Project.GetItems(Document.NestingPath, false),
				Nodes.OfType<ProjectItemNode>(),
				(d, n) => d.Equals(n.Item),
				(f, i) =>
				{
					switch (f)
					{
						case CodeFile doc:
							Nodes.Add(new CodeFileNode(workspace, doc, dialogService));
							break;
						// DLL items get a NonCodeFileNode, and any other item kind is skipped.
						case DllItem dll:
							Nodes.Add(new NonCodeFileNode(f, dialogService));
							break;
					}
				},
				n => Nodes.Remove(n));
		}

		public override bool CanRename() => true;
		protected override void DoRename(string oldName, string newName)
		{
			Document.Rename(newName);
		}
		public override bool CanActivate() => true;
		public override bool CanMove(NodeVM proposedParent) => proposedParent is CodeFolderNode;

		public override void Activate()
		{
			workspace.OpenDocumentAsync(Document);
		}

		public override void Move(NodeVM newParent)
		{
			// The target path combines the folder's path, the node's current name and the file's
			// extension. CanMove accepts only a CodeFolderNode as the new parent, so this cast
			// relies on that check.
			var path = Document.Project.PathResolver
							.ConstructPath((newParent as CodeFolderNode).Path, Name, Document.Extension);
			Document.Project.MoveItem(Document, path);
		}

		protected override bool SatisfiesFilter(IEnumerable<string> filterSegments, List<string> nodePathSegments)
		{

			// Segments starting with a double quote are text searches. For example, the segments
			// "\"Select" and "Queries" keep a file whose lowercased contents contain "select" and
			// whose path passes the base filter for "Queries".
			var parsedF = filterSegments.Select(fs => new { Segment = fs, IsTextSearch = fs.StartsWith("\"") });
			var colFilters = parsedF.Where(s => !s.IsTextSearch).Select(s => s.Segment);
			var txtFilters = parsedF.Where(seg => seg.IsTextSearch).Select(fs => fs.Segment.Trim('\"').ToLower()).ToList();
			var contentsToLower = Document.Contents.ToLower();
			return base.SatisfiesFilter(colFilters, nodePathSegments) && txtFilters.All(fs => contentsToLower.Contains(fs.Trim('\"')));
		}

		protected override void DoDelete()
		{
			(Document as ProjectItem).Project.RemoveCodeItem(Document);
		}
	}
}
