/*
 * Derives from the Syncfusion data-grid selection controller so that the grid ignores the Return
 * key, while every other key goes through the base controller's normal handling.
 */
using System.Windows.Input;
using Syncfusion.UI.Xaml.Grid;

namespace RalneRa.Connectors.UI.Diff
{
    internal class GridSelectionControllerExt : GridSelectionController
    {
        public GridSelectionControllerExt(SfDataGrid datagrid) : base(datagrid)
        {
        }
        
        protected override void ProcessKeyDown(KeyEventArgs args)
        {
            if (args.Key == Key.Return)
            {
                // Marking Return as handled stops the base controller from processing it.
                args.Handled = true;
            }
            else
            {
                base.ProcessKeyDown(args);
            }
        }
    }
}
