// Stand-in for the Thingie.WPF library (not served here): a plain property grid. It lists the [Editable] properties of
// Target (or of the DataContext) by category and order, with a check box, a choice list or a text box for each, checks
// [Range], and writes the values at once (AutoCommit) or on Commit(). A shortcut service shows its shortcuts' keys instead.
using System;
using System.Collections;
using System.Collections.Generic;
using DescriptionAttribute = System.ComponentModel.DescriptionAttribute;
using TypeDescriptor = System.ComponentModel.TypeDescriptor;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;
using Thingie.WPF.KeyboardShortcuts;

namespace Thingie.WPF.Controls.PropertiesEditor
{
    public class PropertiesEditorUC : UserControl
    {
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(nameof(Target), typeof(object), typeof(PropertiesEditorUC),
            new PropertyMetadata(null, (d, e) => ((PropertiesEditorUC)d).Build()));

        private readonly StackPanel panel = new StackPanel { Margin = new Thickness(4) };
        private readonly Dictionary<PropertyInfo, object> pending = new Dictionary<PropertyInfo, object>();
        private readonly HashSet<object> errors = new HashSet<object>();

        public PropertiesEditorUC()
        {
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            DataContextChanged += (s, e) => Build();
        }

        public object Target
        {
            get => GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        public bool AutoCommit { get; set; } = true;

        public ICustomEditorHost CustomEditorHost { get; set; }

        private object EditedObject => Target ?? DataContext;

        public void Commit()
        {
            foreach (var change in pending)
                change.Key.SetValue(EditedObject, change.Value);
            pending.Clear();
        }

        public bool HasErrors() => errors.Count > 0;

        private void Build()
        {
            panel.Children.Clear();
            pending.Clear();
            errors.Clear();
            var target = EditedObject;
            if (target == null)
                return;
            if (target is ShortcutService shortcuts)
            {
                BuildShortcuts(shortcuts);
                return;
            }

            var groups = target.GetType().GetProperties()
                .Where(p => p.GetCustomAttribute<EditableAttribute>() != null || typeof(ICustomEditor).IsAssignableFrom(p.PropertyType))
                .OrderBy(p => p.GetCustomAttribute<OrderAttribute>()?.Order ?? 0)
                .GroupBy(p => p.GetCustomAttribute<CategoryAttribute>()?.Category ?? "General");
            foreach (var group in groups)
            {
                panel.Children.Add(new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 6, 0, 2) });
                foreach (var property in group)
                {
                    var row = new DockPanel { Margin = new Thickness(0, 1, 0, 1), ToolTip = property.GetCustomAttribute<DescriptionAttribute>()?.Description };
                    var label = new TextBlock { Text = property.Name, Width = 160 };
                    DockPanel.SetDock(label, Dock.Left);
                    row.Children.Add(label);
                    var editor = CreateEditor(target, property);
                    var when = property.GetCustomAttribute<EditableAttribute>()?.When;
                    if (when != null)
                        editor.SetBinding(IsEnabledProperty, new Binding(when) { Source = target });
                    row.Children.Add(editor);
                    panel.Children.Add(row);
                }
            }
        }

        // A shortcut service's shortcuts by category, each edited as text such as "Ctrl+Shift+B".
        private void BuildShortcuts(ShortcutService shortcuts)
        {
            foreach (var group in shortcuts.Shortcuts.GroupBy(s => s.Category ?? "General"))
            {
                panel.Children.Add(new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 6, 0, 2) });
                foreach (var shortcut in group)
                {
                    var row = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
                    var label = new TextBlock { Text = shortcut.Name, Width = 160 };
                    DockPanel.SetDock(label, Dock.Left);
                    row.Children.Add(label);
                    var textBox = new TextBox { Text = shortcut.ModifierKeys == ModifierKeys.None ? shortcut.Key.ToString() : $"{new ModifierKeysConverter().ConvertToInvariantString(shortcut.ModifierKeys)}+{shortcut.Key}" };
                    var defaultBorder = textBox.BorderBrush;
                    textBox.TextChanged += (s, e) =>
                    {
                        var parts = textBox.Text.Split('+');
                        var valid = Enum.TryParse(parts.Last().Trim(), true, out Key key);
                        var modifiers = ModifierKeys.None;
                        try
                        {
                            if (parts.Length > 1)
                                modifiers = (ModifierKeys)new ModifierKeysConverter().ConvertFromInvariantString(string.Join("+", parts.Take(parts.Length - 1)));
                        }
                        catch (NotSupportedException)
                        {
                            valid = false;
                        }
                        textBox.BorderBrush = valid ? defaultBorder : Brushes.Red;
                        if (!valid)
                        {
                            errors.Add(shortcut);
                            return;
                        }
                        errors.Remove(shortcut);
                        shortcut.Key = key;
                        shortcut.ModifierKeys = modifiers;
                    };
                    row.Children.Add(textBox);
                    panel.Children.Add(row);
                }
            }
        }

        private FrameworkElement CreateEditor(object target, PropertyInfo property)
        {
            var value = property.GetValue(target);
            if (value is ICustomEditor customEditor)
            {
                var button = new Button { Content = "...", HorizontalAlignment = HorizontalAlignment.Left, Width = 30 };
                button.Click += (s, e) => CustomEditorHost?.Show(property.Name, customEditor, () => { });
                return button;
            }
            if (property.PropertyType == typeof(bool))
            {
                var checkBox = new CheckBox { IsChecked = (bool)value };
                checkBox.Click += (s, e) => SetValue(target, property, checkBox.IsChecked == true);
                return checkBox;
            }
            var choice = property.GetCustomAttribute<EditableChoiceAttribute>();
            if (choice != null || property.PropertyType.IsEnum)
            {
                var comboBox = new ComboBox
                {
                    ItemsSource = choice != null ? (IEnumerable)target.GetType().GetProperty(choice.ChoicesProperty).GetValue(target) : Enum.GetValues(property.PropertyType),
                    SelectedItem = value
                };
                comboBox.SelectionChanged += (s, e) => SetValue(target, property, comboBox.SelectedItem);
                return comboBox;
            }
            var textBox = new TextBox { Text = Convert.ToString(value) };
            var defaultBorder = textBox.BorderBrush;
            textBox.TextChanged += (s, e) =>
            {
                var valid = TryParse(property, textBox.Text, out var parsed);
                textBox.BorderBrush = valid ? defaultBorder : Brushes.Red;
                if (valid)
                {
                    errors.Remove(property);
                    SetValue(target, property, parsed);
                }
                else
                    errors.Add(property);
            };
            return textBox;
        }

        private static bool TryParse(PropertyInfo property, string text, out object value)
        {
            try
            {
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromString(text);
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
            var range = property.GetCustomAttribute<RangeAttribute>();
            return range == null || range.IsInRange(Convert.ToDouble(value));
        }

        private void SetValue(object target, PropertyInfo property, object value)
        {
            if (AutoCommit)
                property.SetValue(target, value);
            else
                pending[property] = value;
        }
    }
}
