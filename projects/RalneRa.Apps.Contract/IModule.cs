namespace RalneRa.Apps.Contract
{
    public interface IModule
    {
        void Start();
        void Stop();
        object CallFunction(string typeName, string functionName, object[] arguments);
        void HandleEvent(EventData eventData);
    }
}
