/*
 * Base for bindable components that raise PropertyChanged only after Initialize has run.
 * Notifications raised earlier, including through OnPropertiesChanged, are dropped rather than
 * queued, and an override of Initialize that skips the base call leaves them off.
 */
using System.ComponentModel;
using System.Windows;
using RalneRa.Tools;

namespace RalneRa.Apps
{
    public abstract class ComponentBase : IComponent, IBindable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (IsInitialized)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnPropertiesChanged(params string[] propertyNames)
            => propertyNames.ForEach(pn => OnPropertyChanged(pn));

        protected bool IsInitialized { get; private set; }

        public virtual void Initialize()
        {
            this.IsInitialized = true;
        }
    }
}
