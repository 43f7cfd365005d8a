namespace RalneRa.Data
{
    public interface IArrayRowStorage
    {
        object this[int columnIndex] { get; set; }
    }
}
