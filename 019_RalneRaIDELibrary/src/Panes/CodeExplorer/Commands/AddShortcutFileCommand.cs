/*
 * Menu command that asks for a name and adds a shortcut binding class file, using ShortcutBinding
 * as its prefix, to the clicked folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddShortcutFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Shortcut binding class";

		public override string FileNamePrefix => "ShortcutBinding";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		protected override string DialogName => "New shorctut class name";

		public AddShortcutFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// The file name comes first and the folder path second in this project call.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.AddShortcutBindingFile(fileName, node.Path);
	}
}
