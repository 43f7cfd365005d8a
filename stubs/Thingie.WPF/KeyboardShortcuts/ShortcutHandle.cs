// Stand-in for the Thingie.WPF library (not served here): a keyboard shortcut (key and modifiers) with what it runs.
using System.Windows.Input;

namespace Thingie.WPF.KeyboardShortcuts
{
    public abstract class ShortcutHandle
    {
        protected ShortcutHandle(string name, Key key, ModifierKeys modifierKeys)
        {
            Name = name;
            Key = key;
            ModifierKeys = modifierKeys;
        }

        public string Name { get; }
        public Key Key { get; set; }
        public ModifierKeys ModifierKeys { get; set; }
        public string Category { get; set; }

        public virtual bool CanExecute() => true;

        public abstract void Execute();

        public virtual bool IsInScope() => true;
    }
}
