/*
 * Backs a dialog for pulling a remote table into a local one under a new name. Choosing a source
 * table proposes its name as the local name. Each name, set either way, is cleaned and passed with
 * the taken names to NumberedStringHelper.Next. The OK command writes the chosen table's Id into
 * the query, then closes the dialog with true only if the local name is not already taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using Thingie.WPF;

namespace RalneRa.Connectors.UI.VM {
    internal class PullTableVM<T> : ChangeNotifierBase where T: IQueryDefinition {
        private ITabular selectedBoard;
        private string localTableName;
        private readonly IEnumerable<string> takenTableNames;
        private readonly IDialogService dialogService;
        private readonly Action<bool> closeAction;
        private ICommand okCommand;

        public PullTableVM(IEnumerable<ITabular> sourceTables, T query, IEnumerable<string> takenTableNames,
            IDialogService dialogService, Action<bool> closeAction, string remoteTableKindName) {
            this.closeAction = closeAction;
            AvailableTables = sourceTables;
            Query = query;
            this.takenTableNames = takenTableNames;
            this.dialogService = dialogService;
            RemoteTableKindName = remoteTableKindName;
        }

        public string LocalTableName {
            get => localTableName;
            set {
                // A null name becomes empty, and each character that is not a letter, digit or
                // underscore becomes "_". For example "my table!" becomes "my_table_".
                string sanitizedName = Regex.Replace(value ?? "", @"[^\w]", "_");
                // The cleaned name, a "_{0}" pattern for numbered variants and the taken names are
                // handed to NumberedStringHelper.Next, and its result is what gets stored.
                localTableName = NumberedStringHelper.Next(sanitizedName, sanitizedName + "_{0}",
                    takenTableNames, false);
                OnPropertyChanged(nameof(LocalTableName));
            }
        }

        public ITabular SelectedTable {
            get => selectedBoard;
            set {
                selectedBoard = value;
                OnPropertyChanged(nameof(SelectedTable));
                // This replaces any name typed earlier. The value must be non-null, since its Name
                // is read.
                LocalTableName = value.Name;
            }
        }

        public ICommand OkCommand => okCommand ?? (okCommand = new RelayCommand(a => {
                                                                            T query = Query;
                                                                            // The query's SourceTableId is set even when the
                                                                            // name check below rejects the name. A null
                                                                            // SelectedTable throws here.
                                                                            query.SourceTableId = SelectedTable.Id;
                                                                            // Contains uses default string equality, so the
                                                                            // match is case-sensitive.
                                                                            if (takenTableNames.Contains(LocalTableName)) {
                                                                                dialogService.ShowError(
                                                                                    "A table with that name already exists in the current workbook!",
                                                                                    "Table name already taken", null);
                                                                                // The dialog stays open so the user can pick another
                                                                                // name.
                                                                                return;
                                                                            }
                                                                            closeAction(true);
                                                                        }));

        public IEnumerable<ITabular> AvailableTables { get; private set; }
        public T Query { get; }
        public string RemoteTableKindName { get; }
    }
}
