using System.Linq;
using RalneRa.Connectors.UI.Diff;
using RalneRa.Data;
using Xunit;

namespace RalneRa.Tests.Connectors
{
    public class MergeDataTests
    {
        [Fact]
        public void CellsChangedOnOneSide_OrAlikeOnBoth_AreTaken_AnEmptyTextForNothingIsNoChange()
        {
            var merge = new MergeData(
                Table(new object[] { 1, "a", 1.0 }, new object[] { 2, "b", 2.0 }, new object[] { 3, "c", null }),
                "Id",
                Table(new object[] { 1, "a remote", 1.0 }, new object[] { 2, "b", 2.0 }, new object[] { 3, "c both", "" }),
                Table(new object[] { 1, "a", 1.0 }, new object[] { 2, "b", 20.0 }, new object[] { 3, "c both", null }));

            Assert.False(merge.HasMergeConflict);
            Assert.Equal(new object[] { 1.0, "a remote", 1.0, 2.0, "b", 20.0, 3.0, "c both", null }, Values(merge.GetTabular()));
            Assert.Equal(new[] { "Text", "Text" }, merge.RemoteDiff.UpdatedRows.SelectMany(r => r.Changes.Select(c => c.ColumnName)));
            Assert.Equal(new[] { "Count", "Text" }, merge.LocalDiff.UpdatedRows.SelectMany(r => r.Changes.Select(c => c.ColumnName)));
        }

        [Fact]
        public void RowsAddedOrDeletedOnOneSide_AreTaken_ConflictsWaitForAChoice()
        {
            var merge = new MergeData(
                Table(new object[] { 1, "a", 0 }, new object[] { 2, "b", 0 }, new object[] { 3, "c", 0 }, new object[] { 5, "e", 0 }),
                "Id",
                Table(new object[] { 1, "a remote", 0 }, new object[] { 2, "b", 0 }, new object[] { 4, "d remote", 0 }),
                Table(new object[] { 1, "a local", 0 }, new object[] { 3, "c", 0 }, new object[] { 5, "e local", 0 }, new object[] { null, "f local", 0 }));

            Assert.True(merge.HasMergeConflict);
            var rows = merge.Rows.ToList();
            Assert.Null(rows[0].Cells.ElementAt(1).SelectedMergeOption);
            Assert.Null(rows[3].SelectedMergeOption);
            Assert.Equal(new[] { 2, 1 }, new[] { merge.RemoteDiff.DeletedRows.Count, merge.RemoteDiff.InsertedRows.Count });
            Assert.Equal(new[] { 1, 1 }, new[] { merge.LocalDiff.DeletedRows.Count, merge.LocalDiff.InsertedRows.Count });

            rows[0].Cells.ElementAt(1).SelectedMergeOption = rows[0].Cells.ElementAt(1).LocalOption;
            rows[3].SelectedMergeOption = rows[3].AvailableMergeOptions.Single(o => o.Origin == ChangeOrigin.Local);

            Assert.False(merge.HasMergeConflict);
            Assert.Equal(new object[] { 1.0, "a local", 0.0, 5.0, "e local", 0.0, 4.0, "d remote", 0.0, null, "f local", 0.0 }, Values(merge.GetTabular()));
        }

        private static ITabular Table(params object[][] rows)
        {
            var data = new object[rows.Length, 3];
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < 3; j++)
                    data[i, j] = rows[i][j];
            return new TabularFrom2DArray("Notes", data, new[] { "Id", "Text", "Count" });
        }

        private static object[] Values(ITabular tabular) => tabular.Rows.SelectMany(r => Enumerable.Range(0, 3).Select(j => r[j])).ToArray();
    }
}
