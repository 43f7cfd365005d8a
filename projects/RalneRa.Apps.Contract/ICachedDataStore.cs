namespace RalneRa.Apps.Contract
{
    public interface ICachedDataStore : IDataStore
    {
        void OnFileWrittenExternally(string path);
        void OnFileDeletedExternally(string path);
        void OnFileMovedExternally(string originalPath, string newPath);
        void OnFolderCreatedExternally(string path);
        void OnFolderDeletedExternally(string path);
        void OnFolderMovedExtenally(string originalPath, string newPath);
    }
}
