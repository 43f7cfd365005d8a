/*
 * Models a three-way merge of tabular data from base, remote and local versions, for display in a
 * grid. MergeCell holds one column's value: its overlay methods are called in the order base,
 * remote, local, and each one adds an option and may change the default selection. A null
 * selection marks a conflict that is not yet resolved. MergeRow groups the cells, and Initialize
 * works out the row-level keep or delete choices from which versions of the row exist.
 * GetRowValues then reads each cell's chosen value. Both selection setters raise change
 * notifications so that bound views update.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using RalneRa.Data;
using RalneRa.Tools;
using Thingie.WPF;
using Syncfusion.Licensing;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Helpers;
using Syncfusion.UI.Xaml.ScrollAxis;
using RowColumnIndex = Syncfusion.UI.Xaml.Grid.RowColumnIndex;


namespace RalneRa.Connectors.UI.Diff
{
    /// <summary>
    /// One selectable cell value, tagged with the side of the merge it came from. Value is fixed
    /// when the option is built, but Origin can be reassigned.
    /// </summary>
    public class MergeOption
    {
        public MergeOption(ChangeOrigin action, object value)
        {
            this.Origin = action;
            this.Value = value;
        }

        public ChangeOrigin Origin { get; set; }

        public object Value { get; }
    }

    /// <summary>
    /// Holds one column's value within a MergeRow. Each overlay step can replace the selection made
    /// by the one before it.
    /// </summary>
    public class MergeCell : ChangeNotifierBase
    {
        public MergeOption NoChangeOption { get; private set; }
        public MergeOption BaseOption { get; private set; }
        public MergeOption RemoteOption { get; private set; }
        public MergeOption LocalOption { get; private set; }

        /// <summary>
        /// A null selection is the conflict marker. Only OverlayLocalValue sets it to null, when
        /// the remote and local values differ, and it stays null until something assigns
        /// SelectedMergeOption.
        /// </summary>
        public bool HasMergeConflict => SelectedMergeOption == null;

        /// <summary>
        /// Options offered to the user, in overlay order. NoChangeOption is never added here, so
        /// the default selection set by OverlayBaseValue is not one of the listed entries.
        /// </summary>
        private List<MergeOption> actionsList = new List<MergeOption>();
        private MergeOption selectedMergeOption;
        public MergeCell(MergeRow row)
        {
            Row = row;
        }

        public void OverlayBaseValue(object baseValue)
        {
            if (LocalOption != null || RemoteOption != null)
            {
                throw new InvalidOperationException(
                    "It is an error to set base value after local/remote value has been set. The ordering is: base->remote->local");
            }

            // NoChange and Base carry the same value but different origins, so the default
            // selection is a separate object from the listed Base option.
            NoChangeOption = new MergeOption(ChangeOrigin.None, baseValue);
            BaseOption = new MergeOption(ChangeOrigin.Base, baseValue);
            SelectedMergeOption = NoChangeOption;
            actionsList.Add(BaseOption);
        }

        public void OverlayRemoteValue(object remoteValue)
        {
            if (LocalOption != null)
            {
                throw new InvalidOperationException();
            }

            RemoteOption = new MergeOption(ChangeOrigin.Remote, remoteValue);
            actionsList.Add(RemoteOption);
            // A remote value replaces the default selection. If no local value follows, the remote
            // value is what GetRowValues returns for this cell.
            SelectedMergeOption = RemoteOption;
        }

        public void OverlayLocalValue(object localValue)
        {
            LocalOption = new MergeOption(
                ChangeOrigin.Local,
                localValue);
            actionsList.Add(LocalOption);
            // Example: base 1, remote 2 and local 3 leave the selection null, which is a conflict.
            // Local 2 keeps Remote selected because both sides agree. With no remote value, Local
            // is selected. The static object.Equals also compares null values on either side.
            if (RemoteOption != null)
            {
                if (!object.Equals(RemoteOption.Value, localValue))
                {
                    SelectedMergeOption = null;
                }
            }
            else
            {
                SelectedMergeOption = LocalOption;
            }
        }

        public IEnumerable<MergeOption> AvailableMergeOptions => actionsList.AsEnumerable();

        public MergeStatus DetectedMergeStatus
        {
            get
            {
                // Decided by which overlays happened, not by their values. Remote 2 with local 2
                // still reports Conflict, even though HasMergeConflict is false.
                if (LocalOption != null && RemoteOption != null)
                {
                    return MergeStatus.Conflict;
                }
                else if (LocalOption != null)
                {
                    return MergeStatus.LocalChange;
                }
                else if (RemoteOption != null)
                {
                    return MergeStatus.RemoteChange;
                }
                else
                {
                    return MergeStatus.NoChange;
                }
            }
        }

        public string ToolTip
        {
            get
            {
                // Checked first, so an unresolved conflict always gets the instruction text.
                if (this.SelectedMergeOption == null)
                {
                    return
                        "Merge conflict: choose the appropriate option from the dropdown to resolve the conflict.";
                }

                if (LocalOption == null && RemoteOption == null)
                {
                    return null;
                }
                else if (RemoteOption != null)
                {
                    return "This cell was updated on the server (some time between the last refresh and now)";
                }
                else if (LocalOption != null)
                {
                    return "This cell was updated locally";
                }
                else
                {
                    throw new Exception(
                        "Invalid combination, should not happen (indicates a bug in the merge viewer)");
                }
            }
        }

        /// <summary>
        /// Assigning null puts the cell back into conflict, and the change notification lets bound
        /// views pick that up.
        /// </summary>
        public MergeOption SelectedMergeOption
        {
            get => selectedMergeOption;
            set
            {
                selectedMergeOption = value;
                OnPropertyChanged();
            }
        }

        public MergeRow Row { get; }
    }

    public class RowMergeOption
    {
        public RowMergeOption(ChangeOrigin action, bool keep)
        {
            this.Origin = action;
            this.Keep = keep;
        }

        public ChangeOrigin Origin { get; }
        public bool Keep { get; }
    }

    /// <summary>
    /// Decides whether the row as a whole is kept or deleted, based on which of the base, local and
    /// remote versions of the row exist.
    /// </summary>
    public class MergeRow : ChangeNotifierBase
    {
        /// <summary>
        /// Stored as given and enumerated again by each query, so HasMergeConflict and GetRowValues
        /// see the cells' current selections.
        /// </summary>
        private readonly IEnumerable<MergeCell> cells;
        private readonly bool baseExists;
        private readonly bool localExists;
        private readonly bool remoteExists;

        private RowMergeOption selectedMergeOption;

        public MergeRow(IEnumerable<MergeCell> cells, bool baseExists, bool localExists, bool remoteExists)
        {
            this.cells = cells;
            this.baseExists = baseExists;
            this.localExists = localExists;
            this.remoteExists = remoteExists;
        }

        /// <summary>
        /// Call this after the cells have been overlaid, because it reads their options. It must
        /// also run before DetectedMergeStatus is read, since it is what assigns
        /// AvailableMergeOptions.
        /// </summary>
        public void Initialize()
        {
            List<RowMergeOption> actionsList = new List<RowMergeOption>();
            this.AvailableMergeOptions = actionsList;

            // These flags look at cell-level overlays. The *Exists fields instead say whether a
            // whole version of the row is present.
            var remoteSomeExists = this.cells.Any(c => c.RemoteOption != null);
            var locallySomeExists = this.cells.Any(c => c.LocalOption != null);

            if (baseExists)
            {
                // The row was edited on one side but is gone on the other. Both choices are
                // offered and none is selected, so HasMergeConflict stays true until one is
                // assigned.
                if (locallySomeExists && !remoteExists)
                {
                    actionsList.Add(new RowMergeOption(ChangeOrigin.Local, true));
                    actionsList.Add(new RowMergeOption(ChangeOrigin.Remote, false));
                    this.ToolTip =
                        "Row was deleted on the remote but has local changes. Do you want to keep this row (Local) or delete it (Remote)?";
                }
                else if (remoteSomeExists && !localExists)
                {
                    actionsList.Add(new RowMergeOption(ChangeOrigin.Local, false));
                    actionsList.Add(new RowMergeOption(ChangeOrigin.Remote, true));
                    this.ToolTip =
                        "Row was deleted locally, but remote changes have been made in the meantime. Do you want to keep this row (Remote) or delete it (Local)?";
                }
                else if (!remoteExists)
                {
                    // A deletion with no competing edits on the other side: the deletion is
                    // preselected, and Base is offered as an undo.
                    actionsList.Add(new RowMergeOption(ChangeOrigin.Base, true));
                    actionsList.Add(this.SelectedMergeOption = new RowMergeOption(
                        ChangeOrigin.Remote,
                        false));
                    this.ToolTip =
                        "Row was deleted on the remote since last sync. In case you'd like to undo this deletion, choose option 'Base'.";
                }
                else if (!localExists)
                {
                    actionsList.Add(new RowMergeOption(ChangeOrigin.Base, true));
                    actionsList.Add(this.SelectedMergeOption = new RowMergeOption(
                        ChangeOrigin.Local,
                        false));
                    this.ToolTip =
                        "Row was deleted locally. In case you'd like to undo this deletion, choose option 'Base'.";
                }
                else
                {
                    // All three versions exist, so the only choice is to keep the row, with origin
                    // None. Cell-level conflicts still count through HasMergeConflict.
                    actionsList.Add(this.SelectedMergeOption = new RowMergeOption(ChangeOrigin.None, true));
                }

                return;
            }

            // With no base version the row is new, and a row that is new on both sides is
            // rejected.
            if (remoteExists && localExists)
            {
                throw new NotImplementedException(
                    "Scnearios where a row with the same ID was created both on the server and locally is (currently) not supported.");
            }

            if (remoteExists)
            {
                // Each line assigns SelectedMergeOption, so the second assignment wins. The Remote
                // keep option ends up selected, and Base is offered as the way to discard the row.
                actionsList.Add(this.SelectedMergeOption = new RowMergeOption(ChangeOrigin.Base, false));
                actionsList.Add(this.SelectedMergeOption = new RowMergeOption(ChangeOrigin.Remote, true));
                this.ToolTip =
                    "Row was added on the remote since last sync. In case you'd like to discard the new row, choose option 'Base'.";
            }
            else if (localExists)
            {
                // Same pattern as the remote branch: the Local keep option ends up selected.
                actionsList.Add(this.SelectedMergeOption = new RowMergeOption(ChangeOrigin.Base, false));
                actionsList.Add(this.SelectedMergeOption = new RowMergeOption(ChangeOrigin.Local, true));
                this.ToolTip =
                    "Row was added on the locally. In case you'd like to discard the new row, choose option 'Base'.";
            }
            else
            {
                // should not happen, but just in case
                throw new ArgumentException(
                    "If neither base nor remote nor local versions of the row exist, a merge row cannot exist (this indicates a bug in the code that created this MergeRow).");
            }
        }

        public string ToolTip { get; private set; }

        /// <summary>
        /// True while any cell is unresolved or the row's keep or delete choice is still missing.
        /// </summary>
        public bool HasMergeConflict => this.cells.Any(c => c.HasMergeConflict)
                                        || this.SelectedMergeOption == null;

        public MergeStatus DetectedMergeStatus
        {
            get
            {
                // Derived from the options Initialize offered. Base present, a local edit and the
                // remote row deleted offers Local and Remote, so this reports Conflict. An
                // unchanged row offers only None and reports NoChange.
                var localChanged = this.AvailableMergeOptions.Any(o => o.Origin == ChangeOrigin.Local);
                var remoteChanged = this.AvailableMergeOptions.Any(o => o.Origin == ChangeOrigin.Remote);

                if (localChanged && remoteChanged)
                {
                    return MergeStatus.Conflict;
                }
                else if (localChanged)
                {
                    return MergeStatus.LocalChange;
                }
                else if (remoteChanged)
                {
                    return MergeStatus.RemoteChange;
                }
                else
                {
                    return MergeStatus.NoChange;
                }
            }
        }

        public IEnumerable<RowMergeOption> AvailableMergeOptions { get; private set; }

        public RowMergeOption SelectedMergeOption
        {
            get => selectedMergeOption;
            set
            {
                selectedMergeOption = value;
                OnPropertyChanged();
            }
        }

        public IEnumerable<MergeCell> Cells => this.cells;

        /// <summary>
        /// Reads each cell's selected value in cell order. Every cell must have a selection first,
        /// because a conflicted cell's null option is dereferenced here.
        /// </summary>
        public IReadOnlyCollection<object> GetRowValues()
        {
            return
                this.Cells.Select(c => c.SelectedMergeOption.Value).AsReadonly();
        }
    }
}
