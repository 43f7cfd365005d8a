namespace RalneRa.Apps.Contract
{
    public interface IApp : IModule
    {
        IRibbon GetRibbon();
        ConfigUI GetConfigUI();
    }
}
