/*
 * Chooses whether a binding flows in one direction or both.
 */
namespace RalneRa.Apps
{
    public enum BindingMode
    {
        OneWay,
        TwoWay
    }
}
