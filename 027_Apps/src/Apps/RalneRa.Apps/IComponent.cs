/*
 * A bindable object that raises property-change events and has an explicit Initialize step.
 */
using System.ComponentModel;

namespace RalneRa.Apps
{
    public interface IComponent : IBindable, INotifyPropertyChanged
    {
        void Initialize();
    }
}
