/*
 * Base class for commands that act on the active interactive script. It exposes that script and
 * shows the command only while a script is the current document. It asks to be refreshed only when
 * the script's State property changes.
 */
using RalneRa.Apps.Contract;
using RalneRa.Model;
using ProjectSystem = RalneRa.ProjectSystem;

namespace RalneRa.UI.Main.Commands
{
    public abstract class ScriptCommand : TextFileCommand
    {
        protected ScriptCommand(Workspace2 workspace, IDialogService dialogService) : 
            base(workspace, dialogService)
        {
        }

        protected ProjectSystem.InteractiveScript ActiveScriptDocument => Workspace.CurrentDocument as ProjectSystem.InteractiveScript;

        public override bool IsVisible => Workspace.CurrentDocument is ProjectSystem.InteractiveScript;

        protected override bool IsInterestedInDocumentPropertyChange(string propertyName)
        {
            return propertyName == nameof(ProjectSystem.InteractiveScript.State);
        }
    }
}
