/*
 * Stops the run of the active interactive script and is enabled while the script's state allows
 * cancelling. The script command base class controls visibility and the refresh on State changes.
 */
using System;
using System.Threading.Tasks;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.Apps.Contract;
using ProjectSystem = RalneRa.ProjectSystem;

namespace RalneRa.UI.Main.Commands
{
    internal class CancelScriptOperationCommand : ScriptCommand
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonStopUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Stop_16;
        public override string Text => "Stop";
        public override string ScreenTip => "Stop script execution";
        public override string SuperTip => "Stops the execution of the active script";

        public CancelScriptOperationCommand(Workspace2 workspace, IDialogService dialogService) :
        base(workspace, dialogService)
        {
        }

        public override bool CanExecute()
        {
            // ActiveScriptDocument is null unless the current document is an interactive script.
            // That is also the condition for IsVisible.
            return ActiveScriptDocument.State.CanCancel;
        }

        protected override Task DoExecuteAsync()
        {
            (Workspace.CurrentDocument as ProjectSystem.InteractiveScript).Cancel();
            return Task.CompletedTask;
        }
    }
}
