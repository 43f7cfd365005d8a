using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalneRa.Data;
using Xunit;
using Op = RalneRa.Data.FilterCriterion.Operator;

namespace RalneRa.Tests.Data
{
    public class TabularTests
    {
        private static ITabular People() => TabularBuilder.Instance.From2dArray(new object[,]
        {
            { "Name", "Age", "City" },
            { "Ann", 30, "Oslo" },
            { "Bob", 20, "Rome" },
            { "Cid", 40, "Oslo" },
            { "Dan", 20, "Bern" },
        }, "People");

        [Fact]
        public void Mapped_RenamesSkipsCalculatesAndFilters()
        {
            var mapped = People().Map("Adults")
                .ConfigureColumn("Name", c => c.SetName("FullName"))
                .SkipColumns("City")
                .AddCalculatedColumn("Months", r => (double)r.Get("Age") * 12)
                .FilterRows(r => (double)r.Get("Age") > 25);

            Assert.Equal("Adults", mapped.Name);
            Assert.Equal(new[] { "FullName", "Age", "Months" }, mapped.Columns.Select(c => c.Name));
            Assert.Equal(BaseDataType.Number, mapped.Columns["Months"].DataType);
            Assert.Equal(new[] { "Ann", "Cid" }, mapped.Rows.Select(r => r.Get("FullName")));
            Assert.Equal(480.0, mapped.Rows[1].Get("Months"));

            mapped.Original.Rows[0].Set("City", "Bergen");
            mapped.Original.Rows[0].Set("Name", "Anna");
            Assert.Equal(new[] { "FullName" }, mapped.Diff.UpdatedRows.Single().Changes.Select(c => c.ColumnName));
        }

        [Fact]
        public void Mapped_QueryOnCalculatedAndMappedColumns()
        {
            var mapped = People().Map()
                .ConfigureColumn("Name", c => c.SetName("FullName"))
                .AddCalculatedColumn("Months", r => (double)r.Get("Age") * 12)
                .FilterRows(r => (string)r.Get("FullName") != "Ann");

            var rows = mapped.Query(new[]
            {
                new FilterCriterion(3, 300, Op.LessThan),
                new FilterCriterion(2, "Oslo", Op.NotEqualTo),
            });

            Assert.Equal(new[] { "Bob", "Dan" }, rows.Select(r => r.Get("FullName")).OrderBy(n => n));
        }

        private static IEnumerable<string> Query(ITabular t, object value, Op op) =>
            t.Query(new[] { new FilterCriterion(1, value, op) }).Select(r => (string)r.Get("Name")).OrderBy(n => n);

        [Fact]
        public void Query_IndexedColumn()
        {
            var t = People();

            Assert.Equal(new[] { "Bob", "Dan" }, Query(t, 20, Op.EqualTo));
            Assert.Equal(new[] { "Ann", "Cid" }, Query(t, 20, Op.NotEqualTo));
            Assert.Equal(new[] { "Cid" }, Query(t, 30, Op.GreaterThan));
            Assert.Equal(new[] { "Ann", "Cid" }, Query(t, 30, Op.GreaterThanOrEqualTo));
            Assert.Equal(new[] { "Bob", "Dan" }, Query(t, 30, Op.LessThan));
            Assert.Equal(new[] { "Ann", "Bob", "Dan" }, Query(t, 30, Op.LessThanOrEqualTo));
            Assert.Equal(new[] { "Ann" }, t.Query(new[] { new FilterCriterion(1, 25, Op.GreaterThan), new FilterCriterion(1, 35, Op.LessThan) }).Select(r => r.Get("Name")));
        }

        [Fact]
        public void Query_SeesChangedValues()
        {
            var t = People();
            Assert.Equal(new[] { "Bob", "Dan" }, Query(t, 20, Op.EqualTo));

            t.Rows[0].Set("Age", 20.0);
            t.DeleteAt(1);

            Assert.Equal(new[] { "Ann", "Dan" }, Query(t, 20, Op.EqualTo));
        }

        [Fact]
        public void ChangeTracking_DiffUntilSaved()
        {
            var t = People();
            var ann = t.Rows[0];
            var bob = t.Rows[1];

            var added = t.AddRow();
            added.Set("Name", "Eve");
            ann.Set("Age", 31.0);
            bob.Set("Age", 21.0);
            t.Delete(bob);

            Assert.True(t.Diff.HasChanges());
            Assert.Equal(new[] { added }, t.Diff.InsertedRows);
            Assert.Equal(new[] { bob }, t.Diff.DeletedRows);
            var update = t.Diff.UpdatedRows.Single();
            Assert.Same(ann, update.Row);
            Assert.Equal(("Age", (object)30.0), (update.Changes.Single().ColumnName, update.Changes.Single().OriginalValue));
            Assert.Equal(new[] { "Ann", "Cid", "Dan", "Eve" }, t.Rows.Select(r => r.Get("Name")));

            t.SaveChanges();

            Assert.False(t.Diff.HasChanges());
        }

        [Fact]
        public async Task Reset_LoadsTheSourceAgain()
        {
            var source = new List<IDictionary<string, object>> { new Dictionary<string, object> { ["Name"] = "Ann" } };
            var t = TabularBuilder.Instance.FromIEnumerable(source, "People");
            await t.EnsureLoadedAsync(TabularLoadScope.Full, null);

            source.Add(new Dictionary<string, object> { ["Name"] = "Bob" });
            t.Reset();
            await t.EnsureLoadedAsync(TabularLoadScope.Full, null);

            Assert.Equal(new[] { "Ann", "Bob" }, t.Rows.Select(r => r.Get("Name")));
        }
    }
}
