/*
 * Exposes a workbook's tables and single-cell named ranges as tables and variables of a dynamic
 * data context. Creation of tables, variables, transactions and notifiers, and all writes, run
 * through the sync runner. Schema edits reported by a WorkbookDataEventsDetector are queued on the
 * workbook accessor, where deleted tables and variables are removed and the schema change
 * submitted. WriteAsync picks its target in order: an existing table, then a named range, then a
 * new table at the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop.Forms;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using Name = Microsoft.Office.Interop.Excel.Name;

namespace RalneRa.Data
{
    public partial class WorkbookDataContext : DynamicDataContext
    {
        static NLog.ILogger logger = NLog.LogManager.GetLogger("WorkbookDataContext");

        private IWorkbookAccessor workbookAccessor;
        private readonly ISyncRunner syncRunner;
        private readonly WorkbookDataEventsDetector workbookDataEvents;
        private string name;
        public WorkbookDataContext(IWorkbookAccessor workbookAccessor, ISyncRunner syncRunner, IWorkbookDataEventsSource eventsSource)
        {
            // The detector's Changed event drives WorkbookEdited; Dispose unsubscribes and
            // disposes it on the accessor queue.
            this.workbookDataEvents = new WorkbookDataEventsDetector(workbookAccessor, eventsSource, false);
            this.workbookDataEvents.Changed += WorkbookEdited;
            this.workbookAccessor = workbookAccessor;
            this.syncRunner = syncRunner;
        }

        protected override Task InitializeAsync(CancellationToken cancellationToken)
        {
            // Base initialization runs inside the sync runner, so the table and variable creation
            // it triggers happens there as well.
            return syncRunner.EvalAsync(async () =>
            {
                await base.InitializeAsync(cancellationToken);
            },true);
        }

        private void WorkbookEdited(object sender, SchemaChangedEventArgs args)
        {
            // Queued on the accessor and run immediately when possible; the removals and the
            // schema submit happen together in one queued action.
            workbookAccessor.Enqueue(wb =>
            {
                // Only TabularListObject tables are removed; ToArray snapshots the matches so
                // RemoveTable does not change the collection being enumerated.
                foreach (var deletedTable in Tables.Where(tn => args.DeletedTables.Contains(tn.Name)).OfType<TabularListObject>().ToArray())
                {
                    RemoveTable(deletedTable);
                }

                foreach (var v in Variables.Where(vn => args.DeletedVariables.Contains(vn.Name)).ToArray())
                {
                    RemoveVariable(v);
                }
                SubmitSchemaChanges();
            }, true);
        }
        /// <summary>
        /// Keeps names scoped to this very workbook (parent compared by FullName) that are valid
        /// local names and refer to a single cell.
        /// </summary>
        internal static IReadOnlyCollection<Name> GetWorkbookNamedVariables(Workbook workbook)
        {
            return workbook.Names
                .OfType<Name>()
                .Where((n) =>
                {
                    return n.Parent is Workbook parentWorkbook && parentWorkbook.FullName == workbook.FullName;
                })
                .Where(n => n.IsValidLocalName())
                .Where(n => n.IsSingleCellReference())
                .ToList();
        }

        public override string Name => name;

        private IEnumerable<ListObject> GetListObjectsToExpose(Workbook w)
        {
            return w.GetTables()
                .Where(FilterListObjects);
        }

        /// <summary>
        /// Extension point for subclasses; the default exposes every table of the workbook.
        /// </summary>
        protected virtual bool FilterListObjects(ListObject ListObject)
        {
            return true;
        }

        protected sealed override async Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken)
        {
            // Each exposed ListObject is wrapped in a new TabularListObject, so table names come
            // from the ListObject names.
            return await this.syncRunner.EvalAsync(() => GetListObjectsToExpose(workbookAccessor.Workbook)
                .Select(lo => new TabularListObject(lo)).ToList(),isTaskInProgress: true);
        }

        protected sealed override async Task<IReadOnlyCollection<IVariable>> CreateVariablesAsync(
            CancellationToken cancellationToken)
        {
            // Unlike GetWorkbookNamedVariables, this accepts any name whose parent is a Workbook,
            // without comparing FullName.
            return await this.syncRunner.EvalAsync(()=>workbookAccessor.Workbook.Names
                .OfType<Name>()
                .Where( n => n.Parent is Workbook)
                .Where(n => n.IsValidLocalName())
                .Where(n => n.IsSingleCellReference())
                .Select(n => new WorkbookVariable(n))
                .ToList(),isTaskInProgress: true);
        }

        
        private void RemoveTable(TabularListObject t)
        {
            // Unsaved edits are only logged; the table is removed regardless.
            if (t.Diff.HasChanges())
            {
                logger.Warn($"Removing table {t.Name}, which has unsaved changes.");
            }
            base.RemoveTable(t);
        }

        protected override void Dispose(bool isDisposing)
        {
            try
            {
                // Unsubscribe and detector disposal are queued on the accessor, while base
                // disposal runs at once on the calling thread.
                workbookAccessor.Enqueue(wb =>
                {
                    workbookDataEvents.Changed -= WorkbookEdited;
                    workbookDataEvents.Dispose();
                });
                base.Dispose(isDisposing);
            }
            catch
            {
                // ignore
            }
        }

        public override async Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
        {
            return await this.syncRunner.EvalAsync(()=>new ExcelTransaction(workbookAccessor),isTaskInProgress: true);
        }

        public override async Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken)
        {
            return await this.syncRunner.EvalAsync(() =>
            {
                IEventNotifier2 notifier = null;
                // A command button named eventName takes precedence over a table or variable with
                // the same name.
                CommandButton button = GetButton(workbookAccessor.Workbook, eventName);

                if (button != null)
                {
                    notifier = new ComButtonNotifier(button);
                }
                else if (Tables.Select(t => t.Name).Union(Variables.Select(v => v.Name)).Contains(eventName))
                {
                    notifier = new RangeChangedNotifier(eventName, this);
                }
                return notifier;
            },isTaskInProgress: true);
        }

        public override Task RefreshAsync(CancellationToken cancellationToken)
        {
            return base.RefreshAsync(cancellationToken);
        }

        

        public override async Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken)
        {
            await syncRunner.RunAsync(() =>
            {
                // An existing table is either replaced with data mapped to outputName or, without
                // overwrite, updated in place.
                var table = workbookAccessor.Workbook.GetTable(outputName);
                if (table != null)
                {
                    if (overwrite)
                    {
                        table.Overwrite(data.Map(outputName));
                    }
                    else
                    {
                        // if layout allows, update the table in place
                        table.UpdateData(data);
                    }
                }
                else
                {
                    try
                    {
                        // respect named ranges
                        workbookAccessor.Workbook.Names.Item(outputName).RefersToRange.WriteData(
                            data.Columns.ToArray(),
                            data,
                            false,
                            true);
                    }
                    catch
                    {
                        // write the data as a table at selection
                        var selection = workbookAccessor.Workbook.Application.Selection as Range;
                        if (selection == null)
                        {
                            throw new ArgumentException(
                                $"Unable to find a table or range with the name {outputName} and cannot create a new table because the current selection is not a range.");
                        }

                        // The selection must lie outside every existing table, so a new table
                        // never overlaps one.
                        if (selection.ListObject != null)
                        {
                            throw new InvalidOperationException($"Cannot create table '{outputName}' here because it would overwrite existing table '{selection.ListObject.Name}'");
                        }

                        selection.WriteTable(data, outputName);
                    }
                }
            },isTaskInProgress: true);
        }
    }
}
