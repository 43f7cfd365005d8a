/*
 * Re-establishes the active script's connection to its data context. The command is shown only
 * while the script's state reports that it is disconnected. The script command base class reads
 * visibility again when the script's State property changes.
 */
using System;
using System.Threading.Tasks;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.Model;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ScriptCommands
{
    public class ReconnectCommand : ScriptCommand
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonDisconnectedUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Disconnected_16;
        public override string Text => "Connect";
        public override string ScreenTip => "Reconnect script";
        public override string SuperTip => "Re-establishes the script's connection to its data context.";

        public ReconnectCommand(Workspace2 workspace, IDialogService dialogService) :
            base(workspace, dialogService)
        {
        }

        public override bool IsVisible => ActiveScriptDocument?.State.IsDisconnected ?? false;

        public override bool CanExecute() { return true; }
        protected override async Task DoExecuteAsync()
        {
            // Awaiting ConnectAsync means the command's task finishes only when the connection
            // attempt does. Any exception the attempt throws is passed on.
            await (Workspace.CurrentDocument as ProjectSystem.InteractiveScript)
                .ConnectAsync();
        }
    }
}
