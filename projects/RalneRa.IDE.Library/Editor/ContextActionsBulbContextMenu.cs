using System.Collections.Generic;
using System.Windows.Controls;
using RalneRa.ProjectSystem;

namespace RalneRa.UI.Panes.CodeEditor
{
    /// <summary>The menu of code fixes that the bulb opens; a click applies the fix.</summary>
    public class ContextActionsBulbContextMenu : ContextMenu
    {
        public ContextActionsBulbContextMenu(IEnumerable<FixerAction> fixerActions)
        {
            foreach (var action in fixerActions)
            {
                var item = new MenuItem { Header = action.Title };
                item.Click += async (s, e) => await action.ApplyAsync();
                Items.Add(item);
            }
        }
    }
}
