/*
 * Menu command that asks for a name and adds a plain class file to the clicked folder node's path.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddClassFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Class";
		public override string FileNamePrefix => "Class";
		public override object Image => ResourcesHelperIDE.AddClassFileUri;
		protected override string DialogName => "New Class name";

		public AddClassFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// This project call takes the folder path before the file name, unlike several sibling
		/// commands.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.AddClassFile(node.Path, fileName);
	}
}
