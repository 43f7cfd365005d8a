namespace RalneRa.Apps
{
    public interface IBindable
    {
    }
}
