/*
 * Settings contract with a single OnUpdated notification callback.
 */
namespace RalneRa.Apps
{
    public interface ISettings
    {
        void OnUpdated();
    }
}
