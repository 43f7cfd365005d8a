/*
 * Provides a Save All command that saves every workspace document with unsaved changes. The
 * command is enabled only while at least one document reports HasChanges. It re-signals its state
 * whenever a property of the current document changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.Logging;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands
{
	internal class SaveAllDocumentsCommand : RalneRaCommand
	{
		private readonly Workspace2 workspace;

		public override Uri ImageUri => ResourcesHelperIDE.RibbonSaveUri;

		public override Bitmap Icon => global::RalneRa.IDE.Library.Resources.Icons.Ribbon_Save_32;
		public override string Text { get { return "Save All"; } }
		public override string ScreenTip { get { return "Save all open files"; } }
		public override string SuperTip { get { return "Saves all open files. This refers to RalneRa files, not workbooks."; } }

		public SaveAllDocumentsCommand(Workspace2 workspace, IDialogService dialogService) : base(dialogService)
		{
			// Calling OnChanged on each current-document property change lets the UI query
			// CanExecute again. The handler is not detached here, so the workspace keeps a
			// reference to this command.
			workspace.CurrentDocumentPropertyChanged += Workspace_CurrentDocumentPropertyChanged;
			this.workspace = workspace;
		}

		void Workspace_CurrentDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnChanged();
		}

		public override bool CanExecute()
		{
			// Any scans every document, not just the current one, so an edited background document
			// keeps the command enabled.
			return workspace.Documents.Any(d => d.HasChanges);
		}

		protected override Task DoExecuteAsync()
		{
			// HasChanges is filtered again at execution time, so unchanged documents are not
			// rewritten. The saves run one after another on the calling thread.
			workspace.Documents.Where(d => d.HasChanges)
				.ForEach(d => d.Save());
			return Task.CompletedTask;
		}
	}
}
