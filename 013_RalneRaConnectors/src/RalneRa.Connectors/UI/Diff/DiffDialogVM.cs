/*
 * View model for a three-way merge dialog that wraps a MergeData and lets the user pick base,
 * remote or local values for selected cells, filter the row list and step through matching cells.
 * The constructor subscribes to every row and cell so the conflict counts are re-announced
 * whenever a selection changes. Each find command builds a fresh Array2DNavigator from the stored
 * cursor; its callback runs FilterCell on a candidate and, on a match, selects it in the view and
 * moves the cursor there. Ok stays disabled until MergeData reports no conflict, then hands the
 * merged tabular to the close callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RalneRa.Data;
using Thingie.WPF;
using Jot;
using Jot.Configuration;
using Jot.Configuration.Attributes;

namespace RalneRa.Connectors.UI.Diff
{
    internal class DiffDialogVM : ChangeNotifierBase
    {
        /// <summary>
        /// These flags drive FilterCell only when SearchText is empty; [Trackable] marks them for
        /// Jot to persist, and all default to true except SearchInUnchangedCells.
        /// </summary>
        [Trackable]
        public bool SearchInResolvedMergeConfictCells { get; set; } = true;

        [Trackable]
        public bool SearchInUnresolvedMergeConfictCells { get; set; } = true;

        [Trackable]
        public bool SearchInRemotelyChangedCells { get; set; } = true;

        [Trackable]
        public bool SearchInLocallyChangedCells { get; set; } = true;

        [Trackable]
        public bool SearchInDeletedRows { get; set; } = true;


        public DiffDialogVM(MergeData mergeData, Action<ITabular> closeAction, Action<int, int> selectCell, Func<int, MergeRow> getRowByViewIndex)
        {
            this.closeAction = closeAction;
            this.selectCell = selectCell;
            this.getRowByViewIndex = getRowByViewIndex;
            this.MergeData = mergeData;

            // Both rows and cells share one handler, because a change at either level can alter
            // the counts below.
            foreach (var row in MergeData.Rows)
            {
                row.PropertyChanged += R_PropertyChanged;
                foreach (var cell in row.Cells)
                {
                    cell.PropertyChanged += R_PropertyChanged;
                }
            }

            // Computed once: at construction onlyChangedRows is false, so Rows yields every row,
            // and row-level options are shown only when at least one row offers an option with
            // Keep false.
            ShowRowMergeOptions = Rows.Any(r => r.AvailableMergeOptions.Any(o => o.Keep == false));
        }

        /// <summary>
        /// Sender and property name are ignored; any change re-raises both counts.
        /// </summary>
        private void R_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(MergeConflictsCellsCount));
            OnPropertyChanged(nameof(MergeConflictsRowsCount));
        }

        private readonly Action<ITabular> closeAction;
        private readonly Action<int, int> selectCell;
        private readonly Func<int, MergeRow> getRowByViewIndex;



        public MergeData MergeData { get; }

        private ICommand okCommand;
        public ICommand OkCommand
        {
            get
            {
                // The command is created lazily and cached; its can-execute reads
                // MergeData.HasMergeConflict on each query.
                return okCommand ?? (okCommand = new RelayCommand(_ => closeAction(MergeData.GetTabular()), _ => MergeData.HasMergeConflict == false));
            }
        }

        /// <summary>
        /// View indices of the last match; the navigator starts each search from here.
        /// </summary>
        public int CurrentCellRow { get; set; }
        public int CurrentCellCol { get; set; }

        public IEnumerable<MergeCell> SelectedCells { get; set; }

        
        private ICommand setSelectionToBaseCommand;
        public ICommand SetSelectionToBaseCommand {
            get
            {
                // Enabled only for a non-null, non-empty selection; SelectedCells is assigned from
                // outside this class.
                return setSelectionToBaseCommand ?? (setSelectionToBaseCommand = new RelayCommand(_ => SetSelectionTo(c => c.BaseOption), _ => SelectedCells?.Any() == true));
            }
        }
        
        private ICommand setSelectionToRemoteCommand;
        public ICommand SetSelectionToRemoteCommand {
            get
            {
                return setSelectionToRemoteCommand ?? (setSelectionToRemoteCommand = new RelayCommand(_ => SetSelectionTo(c => c.RemoteOption), _ => SelectedCells?.Any() == true));
            }
        }
        
        private ICommand setSelectionToLocalCommand;
        public ICommand SetSelectionToLocalCommand {
            get
            {
                return setSelectionToLocalCommand ?? (setSelectionToLocalCommand = new RelayCommand(_ => SetSelectionTo(c => c.LocalOption), _ => SelectedCells?.Any() == true));
            }
        }


        /// <summary>
        /// Cells with a single available option are skipped, and a null option from funcToUse
        /// leaves the current selection unchanged.
        /// </summary>
        private void SetSelectionTo(Func<MergeCell, MergeOption> funcToUse)
        {
            foreach (var cell in SelectedCells)
            {
                if (cell.AvailableMergeOptions.Count() > 1)
                {
                    var mergeOption = funcToUse(cell);
                    if (mergeOption != null)
                    {
                        cell.SelectedMergeOption = mergeOption;
                    }
                }
            }
        }


        [Trackable]
        public bool SearchInUnchangedCells { get; set; } = false;

        /// <summary>
        /// The setter raises Rows as well, so bound views re-run the filter below.
        /// </summary>
        private bool onlyChangedRows = false;
        [Trackable]
        public bool ShowOnlyChangedRows
        {
            get => onlyChangedRows;
            set
            {
                onlyChangedRows = value;
                OnPropertyChanged(nameof(Rows));
                OnPropertyChanged(nameof(ShowOnlyChangedRows));
            }
        }

        public string SearchText { get; set; }

        /// <summary>
        /// Lazy query: each enumeration re-evaluates the filter. A row is hidden only when every
        /// cell has a selected option of origin None and the row's own selected option also has
        /// origin None; a cell with no selection gives null != None, which keeps the row visible.
        /// </summary>
        public IEnumerable<MergeRow> Rows
        {
            get
            {
                return MergeData.Rows.Where(r =>
                {
                    if (ShowOnlyChangedRows)
                    {
                        if (r.Cells.Any(c => c.SelectedMergeOption?.Origin != ChangeOrigin.None) == false
                            && r.SelectedMergeOption?.Origin == ChangeOrigin.None)
                        {
                            return false;
                        }
                    }
                    return true;
                });
            }
        }

        private ICommand findNextResetCommand;
        public ICommand FindNextResetCommand
        {
            get => findNextResetCommand ?? (findNextResetCommand = new RelayCommand(_ =>
            {
                // Column -1 puts the cursor one step before the first cell of row 0, so the search
                // restarts from the top.
                CurrentCellCol = -1;
                CurrentCellRow = 0;

                CreateNavigator().Next();
            }, p => true));
        }

        private ICommand findNextCommand;
        public ICommand FindNextCommand
        {
            get => findNextCommand ?? (findNextCommand = new RelayCommand(_ =>
            {
                CreateNavigator().Next();
            }, p => true));
        }

        private ICommand findPrevCommand;
        public ICommand FindPrevCommand
        {
            get => findPrevCommand ?? (findPrevCommand = new RelayCommand(_ =>
            {
                CreateNavigator().Previous();
            }, p => true));
        }

        /// <summary>
        /// The grid size is the filtered row count by the base column count, so getRowByViewIndex
        /// must map into that same filtered view, and each row needs at least that many cells for
        /// ElementAt to succeed.
        /// </summary>
        private Array2DNavigator CreateNavigator()
        {
            return new Array2DNavigator(
                Rows.Count(),
                MergeData.BaseTabular.Columns.Count,
                this.CurrentCellRow,
                this.CurrentCellCol,
                (i, j) =>
                {
                    MergeCell c = getRowByViewIndex(i).Cells.ElementAt(j);

                    if (FilterCell(c))
                    {
                        // Selection and the cursor update happen only on a match; returning true
                        // tells the navigator to stop there.
                        selectCell(i, j);
                        CurrentCellRow = i;
                        CurrentCellCol = j;

                        return true;
                    }

                    return false;
                });
        }


        /// <summary>
        /// Checks run in a fixed order and the first match wins: text, the all-unchecked fallback,
        /// row origin, rows with several options, deleted rows, cell origin, then cell conflict
        /// status.
        /// </summary>
        private bool FilterCell(MergeCell c)
        {
            // With text set, the flags are ignored and the match is a case-insensitive substring
            // test on the selected value; for example "ab" matches "xABy" at index 1. A missing
            // option or a null value yields null, and null >= 0 is false, so such cells never
            // match.
            if (string.IsNullOrEmpty(SearchText) == false)
            {
                // text was specified, it has precedence over other options
                if (c.SelectedMergeOption?.Value?.ToString()?.IndexOf(SearchText, 0, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }

                return false;
            }

            if (SearchInResolvedMergeConfictCells == false && SearchInUnresolvedMergeConfictCells == false
                && SearchInRemotelyChangedCells == false && SearchInLocallyChangedCells == false
                && SearchInUnchangedCells == false)
            {
                // no search option checked, consider it a bug in our UI and search anything
                return true;
            }


            // Origin None falls to default and defers to the later checks; a null row option
            // counts as unresolved.
            switch (c.Row.SelectedMergeOption?.Origin)
            {
                case ChangeOrigin.Local:
                    if (SearchInLocallyChangedCells)
                    {
                        return true;
                    }
                    break;
                case ChangeOrigin.Remote:
                    if (SearchInRemotelyChangedCells)
                    {
                        return true;
                    }
                    break;
                case null:
                    // no option has been selected for the row yet
                    if (SearchInUnresolvedMergeConfictCells)
                    {
                        return true;
                    }
                    break;
                default:
                    break;
            }

            // More than one row option means the row had a real choice to make.
            if (c.Row.AvailableMergeOptions.Count() > 1 && SearchInResolvedMergeConfictCells)
            {
                // a resolution done by user has been done (i.e. it was not forced on us)
                return true;
            }
            
            // the row is deleted, but there's a merge conflict and user resolved it, this is where the user excludes the row from those he wants to see
            if (c.Row.SelectedMergeOption?.Keep == false && SearchInDeletedRows)
            {
                return true;
            }

            // cell was changed in some way
            switch (c.SelectedMergeOption?.Origin)
            {
                // A cell with no selected option matches no case and reaches the conflict checks
                // below.
                case ChangeOrigin.None:
                    if (SearchInUnchangedCells)
                    {
                        return true;
                    }

                    break;
                case ChangeOrigin.Local:
                    if (SearchInLocallyChangedCells)
                    {
                        return true;
                    }

                    break;
                case ChangeOrigin.Remote:
                    if (SearchInRemotelyChangedCells)
                    {
                        return true;
                    }

                    break;
            }

            // cell has only one selected value (ergo a conflict may have happened)
            if (c.DetectedMergeStatus == MergeStatus.Conflict && c.SelectedMergeOption != null && SearchInResolvedMergeConfictCells)
            {
                // a resolution done by user has been done (i.e. it was not forced on us)
                return true;
            }

            // unresolved merge conflict
            if (c.DetectedMergeStatus == MergeStatus.Conflict && c.SelectedMergeOption == null && SearchInUnresolvedMergeConfictCells)
            {
                return true;
            }
            
            // Nothing checked applies to this cell, so the navigator moves on.
            return false;
        }

        /// <summary>
        /// Rows hidden by ShowOnlyChangedRows always have every option selected, so they add zero
        /// to both counts and the totals match those over all rows.
        /// </summary>
        public int MergeConflictsCellsCount => Rows.Sum(r => r.Cells.Count(c => c.SelectedMergeOption == null));
        public int MergeConflictsRowsCount => Rows.Count(r => r.SelectedMergeOption == null);
        /// <summary>
        /// Fixed at construction; no change notification is raised for it.
        /// </summary>
        public bool ShowRowMergeOptions { get; }
    }
}
