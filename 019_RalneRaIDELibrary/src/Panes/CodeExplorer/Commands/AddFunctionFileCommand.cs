/*
 * Menu command that asks for a name and adds an Excel functions class file, using ExcelFunctions
 * as its prefix, to the clicked folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddFunctionFileCommand : NewClassFileCommandBase
	{
		public override string Text => "Excel functions class";

		public override object Image => ResourcesHelperIDE.AddFunctionFileUri;

		public override string FileNamePrefix => "ExcelFunctions";

		protected override string DialogName => "New Excel Function Class name";

		public AddFunctionFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		/// <summary>
		/// The file name comes first and the folder path second in this project call.
		/// </summary>
		protected override CodeFile CreateFile(string fileName) => Project.CreateExcelFunctionsFile(fileName, node.Path);
	}
}
