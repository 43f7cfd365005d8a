/*
 * Implements the connector's dialog service. Each method wraps a view model in a WPF window or
 * tree dialog and shows it modally through the injected dialog service. A true result becomes a
 * returned value, and a cancelled dialog yields None, null or false. The Jot tracker is used only
 * by the merge dialog.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using RalneRa.Apps.Contract;
using RalneRa.Connectors;
using RalneRa.Data;
using RalneRa.Tools;

namespace RalneRa.Connectors.UI
{
    internal class ConnectorUI : IConnectorDialogService
    {
        private readonly IDialogServiceExt dialogService;
        private readonly Jot.Tracker tracker;

        public ConnectorUI(IDialogServiceExt dialogService, Jot.Tracker tracker)
        {
            this.dialogService = dialogService;
            this.tracker = tracker;
        }

        public Option<PullAsNewTableDialogResult> ShowEditQueryDialog(VM.EditQueryVM vm)
        {
            var dialog = new PullTableDialog();
            dialog.DataContext = vm;
            // The view model ends the dialog through Closed; setting DialogResult to true is what
            // lets ShowWindowDialog report success.
            vm.Closed += (s, e) => { dialog.DialogResult = true; dialog.Close(); };
            if (dialogService.ShowWindowDialog(dialog) == true)
            {
                // The values are read from the view model after the window has closed, so
                // LocalTableName and a non-null SelectedQuery must still be in place at that
                // point.
                return new PullAsNewTableDialogResult(vm.LocalTableName, vm.SelectedQuery.Query);
            }
            else
            {
                return None.Value;
            }
        }

        public bool ShowMergeDialog(string title, Diff.MergeData mergeData, out ITabular mergedData)
        {
            // The diff window opens at a fixed 1200 by 800 size, centred on its owner, and
            // receives the tracker.
            var dialog = new Diff.DiffDialog(mergeData, tracker)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Height = 800,
                Width = 1200,
                Title = title,
            };

            if (dialogService.ShowWindowDialog(dialog) == true)
            {
                mergedData = dialog.Result;
                return true;
            }
            else
            {
                // A cancelled merge returns false with mergedData set to null, because an out
                // parameter must be assigned on every path.
                mergedData = null;
                return false;
            }
        }

        public bool ShowManageBindingsDialog(VM.ManageBindingsDialogViewModel vm)
        {
            var dialog = new ManageBindingsDialog(vm)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            return dialogService.ShowWindowDialog(dialog) == true;
        }

        public IEnumerable<string> ShowChooseTablesDialog(RootTablesSelectionNodeVM vm)
        {
            // Only the selected table names are returned and their queries are dropped; a cancel
            // gives null rather than an empty sequence.
            return dialogService.ShowTreeDialog(vm) == true ? vm.SelectedTables.Keys : null;
        }

        public Option<Remote> ShowChooseRemoteDialog(VM.ChooseRemoteVM vm)
        {
            var dialog = new ChooseRemoteDialog(vm);
            var res = dialogService.ShowWindowDialog(dialog);
            if (res == true)
            {
                return dialog.Remote;
            }
            else
            {
                return None.Value;
            }
        }

        public Option<IConnection> ShowChooseConnectionDialog(VM.ConnectDialogVM vm)
        {
            var dialog = new ConnectionsDialog(vm);
            var res = dialogService.ShowWindowDialog(dialog);
            if (res == true)
            {
                return new Some<IConnection>(dialog.Result);
            }
            return None.Value;
        }
    }
}
