using System;
using System.Windows.Input;
using RalneRa.Common.UI;
using RalneRa.UI.Undocked;
using Thingie.WPF.KeyboardShortcuts;

namespace RalneRa.Tools
{
    /// <summary>A shortcut that runs a workspace command wherever the focus is; of the commands on one key, the one shown and enabled runs.</summary>
    public class GlobalShortcut(string name, Key key, ModifierKeys modifierKeys, Func<IRalneRaCommand> command) : ShortcutHandle(name, key, modifierKeys)
    {
        public override bool CanExecute() => command().IsVisible && command().CanExecute();

        public override void Execute() => command().ExecuteAsync();
    }

    /// <summary>A shortcut that runs a workspace command only while the IDE window has the focus.</summary>
    public class ScopedShortcut(string name, Key key, ModifierKeys modifierKeys, Func<IRalneRaCommand> command, Func<UIManager> uiManager)
        : GlobalShortcut(name, key, modifierKeys, command)
    {
        public override bool IsInScope() => uiManager().HasFocus;
    }
}
