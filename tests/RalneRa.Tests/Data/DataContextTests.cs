using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Data.Context;
using Xunit;

namespace RalneRa.Tests.Data
{
    public class ShopDataContext : DynamicDataContext
    {
        protected override Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyCollection<ITabular>>(new[]
            {
                TabularBuilder.Instance.From2dArray(new object[,] { { "Id", "Name" }, { 1, "Ann" }, { 2, "Bob" } }, "Customers"),
                TabularBuilder.Instance.From2dArray(new object[,] { { "Id", "CustomerId", "Amount" }, { 10, 2, 5 }, { 11, 1, 7 }, { 12, 2, 9 } }, "Orders"),
            });

        protected override Task<IReadOnlyCollection<IVariable>> CreateVariablesAsync(CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyCollection<IVariable>>(new[] { new Variable("Region", "EU") });

        protected override IEnumerable<RelationInfo> CreateRelationships() =>
            new[] { new RelationInfo("Customers", "Id", To.Many, "Orders", "CustomerId", "Orders") };

        protected override void Configure(ITablesConfiguration config) =>
            config.ConfigureTable("Customers", t => t.ConfigureColumn("Name", c => c.SetName("CustomerName")));
    }

    public class CustomersTable : TableAccessor<ITabular, Customer>
    {
        public CustomersTable(ITabular tabular, RelationshipNavigator navigator) : base(tabular, navigator) { }
        protected override Customer CreateRow(ITabularRow tabularRow, RelationshipNavigator navigator) => new Customer(tabularRow, navigator);
    }

    public class OrdersTable : TableAccessor<ITabular, Order>
    {
        public OrdersTable(ITabular tabular, RelationshipNavigator navigator) : base(tabular, navigator) { }
        protected override Order CreateRow(ITabularRow tabularRow, RelationshipNavigator navigator) => new Order(tabularRow, navigator);
    }

    public class Customer : RowAccessor
    {
        public Customer(ITabularRow row, RelationshipNavigator navigator) : base(row, navigator) { }
        public string CustomerName { get => (string)this["CustomerName"]; set => this["CustomerName"] = value; }
        public IEnumerable<Order> Orders => GetRelatedRows("Orders").Select(r => new Order(r, relationshipNavigator));
    }

    public class Order : RowAccessor
    {
        public Order(ITabularRow row, RelationshipNavigator navigator) : base(row, navigator) { }
        public double Amount => (double)this["Amount"];
    }

    public class DataContextTests
    {
        private class TestAssemblyLoader : IAssemblyLoader
        {
            public Assembly GetAssembly(string name) => AppDomain.CurrentDomain.GetAssemblies().Single(a => a.GetName().Name == name);
        }

        [Fact]
        public async Task ProjectDataContext_ExposesTablesVariablesAndRelations()
        {
            var context = new ProjectDataContext(new[] { new TypeNameString(typeof(ShopDataContext)).ToString() }, new TestAssemblyLoader(), t => (IDataContext)Activator.CreateInstance(t));
            await context.EnsureInitializedAsync(CancellationToken.None);

            Assert.Equal(new[] { "Customers", "Orders" }, context.Tables.Select(t => t.Name));
            Assert.Equal("EU", context.GetVariable("Region").Value);

            var navigator = new RelationshipNavigator(context);
            var customers = new CustomersTable(context.GetTable("Customers"), navigator);
            var orders = new OrdersTable(context.GetTable("Orders"), navigator);

            var bob = customers.Find(2);
            Assert.Equal("Bob", bob.CustomerName);
            Assert.Equal(new[] { 5.0, 9.0 }, bob.RelatedRows(orders).Select(o => o.Amount));
            Assert.Equal(new[] { 5.0, 9.0 }, bob.Orders.Select(o => o.Amount));

            bob.CustomerName = "Bobby";
            await context.SaveChangesAsync(CancellationToken.None);

            Assert.False(context.GetTable("Customers").Diff.HasChanges());
        }
    }
}
