/*
 * Menu command that asks for a name and adds a component class file, using Component as its file
 * name prefix, to the clicked folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddComponentFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Component class";

		public override string FileNamePrefix => "Component";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		protected override string DialogName => "New Component name";

		public AddComponentFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// The file name comes first and the folder path second in this project call.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.AddComponentFile(fileName, node.Path);
	}
}
