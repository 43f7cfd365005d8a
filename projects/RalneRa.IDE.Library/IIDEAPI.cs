namespace RalneRa.IDE.Library
{
    /// <summary>What the IDE process publishes on its IPC channel "IDEX": showing its window.</summary>
    public interface IIDEAPI
    {
        void Show();
    }
}
