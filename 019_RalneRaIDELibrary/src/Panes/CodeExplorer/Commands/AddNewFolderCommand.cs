/*
 * Creates a project folder under the clicked folder node. It proposes a free numbered name and
 * lets the user edit it in a prompt. It then creates the folder, refreshes the node's children,
 * and expands and selects the new folder node.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeExplorer;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;
using System.Linq;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddNewFolderCommand : ContextCommandWithErrorNotification
	{
		private readonly CodeFolderNode node;
		private readonly IDialogService dialogService;

		public AddNewFolderCommand(CodeFolderNode node, IDialogService dialogService) : base(dialogService)
		{
			this.node = node;
			this.dialogService = dialogService;
		}

		public override string Text => "New folder";
		public override object Image => ResourcesHelperIDE.AddFolderUri;

		protected override void DoExecute()
		{
			var project = node.Project;
			// NumberedStringHelper.Next fills the template's placeholder and checks candidates
			// with FolderExists. Only the last path segment is shown in the prompt.
			var proposedFolderPath = FindAvailableFolderPath(project, node.Path, "New folder {0}");
			var proposedFolderName = project.PathResolver.GetName(proposedFolderPath);

			// PromptUserInputDialog returns an optional name, and Do runs the callback with it
			// when one is present.
			dialogService.PromptUserInputDialog("New Folder Name", proposedFolderName)
				.Do(n =>
				{
					var newFolderPath = project.NewFolder(project.PathResolver.CombinePath(node.Path, n));
					node.Update();
					// Update runs synchronously first so the new child node exists. Single throws
					// if no child, or more than one, matches the returned path.
					var newfolderCodeNode = node.Nodes.OfType<CodeFolderNode>().Single(cfn => cfn.Path == newFolderPath);
					newfolderCodeNode.Parent.IsExpanded = true;
					newfolderCodeNode.IsSelected = true;
				});
		}

		public string FindAvailableFolderPath(IProject project, string folder, string folderNameTemplate)
		{
			// A null template is treated as an empty string before it is combined with the folder.
			return NumberedStringHelper.Next(project.PathResolver.CombinePath(folder, folderNameTemplate ?? ""), p => project.FolderExists(p));
		}
	}
}
