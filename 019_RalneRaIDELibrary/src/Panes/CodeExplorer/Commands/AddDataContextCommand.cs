/*
 * Data context... submenu parent whose Execute does nothing and whose CanExecute always returns
 * true. Its constructor fills the submenu with commands that create CSV, Monday.com and AirTable
 * data context files in the given folder.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	public class AddDataContextCommand : ContextCommand
	{
		public AddDataContextCommand(CodeFolderNode node, AppProjectBase project, IDialogService dialogService)
		{
			// Each child command gets the same folder node and dialog service.
			SubmenuCommands.Add(new AddCSVDataContextFileCommand(node, dialogService));
			SubmenuCommands.Add(new AddMondayDataContextFileCommand(node, dialogService));
			SubmenuCommands.Add(new AddAirTableDataContextFileCommand(node, dialogService));
		}

		public override string Text => "Data context...";

		public override object Image => ResourcesHelperIDE.AddFileUri;

		public override void Execute(object parameter)
		{
		}

		public override bool CanExecute(object parameter)
		{
			return true;
		}
	}
}
