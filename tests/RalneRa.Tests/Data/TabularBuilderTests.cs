using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalneRa.Data;
using Xunit;

namespace RalneRa.Tests.Data
{
    public class TabularBuilderTests
    {
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
            public DateTime Born { get; set; }
            public bool Active { get; set; }
        }

        private static string[] Names(ITabular t) => t.Columns.Select(c => c.Name).ToArray();
        private static BaseDataType[] Types(ITabular t) => t.Columns.Select(c => c.DataType).ToArray();

        [Fact]
        public void FromObjects_OneColumnPerProperty()
        {
            var born = new DateTime(1990, 5, 1);
            var t = TabularBuilder.Instance.From(new List<Person> { new Person { Name = "Ann", Age = 30, Born = born, Active = true } }, "People");

            Assert.Equal("People", t.Name);
            Assert.Equal(new[] { "Name", "Age", "Born", "Active" }, Names(t));
            Assert.Equal(new[] { BaseDataType.Text, BaseDataType.Number, BaseDataType.DateTime, BaseDataType.Boolean }, Types(t));
            Assert.Equal(new object[] { "Ann", 30.0, born, true }, t.Rows.Single().GetItemsArray());
        }

        [Fact]
        public void FromSimpleValues_SingleValueColumn()
        {
            var t = TabularBuilder.Instance.From(new[] { 1, 2, 3 });

            Assert.Equal(new[] { "Value" }, Names(t));
            Assert.Equal(new object[] { 1.0, 2.0, 3.0 }, t.Rows.Select(r => r.Get("Value")));
        }

        private static DataTable CreateDataTable()
        {
            var dt = new DataTable("Items");
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("Count", typeof(int));
            dt.Rows.Add("a", 1);
            dt.Rows.Add(DBNull.Value, 2);
            return dt;
        }

        [Fact]
        public void FromDataTable_ColumnsAndNulls()
        {
            var t = TabularBuilder.Instance.FromDataTable(CreateDataTable());

            Assert.Equal("Items", t.Name);
            Assert.Equal(new[] { "Name", "Count" }, Names(t));
            Assert.Equal(new[] { BaseDataType.Text, BaseDataType.Number }, Types(t));
            Assert.Equal(new object[] { null, 2.0 }, t.Rows[1].GetItemsArray());
        }

        [Fact]
        public void FromDbDataReader_ColumnsAndRows()
        {
            var t = TabularBuilder.Instance.From(CreateDataTable().CreateDataReader(), "Result");

            Assert.Equal("Result", t.Name);
            Assert.Equal(new[] { "Name", "Count" }, Names(t));
            Assert.Equal(new[] { BaseDataType.Text, BaseDataType.Number }, Types(t));
            Assert.Equal(new object[] { "a", null }, t.Rows.Select(r => r.Get("Name")));
        }

        [Fact]
        public void FromDictionaries_UnionOfKeys()
        {
            var rows = new List<Dictionary<string, object>>
            {
                new Dictionary<string, object> { ["A"] = 1, ["B"] = "x" },
                new Dictionary<string, object> { ["A"] = 2, ["B"] = null },
            };
            var t = TabularBuilder.Instance.From(rows, "Dicts");

            Assert.Equal(new[] { "A", "B" }, Names(t));
            Assert.Equal(new[] { BaseDataType.Any, BaseDataType.Any }, Types(t));
            Assert.Equal(new object[] { 2.0, null }, t.Rows[1].GetItemsArray());
        }

        [Fact]
        public void From2dArray_WithHeaderRowOrNames()
        {
            var withHeader = TabularBuilder.Instance.From2dArray(new object[,] { { "X", "Y" }, { 1, "a" }, { 2, "b" } }, "Arr");
            var withNames = TabularBuilder.Instance.From2dArray(new object[,] { { 1, "a" }, { 2, "b" } }, new[] { "X", "Y" });

            foreach (var t in new[] { withHeader, withNames })
            {
                Assert.Equal(new[] { "X", "Y" }, Names(t));
                Assert.Equal(new object[] { 2.0, "b" }, t.Rows[1].GetItemsArray());
            }
            Assert.Equal(2, withHeader.Rows.Count);
        }
    }
}
