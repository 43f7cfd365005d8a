using System.Collections.Generic;

namespace RalneRa.Apps.Contract
{
    public interface IShortcutService
    {
        void RegisterShortcut(ShortcutBindingBase binding);
        void UnregisterShortcut(ShortcutBindingBase binding);
        IEnumerable<ShortcutBindingBase> Shortcuts { get; }

        void RegisterShortcut(ShortcutBinding shortcutBinding);

        void UnregisterShortcut(ShortcutBinding shortcutBinding);
    }
}
