/*
 * Menu command that asks for a name and adds a context command class file, using ContextCommand as
 * its prefix, to the clicked folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddContextCommandFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Context command class";

		public override string FileNamePrefix => "ContextCommand";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		protected override string DialogName => "New Context Command name";

		public AddContextCommandFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// The file name comes first and the folder path second in this project call.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.AddContextCommandFile(fileName, node.Path);
	}
}
