using System;
using System.ComponentModel;
using System.Linq;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.Runtime.Library
{
    /// <summary>
    /// Hands an app's ribbon to the host: its UI XML, the values of its callbacks and its change notifications.
    /// </summary>
    public class RibbonProxy : MBRO
    {
        private readonly IRibbon ribbon;

        public RibbonProxy(IRibbon ribbon)
        {
            this.ribbon = ribbon;
            ribbon.ControlUpdateRequired += Ribbon_ControlUpdateRequired;
            ribbon.ActivateTabRequested += Ribbon_ActivateTabRequested;
            if (ribbon is INotifyPropertyChanged notifier)
                notifier.PropertyChanged += Ribbon_PropertyChanged;
        }

        public event EventHandler<RibbonControlChangeRequiredArgs> ControlChangeRequired;
        public event EventHandler<RibbonPropertyChangedArgs> PropertyChanged;
        public event EventHandler<ActivateTabRequestArgs> ActivateTabRequest;

        public string GetUI() => ribbon.GetRibbonUI();

        public T Evaluate<T>(string handler, params object[] parameters) => (T)Call(handler, parameters);

        public void Invoke(string handler, object[] parameters) => Call(handler, parameters);

        private object Call(string handler, object[] parameters)
        {
            var property = ribbon.GetType().GetProperty(handler);
            if (property != null)
                return property.GetValue(ribbon);

            var method = ribbon.GetType().GetMethod(handler);
            var count = method.GetParameters().Length;
            return method.Invoke(ribbon, parameters.Concat(new object[count]).Take(count).ToArray());
        }

        private void Ribbon_ControlUpdateRequired(object sender, RibbonControlChangeRequiredArgs e) => ControlChangeRequired?.Invoke(this, e);

        private void Ribbon_ActivateTabRequested(object sender, ActivateTabRequestArgs e) => ActivateTabRequest?.Invoke(this, e);

        private void Ribbon_PropertyChanged(object sender, PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, new RibbonPropertyChangedArgs(e.PropertyName));

        protected override void Dispose(bool disposing)
        {
            ribbon.ControlUpdateRequired -= Ribbon_ControlUpdateRequired;
            ribbon.ActivateTabRequested -= Ribbon_ActivateTabRequested;
            if (ribbon is INotifyPropertyChanged notifier)
                notifier.PropertyChanged -= Ribbon_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
