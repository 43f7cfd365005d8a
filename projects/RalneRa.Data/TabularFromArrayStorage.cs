using System;

namespace RalneRa.Data
{
    public abstract class TabularFromArrayStorage : TabularBase<IArrayRowStorage>
    {
        protected override IArrayRowStorage CreateNewItem(int index)
        {
            return new Array2DRowStorage(new object[1, Columns.Count], 0);
        }

        protected class ArrayStorageColumn : PayloadColumnBase
        {
            private readonly int index;

            public ArrayStorageColumn(TabularFromArrayStorage tabular, string name, int index, Type type) : base(tabular, name, type)
            {
                this.index = index;
            }

            protected override object ReadPayloadValue(IArrayRowStorage payload) => payload[index];

            protected override void WritePayloadValue(IArrayRowStorage payload, object value) => payload[index] = value;
        }
    }
}
