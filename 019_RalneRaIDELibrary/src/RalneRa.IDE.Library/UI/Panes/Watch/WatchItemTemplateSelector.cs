/*
 * Chooses the watch tree's data template by node type. WatchValue nodes get the resource named by
 * RegularTemplateName, ValuePlaceholder nodes get the one named by PlaceholderTemplateName, and
 * any other item raises ArgumentException.
 */
using ICSharpCode.TreeView;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RalneRa.UI.Panes.Watch
{
    public class WatchItemTemplateSelector : DataTemplateSelector
    {
        public string RegularTemplateName
        {
            get; set;
        }
        public string PlaceholderTemplateName
        {
            get; set;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is WatchValue)
            {
                // FindResource searches from the container up through its ancestors and the
                // application resources, and throws if no resource has that name.
                return (DataTemplate)(container as FrameworkElement).FindResource(RegularTemplateName);
            }
            else if (item is ValuePlaceholder)
            {
                return (DataTemplate)(container as FrameworkElement).FindResource(PlaceholderTemplateName);
            }
            throw new ArgumentException();
        }
    }
}
