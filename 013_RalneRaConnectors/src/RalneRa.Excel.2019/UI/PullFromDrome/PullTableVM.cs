/*
 * Backs a dialog that picks a query and the local table name it will be pulled into. Selecting a
 * query copies its suggested name into LocalTableName, whose setter cleans it and passes it with
 * the taken names to NumberedStringHelper.Next. OK checks the name and validates the query, then
 * calls the close callback with true and raises Closed.
 */
using RalneRa.Apps.Contract;
using RalneRa.Connectors;
using RalneRa.Connectors.UI.VM;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Thingie.WPF;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.Connectors.UI
{
    class PullTableVM : ChangeNotifierBase
    {
        private string localTableName;
        private QueryVM selectedQuery;
        private readonly IEnumerable<string> takenTableNames;
        private readonly IDialogService dialogService;
        private readonly Action<bool> closeAction;
        private ICommand okCommand;

        public string LocalTableName
        {
            get => localTableName;
            set
            {
                // Every character that is not a word character becomes an underscore; the "{0}"
                // pattern is built from the raw value, not the cleaned one.
                localTableName = NumberedStringHelper.Next(Regex.Replace(value ?? "", @"[^\w]", "_"), value + "_{0}", takenTableNames, false);
                OnPropertyChanged(nameof(LocalTableName));
            }
        }

        public QueryVM SelectedQuery
        {
            get => selectedQuery;
            set
            {
                selectedQuery = value;
                OnPropertyChanged(nameof(SelectedQuery));
                // Choosing a query overwrites any name typed so far; a null query gives an empty
                // input.
                LocalTableName = value?.SuggestedLocalTableName;
            }
        }

        public event EventHandler Closed;

        public ICommand OkCommand => okCommand ?? (okCommand = new RelayCommand(_ =>
        {
            // On a name collision an error is shown and the dialog stays open.
            if (takenTableNames.Contains(LocalTableName))
            {
                dialogService.ShowError("A table with that name already exists in the current workbook!", "Table name already taken");
                return;
            }

            try
            {
                // A validation exception is shown as an error dialog and keeps the dialog open.
                SelectedQuery.Validate();
            }
            catch (Exception e)
            {
                dialogService.ShowError(e, "Query validation error");
                return;
            }

            // The callback gets true before Closed is raised.
            closeAction.Invoke(true);
            Closed?.Invoke(this, EventArgs.Empty);
        }));

        public IEnumerable<QueryVM> AvailableQueries { get; private set; }

        public string RemoteTableKindName { get; }

        public PullTableVM(IEnumerable<QueryVM> queriesCatalog, IEnumerable<string> takenTableNames, IDialogService dialogService, Action<bool> closeAction, string remoteTableKindName)
        {
            this.closeAction = closeAction;
            this.AvailableQueries = queriesCatalog;
            this.takenTableNames = takenTableNames;
            this.dialogService = dialogService;
            this.RemoteTableKindName = remoteTableKindName;

            // Preselecting the first query fills in a name at once; an empty catalog leaves
            // SelectedQuery null.
            SelectedQuery = AvailableQueries.FirstOrDefault();
        }
    }
}
