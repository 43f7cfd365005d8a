/*
 * Runs the active interactive script and is enabled while the script's state allows a run to
 * start. Visibility and the refresh on State changes come from the script command base class.
 */
using RalneRa.Apps.Contract;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using System;
using System.Threading.Tasks;

namespace RalneRa.UI.Main.Commands
{
    public class RunCommand : ScriptCommand
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonRunUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Run_16;
        public override string Text => "Run";
        public override string ScreenTip => "Run the current script";
        public override string SuperTip => "Runs the current script. If text is selected, runs just the selected portion of the script.";

        public override bool CanExecute()
        {
            // Depends on State, which is the property ScriptCommand declares interest in.
            return ActiveScriptDocument.State.CanStartRun;
        }

        protected override async Task DoExecuteAsync()
        {
            await ActiveScriptDocument.RunAsync();
        }

        public RunCommand(Workspace2 workspace, IDialogService dialogService) :
            base(workspace, dialogService)
        {
        }
    }
}
