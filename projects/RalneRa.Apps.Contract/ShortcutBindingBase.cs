using System.Windows.Input;
using RalneRa.Tools;

namespace RalneRa.Apps.Contract
{
    public abstract class ShortcutBindingBase : MBRO
    {
        public abstract string Name { get; }
        public abstract Key Key { get; }
        public abstract ModifierKeys ModifierKeys { get; }
        public bool IsEnabled { get; set; } = true;

        public abstract void Execute();
    }
}
