/*
 * Menu command that asks for a name and adds a settings class file, using Settings as its prefix,
 * to the clicked folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddSettingsFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Settings class";

		public override string FileNamePrefix => "Settings";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		protected override string DialogName => "New Settings class name";

		public AddSettingsFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// The file name comes first and the folder path second in this project call.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.AddSettingsFile(fileName, node.Path);
	}
}
