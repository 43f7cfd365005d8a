/*
 * Script... submenu parent that does nothing on Execute and is always enabled. Its submenu holds
 * commands that add MsSql, Snowflake, Sqlite, Postgres, MySql, Oracle and CSharp scripts, all
 * aimed at one folder node.
 */
using RalneRa.Apps.Contract;
using RalneRa.Common;
using RalneRa.Common.UI;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddScriptsParentCommand : ContextCommand
	{
		/// <summary>
		/// With the parameterless constructor the submenu stays empty.
		/// </summary>
		public AddScriptsParentCommand()
		{
		}

		public AddScriptsParentCommand(CodeFolderNode codeFolderNode, WindowService windowService, IDialogService dialogService)
		{
			// All seven commands share the folder node, window service and dialog service passed
			// in, and they are added in this fixed order.
			SubmenuCommands.Add(new AddMsSqlScriptCommand(codeFolderNode, windowService, dialogService));
			SubmenuCommands.Add(new AddSnowflakeScriptCommand(codeFolderNode, windowService, dialogService));
			SubmenuCommands.Add(new AddSqliteScriptCommand(codeFolderNode, windowService, dialogService));
			SubmenuCommands.Add(new AddPostgresScriptCommand(codeFolderNode, windowService, dialogService));
			SubmenuCommands.Add(new AddMySqlScriptCommand(codeFolderNode, windowService, dialogService));
			SubmenuCommands.Add(new AddOracleScriptCommand(codeFolderNode, windowService, dialogService));
			SubmenuCommands.Add(new AddCSharpScriptCommand(codeFolderNode, windowService, dialogService));
		}

		public override string Text => "Script...";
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
