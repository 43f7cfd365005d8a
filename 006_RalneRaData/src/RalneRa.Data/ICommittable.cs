namespace RalneRa.Data
{
    public interface ICommittable
    {
        /// <summary>
        /// Commits changes to the underlying storage.
        /// </summary>
        void Commit();
    }
}
