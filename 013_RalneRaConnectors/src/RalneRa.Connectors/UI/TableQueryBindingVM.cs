/*
 * Binds a named local table to a query against one of several remote tables, rebuilding the query
 * and its edit control whenever the remote table changes. The constructor picks the remote table
 * that matches the given query's SourceTableId. Setting SelectedRemoteTable swaps in a fresh query
 * from the factory, or clears it when null. EditControl is built lazily by the supplied creator
 * from the query, the local table and the chosen remote table. Unbinding clears the selection,
 * which leaves EditControl null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using RalneRa.Data;
using Thingie.WPF;

namespace RalneRa.Connectors.UI {

    public interface ITableQueryBindingVM {
        Control EditControl { get; }
        string LocalTableName { get; }
        IEnumerable<ITabular> RemoteTables { get; }
        ICommand UnbindCommand { get; }
        ITabular SelectedRemoteTable { get; set; }
    }

    /// <summary>
    /// A VM that represents bound of a local table to a query against a remote table
    /// </summary>
    public class TableQueryBindingVM<T> : ChangeNotifierBase, ITableQueryBindingVM
        where T : IQueryDefinition {
        private readonly LocalDataService localDataService;
        private readonly Func<T> createNewQueryFunc;
        private readonly Func<T, ITabular, ITabular, Control> controlCreatorFunc;
        private Lazy<Control> editControlLazy;
        private ICommand unbindCommand;
        private ITabular selectedRemoteTable;

        public TableQueryBindingVM(string localTableName, LocalDataService localDataService, T query,
            Func<T> createNewQueryFunc,
            IEnumerable<ITabular> remoteTables, Func<T, ITabular, ITabular, Control> controlCreatorFunc) {
            LocalTableName = localTableName;
            this.localDataService = localDataService;
            Query = query;
            this.createNewQueryFunc = createNewQueryFunc;
            this.controlCreatorFunc = controlCreatorFunc;
            // Copied to a list so the lookup below and any later enumeration by the view see the
            // same tables.
            RemoteTables = remoteTables.ToList();
            // Sets the field, not the property, so the query passed in is kept rather than
            // replaced. SingleOrDefault gives null when no table matches and throws if several
            // share the Id.
            selectedRemoteTable = RemoteTables.SingleOrDefault(t => t.Id == query?.SourceTableId);
            ResetControl();
        }

        public T Query { get; private set; }
        public string LocalTableName { get; }
        public ITabular SelectedRemoteTable {
            get => selectedRemoteTable;
            set {
                selectedRemoteTable = value;
                if (value != null) {
                    // Any settings of the previous query are dropped; the new one only gets its
                    // SourceTableId set.
                    Query = createNewQueryFunc.Invoke();
                    T newQuery = Query;
                    newQuery.SourceTableId = value.Id;
                }
                else {
                    Query = default(T);
                }
                OnPropertyChanged(nameof(SelectedRemoteTable));
                // The control is reset before EditControl is announced, so a bound view reading it
                // gets one built for the new query.
                ResetControl();
                OnPropertyChanged(nameof(EditControl));
            }
        }
        public IEnumerable<ITabular> RemoteTables { get; }

        public Control EditControl => editControlLazy.Value;

        /// <summary>
        /// Lazy defers building the control until EditControl is first read, and one is built for
        /// each reset at most. With no query, EditControl yields null.
        /// </summary>
        private void ResetControl() {
            if (Query == null) {
                editControlLazy = new Lazy<Control>(() => null);
            }
            else {
                editControlLazy = new Lazy<Control>(CreateControl);
            }
        }

        private Control CreateControl() {
            // The local table is looked up when the control is built, not when the view model is
            // constructed.
            return controlCreatorFunc.Invoke(Query, localDataService.GetLocalTable(LocalTableName), SelectedRemoteTable);
        }

        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        public ICommand UnbindCommand => unbindCommand ?? (unbindCommand = new RelayCommand(_ => Unbind()));

        private void Unbind() {
            SelectedRemoteTable = null;
        }
    }
}
