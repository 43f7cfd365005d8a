/*
 * Refreshes the schema of the active interactive script. The command is always enabled and,
 * through the base class, visible only for script documents.
 */
using System.Threading.Tasks;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ScriptCommands
{
    internal class RefreshSchemaCommand : ScriptCommand
	{
		public override string Text => "Refresh";
		public override string ScreenTip => "Refresh schema";
		public override string SuperTip => "Refreshes the schema of the current script";

        public RefreshSchemaCommand(Workspace2 workspace, IDialogService dialogService) :
            base(workspace, dialogService)
        {
        }

        public override bool CanExecute()
		{
			return true;
		}

		/// <summary>
		/// The script's own refresh task is returned directly rather than awaited here.
		/// </summary>
		protected override Task DoExecuteAsync() => ActiveScriptDocument.RefreshContextAsync();
	}
}
