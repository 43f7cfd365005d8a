/*
 * View model that binds one local table to one of a set of available queries and reports the
 * result to WPF through change notifications. Setting or clearing SelectedQueryVM recomputes
 * Status as Bound or NotBound and clears ErrorMessage. The unbind command works by clearing that
 * selection.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Thingie.WPF;
using RalneRa.Tools;

namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// Within this class RemoteNotFound can only come from the constructor or from outside through
    /// the public Status setter.
    /// </summary>
    public enum BindingStatus { Bound, NotBound, RemoteNotFound }

    class BindingVM : ChangeNotifierBase
    {
        private ICommand unbindCommand;
        private QueryVM selectedQuery;
        private string errorMessage;
        private BindingStatus status;

        public QueryVM SelectedQueryVM
        {
            get => selectedQuery;
            set
            {
                selectedQuery = value;
                OnPropertyChanged(nameof(SelectedQueryVM));
                // Status follows the selection, so a RemoteNotFound state is replaced as soon as a
                // query is picked or cleared.
                Status = value == null ? BindingStatus.NotBound : BindingStatus.Bound;
                ErrorMessage = null;
            }
        }

        public string LocalTableName { get; }
        public IEnumerable<QueryVM> AvailableQueries { get; }

        public BindingStatus Status
        {
            get => status;
            set
            {
                status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        public BindingVM(string localTableName, IReadOnlyCollection<QueryVM> availableQueries, QueryVM selectedQuery, BindingStatus status, string missingTableName = null)
        {
            LocalTableName = localTableName;
            AvailableQueries = availableQueries;
            // Writes the field directly, because the property setter would overwrite the passed-in
            // status and clear the error message.
            this.selectedQuery = selectedQuery;
            Status = status;

            // A non-empty name gives a message such as "Couldn't find remote table 'Sales'. Has it
            // been deleted?"; null or empty leaves no message.
            ErrorMessage = string.IsNullOrEmpty(missingTableName) == false ? $"Couldn't find remote table '{missingTableName}'. Has it been deleted?" : null;
        }

        /// <summary>
        /// Created on first access and cached afterwards.
        /// </summary>
        public ICommand UnbindCommand => unbindCommand ?? (unbindCommand = new RelayCommand(_ => Unbind()));

        private void Unbind()
        {
            SelectedQueryVM = null;
        }
    }
}
