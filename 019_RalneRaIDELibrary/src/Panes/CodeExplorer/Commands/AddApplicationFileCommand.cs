/*
 * Menu command that creates the project's application class file through
 * Project.CreateApplicationFile, and is enabled only while no App.cs item exists.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeExplorer.Nodes;
using RalneRa.IDE.Library.Resources;
using System;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
	class AddApplicationFileCommand : AddFileCommandBase
	{
		public override string Text => "Application class";

		public override object Image => ResourcesHelperIDE.AddClassFileUri;

		public override bool CanExecute(object parameter) => !Project.ItemExists("App.cs");

		public AddApplicationFileCommand(CodeFolderNode node, AppProjectBase project, IDialogService dialogService) : base(node, dialogService)
		{
			// Any item added to or deleted from the project raises CanExecuteChanged, so the
			// App.cs check runs again and the command is re-enabled after App.cs is deleted.
			project.ItemAdded += Module_DocumentsUpdated;
			project.ItemDeleted += Module_DocumentsUpdated;
		}

		private void Module_DocumentsUpdated(object sender, EventArgs e)
		{
			OnCanExecuteChanged();
		}

		protected override Option<CodeFile> CreateFile() => Project.CreateApplicationFile();
	}
}
