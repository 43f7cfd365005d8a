using System.Linq;
using RalneRa.Data;
using Xunit;

namespace RalneRa.Tests.Connectors
{
    public class TabularSyncTests
    {
        [Fact]
        public void UpdateFrom_UpdatesRowsMatchedOnTheId_DeletesTheOthers_AndAddsTheSourcesNewRows()
        {
            var table = new TabularFrom2DArray("Local", new object[,] { { 1.0, "a", "mine" }, { 2.0, "b", "mine" }, { null, "x", "mine" } }, new[] { "Id", "Text", "Note" });
            var source = new TabularFrom2DArray("Remote", new object[,] { { 2, "b2", 0 }, { 1, "a2", 0 }, { 3, "c", 0 }, { null, "d", 0 } }, new[] { "Id", "Text", "Size" });

            table.UpdateFrom("Id", source);

            Assert.Equal(new object[,] { { 1.0, "a2", "mine" }, { 2.0, "b2", "mine" }, { 3.0, "c", null }, { null, "d", null } }, table.To2DArray());
        }
    }
}
