using System;
using System.Threading.Tasks;
using RalneRa.Tools;
using Xunit;

namespace RalneRa.Tests.Tools
{
    public class HelpersRulesTests
    {
        [Fact]
        public async Task Option_maps_and_reduces_only_when_it_has_a_value()
        {
            Option<string> some = "a";
            Option<string> none = None.Value;
            Option<string> fromNull = (string)null;

            Assert.Equal("A!", some.Map(s => s.ToUpper()).Reduce(() => throw new InvalidOperationException()) + "!");
            Assert.Equal("fallback", none.Map(s => s.ToUpper()).Reduce("fallback"));
            Assert.False(fromNull.HasValue);
            Assert.Equal("b", none.ReduceOptional(() => "b").Reduce(""));
            Assert.Equal("a", some.ReduceOptional(() => "b").Reduce(""));
            Assert.False(some.MapOptional(s => (Option<int>)None.Value).HasValue);
            Assert.Equal(1, (await some.MapOptionalAsync(s => Task.FromResult<Option<int>>(s.Length))).Reduce(0));

            string seen = null;
            none.Do(s => seen = s, () => seen = "none");
            Assert.Equal("none", seen);
            Assert.Equal(2, new[] { 1, 2, 3 }.SingleOptional(x => x == 2).Reduce(0));
            Assert.False(new int[0].FirstOptional().HasValue);
            Assert.Throws<InvalidOperationException>(() => new[] { 1, 1 }.SingleOptional());
        }

        [Fact]
        public void NumberedStringHelper_takes_the_preferred_name_or_the_first_free_number()
        {
            var taken = new[] { "Id", "Id1", "Source 1" };

            Assert.Equal("Name", NumberedStringHelper.Next("Name", "Name{0}", taken, force: false));
            Assert.Equal("Id2", NumberedStringHelper.Next("Id", "Id{0}", taken, force: false));
            Assert.Equal("Name1", NumberedStringHelper.Next("Name", "Name{0}", taken, force: true));
            Assert.Equal("Source 2", NumberedStringHelper.Next("Source {0}", taken));
            Assert.Equal("New folder 1", NumberedStringHelper.Next("New folder {0}", p => false));
        }

        [Fact]
        public void UpdateValues_transforms_every_cell_of_a_one_based_excel_array()
        {
            var data = (object[,])Array.CreateInstance(typeof(object), new[] { 2, 2 }, new[] { 1, 1 });
            data[1, 1] = 1; data[1, 2] = 2; data[2, 1] = 3; data[2, 2] = null;

            Extensions.UpdateValues(data, v => v == null ? "empty" : (object)((int)v * 10));

            Assert.Equal(new object[] { 10, 20, 30, "empty" }, new[] { data[1, 1], data[1, 2], data[2, 1], data[2, 2] });
        }
    }
}
