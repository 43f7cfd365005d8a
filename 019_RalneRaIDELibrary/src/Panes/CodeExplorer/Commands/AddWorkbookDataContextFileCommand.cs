/*
 * Defines a shared base for commands that create data context files with the dcx extension, plus
 * five concrete commands for workbook, AirTable, Monday.com, Google Sheets and CSV sources. Each
 * concrete command supplies its menu text, icon, file name prefix and dialog title. Each turns the
 * chosen name into a file by calling its matching Project factory with the name first and the
 * clicked folder's path second. All of them take the folder node and dialog service through the
 * base constructor.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	/// <summary>
	/// Fixes FileExtension to dcx for every subclass. A data context source therefore differs only
	/// in its text, icon, prefix, dialog name and CreateFile overrides.
	/// </summary>
	abstract class NewDataContextFileCommandBase : UserInputAddFileCommandBase
	{
		public override string FileExtension => "dcx";

		protected NewDataContextFileCommandBase(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}
	}

	/// <summary>
	/// Workbook data context command. Its constructor alone takes an AppProjectBase, but CreateFile
	/// still goes through the inherited Project.
	/// </summary>
	class AddWorkbookDataContextFileCommand : NewDataContextFileCommandBase
	{
		public override string Text => "Workbook";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		public override string FileNamePrefix => "WorkbookDataContext";

		protected override string DialogName => "New workbook data context";

		public AddWorkbookDataContextFileCommand(CodeFolderNode node, AppProjectBase project, IDialogService dialogService) : base(node, dialogService)
		{
		}

		protected override CodeFile CreateFile(string fileName) => Project.CreateWorkbookDataContextFile(fileName, node.Path);
	}

	/// <summary>
	/// AirTable variant; it creates its file through CreateAirTableDataContextFile.
	/// </summary>
	class AddAirTableDataContextFileCommand : NewDataContextFileCommandBase
	{
		public override string Text => "AirTable";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		public override string FileNamePrefix => "AirTableDataContext";

		protected override string DialogName => "New AirTable data context";

		public AddAirTableDataContextFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		protected override CodeFile CreateFile(string fileName) => Project.CreateAirTableDataContextFile(fileName, node.Path);
	}

	/// <summary>
	/// Monday.com variant; it creates its file through CreateMondayDataContextFile.
	/// </summary>
	class AddMondayDataContextFileCommand : NewDataContextFileCommandBase
	{
		public override string Text => "Monday.com";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		public override string FileNamePrefix => "MondayDataContext";

		protected override string DialogName => "New Monday.com data context";

		public AddMondayDataContextFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		protected override CodeFile CreateFile(string fileName) => Project.CreateMondayDataContextFile(fileName, node.Path);
	}

	/// <summary>
	/// Google Sheets variant; it creates its file through CreateGoogleSheetsDataContextFile.
	/// </summary>
	class AddGoogleSheetsDataContextFileCommand : NewDataContextFileCommandBase
	{
		public override string Text => "GoogleSheets";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		public override string FileNamePrefix => "GoogleSheetsDataContext";

		protected override string DialogName => "New GoogleSheets data context";

		public AddGoogleSheetsDataContextFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		protected override CodeFile CreateFile(string fileName) => Project.CreateGoogleSheetsDataContextFile(fileName, node.Path);
	}

	/// <summary>
	/// CSV variant; it creates its file through CreateCsvDataContextFile.
	/// </summary>
	class AddCSVDataContextFileCommand : NewDataContextFileCommandBase
	{
		public override string Text => "CSV file(s)";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		public override string FileNamePrefix => "CSVDataContext";

		protected override string DialogName => "New CSV data context";

		public AddCSVDataContextFileCommand(CodeFolderNode node, IDialogService dialogService) : base(node, dialogService)
		{
		}

		protected override CodeFile CreateFile(string fileName) => Project.CreateCsvDataContextFile(fileName, node.Path);
	}
}
