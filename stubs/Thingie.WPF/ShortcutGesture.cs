// Stand-in for the Thingie.WPF library (not served here): a key with its modifier keys, as a settings value.
using System.Windows.Input;

namespace Thingie.WPF
{
    public class ShortcutGesture
    {
        public ShortcutGesture(Key key, ModifierKeys modifierKeys)
        {
            Key = key;
            ModifierKeys = modifierKeys;
        }

        public Key Key { get; }
        public ModifierKeys ModifierKeys { get; }
    }
}
