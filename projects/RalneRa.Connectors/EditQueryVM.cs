using System.Collections.Generic;
using System.Linq;
using RalneRa.Apps.Contract;

namespace RalneRa.Connectors.UI.VM
{
    /// <summary>
    /// The query dialog's view model: chooses a remote table (a query of the remote's catalog) and the Excel table's name,
    /// for a new table, a new link or an edited link.
    /// </summary>
    class EditQueryVM : PullTableVM
    {
        public EditQueryVM(INamedQueriesStore queriesStore, List<QueryVM> queries, IQuery q, IEnumerable<string> tableNamesToExclude,
            IDialogServiceExt dialogService, string tableConceptName, string title, string localTableName, bool useLinkNaming)
            : base(queries, tableNamesToExclude, dialogService, _ => { }, tableConceptName)
        {
            Title = title;
            UseLinkNaming = useLinkNaming;
            if (q != null)
                SelectedQuery = queries.FirstOrDefault(query => query.TryLoadMatch(q)) ?? SelectedQuery;
            if (localTableName != null)
                LocalTableName = localTableName;
        }

        public string Title { get; }

        /// <summary>
        /// The dialog links an existing table: it asks for no new table name.
        /// </summary>
        public bool UseLinkNaming { get; }
    }
}
