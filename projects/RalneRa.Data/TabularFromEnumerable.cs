using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Data
{
    public class TabularFromEnumerable : TabularBase<object>
    {
        private readonly string name;
        private readonly IEnumerable source;
        private readonly Type itemType;

        public TabularFromEnumerable(string name, IEnumerable source, Type itemType)
        {
            this.name = name;
            this.source = source;
            this.itemType = itemType;
        }

        public override string Name => name;

        protected override ColumnsCollection<IPayloadColumn> CreateColumns()
        {
            return new ColumnsCollection<IPayloadColumn>(
                itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .Select(p => new PropertyColumn(this, p)));
        }

        protected override Task<ColumnsCollection<IPayloadColumn>> CreateColumnsAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(CreateColumns());
        }

        protected override IEnumerable<object> GetData()
        {
            return source.Cast<object>();
        }

        protected override Task<IEnumerable<object>> GetDataAsync(IProgressObserver progressObserver)
        {
            return Task.FromResult(GetData());
        }

        protected override object CreateNewItem(int index)
        {
            return Activator.CreateInstance(itemType);
        }

        protected override void DoSaveChanges(ITabularDiff diff)
        {
        }

        protected override Task DoSaveChangesAsync(ITabularDiff tabularDiff, IProgressObserver progress)
        {
            return Task.CompletedTask;
        }

        private class PropertyColumn : PayloadColumnBase
        {
            private readonly PropertyInfo property;

            public PropertyColumn(TabularFromEnumerable tabular, PropertyInfo property) : base(tabular, property.Name, property.PropertyType)
            {
                this.property = property;
            }

            public override bool IsReadOnly => !property.CanWrite;

            protected override object ReadPayloadValue(object payload) => property.GetValue(payload);

            protected override void WritePayloadValue(object payload, object value) => property.SetValue(payload, value);
        }
    }

    public class TabularFromEnumerable<T> : TabularFromEnumerable
    {
        public TabularFromEnumerable(string name, IEnumerable<T> source) : base(name, source, typeof(T))
        {
        }
    }
}
