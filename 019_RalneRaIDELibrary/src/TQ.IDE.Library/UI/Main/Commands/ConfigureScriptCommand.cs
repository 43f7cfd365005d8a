/*
 * Reopens the configuration dialog for the script in the active document, so its connection
 * settings and data context can be edited. The command is enabled only while that document's State
 * reports CanConnect.
 */
using RalneRa.Tools;
using RalneRa.Model;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using System;
using System.Drawing;
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;

namespace RalneRa.UI.Main.Commands
{
	public class ConfigureScriptCommand : ScriptCommand
	{
		private readonly WindowService windowService;

		public override Uri ImageUri => ResourcesHelperIDE.ScriptConfigureIconUri;

		public override Bitmap Icon => global::RalneRa.IDE.Library.Resources.Icons.Ribbon_ScriptConfig_16;
		/// <summary>
		/// Enablement depends on nothing but the active script document's State.CanConnect flag.
		/// </summary>
		public override bool CanExecute()
		{
			return ActiveScriptDocument.State.CanConnect;
		}

		public override string Text { get { return "Configure"; } }
		public override string ScreenTip { get { return "Configure the script"; } }
		public override string SuperTip { get { return "Change the connection settings and data context of the current script. Only allowed while script is in disconnected state."; } }

		public ConfigureScriptCommand(Workspace2 workspace, WindowService windowService, IDialogService dialogService) : base(workspace,dialogService)
		{
			this.windowService = windowService;
		}

		/// <summary>
		/// Runs synchronously. The dialog's boolean result is ignored, and an already completed
		/// task is returned to meet the async command contract.
		/// </summary>
		protected override System.Threading.Tasks.Task DoExecuteAsync()
		{
			windowService.ConfigureScriptDialog(ActiveScriptDocument);
			return System.Threading.Tasks.Task.CompletedTask;
		}
	}
}
