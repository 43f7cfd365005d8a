using RalneRa.Tools.Excel;
using Xunit;

namespace RalneRa.Tests.Excel
{
    public class AddressTests
    {
        [Fact]
        public void AddressInfo_ParsesAndPrintsSheetQualifiedAddresses()
        {
            var address = new AddressInfo("'My Sheet'!A1:C3");
            var rows = new AddressInfo("Sheet1!2:4");
            var columns = new AddressInfo("Sheet1!B:D");

            Assert.Equal("My Sheet", address.SheetName);
            Assert.Equal((1, 3, 1, 3), (address.StartRow, address.EndRow, address.StartColIndex, address.EndColIndex));
            Assert.Equal((3, 3), (address.Rows, address.Columns));
            Assert.Equal("'My Sheet'!A1:C3", address.ToString());
            Assert.Equal("'My Sheet'!AA10:AC12", new AddressInfo("My Sheet", 10, 12, 27, 29).ToString());
            Assert.Equal((2, 4, (int?)null, (int?)null), (rows.StartRow, rows.EndRow, rows.StartColIndex, rows.EndColIndex));
            Assert.Equal(((int?)null, (int?)null, 2, 4), (columns.StartRow, columns.EndRow, columns.StartColIndex, columns.EndColIndex));
            Assert.True(rows.Intersects(new AddressInfo("Sheet1!Z3")));
            Assert.False(columns.Intersects(new AddressInfo("Sheet1!E1")));
        }

        [Fact]
        public void AddressInfo_IntersectsAndOffsets()
        {
            var address = new AddressInfo("Sheet1!A1:C3");

            Assert.Equal("Sheet1!B2:C3", address.Intersect(new AddressInfo("Sheet1!B2:D4")).Reduce().ToString());
            Assert.False(address.Intersect(new AddressInfo("Sheet1!D4:E5")).HasValue);
            Assert.False(address.Intersect(new AddressInfo("Sheet2!A1:C3")).HasValue);
            Assert.Equal("Sheet1!C2:E4", address.WithOffset(rows: 1, columns: 2).ToString());
            Assert.Equal("Sheet1!A2:D3", address.WithOffset(fromStartRow: 1, fromEndCol: 1).ToString());
        }

        [Fact]
        public void AddressGroup_RoundTripsItsCompactForm()
        {
            var group = new AddressGroup(new[] { "Sheet1!A5:C6", "Sheet1!A1:C1", "Sheet1!A2:C2" });

            Assert.Equal("§'Sheet1':A-C:1-2,5-6", group.ToString());
            Assert.True(AddressGroup.TryParseAddressGroupString(group.ToString(), out var parsed));
            Assert.Equal(group.ToString(), parsed.ToString());
            Assert.False(AddressGroup.TryParseAddressGroupString("Sheet1!A1:C2", out _));
            Assert.Throws<System.ArgumentException>(() => new AddressGroup(new[] { "Sheet1!A1:C1", "Sheet1!A2:D2" }));
        }
    }
}
