using System.Windows;
using System.Windows.Controls;

namespace RalneRa.Common.UI
{
    public class ContextMenuBehaviors
    {
        public static readonly DependencyProperty DispatcherFrameManagedContextMenuFocusProperty =
            DependencyProperty.RegisterAttached("DispatcherFrameManagedContextMenuFocus",
                typeof(bool), typeof(ContextMenuBehaviors),
                new PropertyMetadata(false, OnDispatcherFrameManagedContextMenuFocus));

        public static void SetDispatcherFrameManagedContextMenuFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(DispatcherFrameManagedContextMenuFocusProperty, value);
        }

        private static void OnDispatcherFrameManagedContextMenuFocus(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            var menu = dependencyObject as ContextMenu;

            if ((bool) args.NewValue)
            {
                menu.Opened += Menu_Opened;
                menu.Closed += Menu_Closed;
            }
            else
            {
                menu.Opened -= Menu_Opened;
                menu.Closed -= Menu_Closed;
            }
        }

        private static void Menu_Opened(object sender, RoutedEventArgs e)
        {
            FocusBehaviors.SetHasDispatcherFrame((DependencyObject) sender, true);
        }

        private static void Menu_Closed(object sender, RoutedEventArgs e)
        {
            FocusBehaviors.SetHasDispatcherFrame((DependencyObject) sender, false);
        }
    }
}
