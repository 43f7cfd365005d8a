/*
 * Creates a copy of the active interactive script and opens it in the workspace. The command is
 * always enabled. The script command base class makes it visible only while the current document
 * is an interactive script.
 */
using System;
using System.Threading.Tasks;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.Model;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands
{
    public class DuplicateScriptCommand : ScriptCommand
    {
        public override Uri ImageUri => ResourcesHelperIDE.RibbonDuplicateUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Duplicate_16;
        public override string Text => "Duplicate";
        public override string ScreenTip => "Duplicate this script";
        public override string SuperTip => "Creates a duplicate script that shares the same connection as the original (until one of them disconnects).";

        public DuplicateScriptCommand(Workspace2 workspace, IDialogService dialogService) :
        base(workspace, dialogService)
        {
        }

        public override bool CanExecute()
        {
            return true;
        }

        protected override Task DoExecuteAsync()
        {
            InteractiveScript dup = (Workspace.CurrentDocument as InteractiveScript).Duplicate("");
            // The duplicate is passed to the workspace to be opened as a document of its own.
            Workspace.OpenDocument(dup);
            return Task.CompletedTask;
        }
    }
}
