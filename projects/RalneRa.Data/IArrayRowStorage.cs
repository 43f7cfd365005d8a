namespace RalneRa.Data
{
    /// <summary>
    /// One row of values kept in an array, addressed by 0-based column index.
    /// </summary>
    public interface IArrayRowStorage
    {
        object this[int columnIndex] { get; set; }
    }
}
