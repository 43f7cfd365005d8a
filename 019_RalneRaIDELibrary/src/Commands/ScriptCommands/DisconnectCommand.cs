/*
 * Closes the active script's connection to its data context. The command is shown only while the
 * script's state reports that it is loaded. The base class reads that state again when the
 * script's State property changes.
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
    public class DisconnectCommand : ScriptCommand
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonConnectedUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Connected_16;
        public override string Text => "Disconnect";
        public override string ScreenTip => "Disconnect script";
        public override string SuperTip => "Close the script's connection to its data context.";

        public DisconnectCommand(Workspace2 workspace, IDialogService dialogService) :
            base(workspace, dialogService)
        {
        }

        /// <summary>
        /// With no script as the current document, the null-conditional makes this false, so the
        /// command is hidden.
        /// </summary>
        public override bool IsVisible => ActiveScriptDocument?.State.IsLoaded ?? false;

        public override bool CanExecute() { return true; }
        protected override Task DoExecuteAsync()
        {
            (Workspace.CurrentDocument as ProjectSystem.InteractiveScript).Disconnect();
            return Task.CompletedTask;
        }
    }
}
