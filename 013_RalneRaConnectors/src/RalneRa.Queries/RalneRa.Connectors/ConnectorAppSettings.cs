/*
 * Holds the user-editable shortcuts for refreshing and saving linked data, by default Ctrl+Shift+R
 * and Ctrl+Shift+S. ConnectorApp reads them at start-up and rebinds them each time Updated fires.
 */
using System;
using System.Windows.Input;
using Jot.Configuration.Attributes;
using Thingie.WPF;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.Connectors
{
    public class ConnectorAppSettings : Apps.ISettings
    {
        [Trackable]
        [EditableShortcut]
        [Order(1)]
        [Category("Shortcuts")]
        public ShortcutGesture RefreshDataShortcut { get; set; } = new ShortcutGesture(Key.R, ModifierKeys.Control | ModifierKeys.Shift);

        [Trackable]
        [EditableShortcut]
        [Order(2)]
        [Category("Shortcuts")]
        public ShortcutGesture SaveDataShortcut { get; set; } = new ShortcutGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift);

        /// <summary>
        /// Only OnUpdated raises this event; setting a property does not, so a caller that changes
        /// a shortcut must call OnUpdated before the new binding takes effect.
        /// </summary>
        public event EventHandler Updated;

        public void OnUpdated() => Updated?.Invoke(this, EventArgs.Empty);
    }
}
