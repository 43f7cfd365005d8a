/*
 * Explorer node for an interactive script. It adds a connection command and a configure command to
 * the context menu inherited from the code-file node. When the node is activated, it asks the
 * workspace to open the script as a document and awaits that call.
 */
using RalneRa.ProjectSystem;
using RalneRa.Model;
using RalneRa.Apps.Contract;
using RalneRa.Tools.NodeCommands;
using RalneRa.Model.Menu;
using RalneRa.Services;


namespace RalneRa.UI.Panes.CodeExplorer.Nodes
{
  internal class ScriptFileNode : CodeFileNode
  {
    private readonly Workspace2 workspace;
    private readonly InteractiveScript script;

    public ScriptFileNode(Workspace2 workspace, InteractiveScript script, IDialogService dialogService, WindowService windowService) : base(workspace, script, dialogService)
    {
      this.workspace = workspace;
      this.script = script;

      ContextCommands.Add(new ScriptConnectionCommand(script));
      ContextCommands.Add(new ConfigureCommand(script, windowService));
    }

    public override async void Activate()
    {
      await workspace.OpenDocumentAsync(script);
    }
  }
}
