/*
 * Menu command that asks for a name and adds a ribbon class file, using Ribbon as its prefix, to
 * the clicked folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddRibbonClassFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Ribbon class";

		public override string FileNamePrefix => "Ribbon";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		protected override string DialogName => "New Ribbon name";

		public AddRibbonClassFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// This project call takes the folder path before the file name.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.AddRibbonClassFile(node.Path, fileName);

	}
}
