using RalneRa.ProjectSystem;
using RalneRa.Services;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Model.Menu
{
    /// <summary>Connects a disconnected script, or disconnects a connected one.</summary>
    public class ScriptConnectionCommand(InteractiveScript script) : ContextCommand
    {
        public override string Text => script.State.IsDisconnected ? "Connect" : "Disconnect";

        public override async void Execute(object parameter)
        {
            if (script.State.IsDisconnected)
                await script.ConnectAsync();
            else
                script.Disconnect();
        }
    }

    public class ConfigureCommand(InteractiveScript script, WindowService windowService) : ContextCommand
    {
        public override string Text => "Configure";

        public override void Execute(object parameter) => windowService.ConfigureScriptDialog(script);
    }
}
