namespace RalneRa.Data
{
    public class Array2DRowStorage : IArrayRowStorage
    {
        private readonly object[,] data;
        private readonly int row;

        public Array2DRowStorage(object[,] data, int rowIndex)
        {
            this.data = data;
            this.row = data.GetLowerBound(0) + rowIndex;
        }

        public object this[int columnIndex]
        {
            get => data[row, data.GetLowerBound(1) + columnIndex];
            set => data[row, data.GetLowerBound(1) + columnIndex] = value;
        }
    }
}
