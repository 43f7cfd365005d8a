namespace RalneRa.Apps.Contract
{
    public interface IContextMenuService
    {
        void AddCommand(IContextMenuCommand cmd);
    }
}
