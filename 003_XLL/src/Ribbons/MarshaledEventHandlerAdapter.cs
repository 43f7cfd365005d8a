/*
 * Subscribes to three events of a RibbonProxy in its constructor and raises each again through its
 * own event, so listeners can attach to this object instead of the proxy. Property changes arrive
 * as RibbonPropertyChangedArgs and are raised as standard PropertyChangedEventArgs.
 */
using System;
using System.ComponentModel;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;

namespace RalneRa.XLL.Ribbons
{
    public sealed class MarshaledEventHandlerAdapter : MBRO
    {
        public MarshaledEventHandlerAdapter(RibbonProxy proxy)
        {
            proxy.ControlChangeRequired += Proxy_ControlChangeRequired;
            proxy.PropertyChanged += Proxy_PropertyChanged;
            proxy.ActivateTabRequest += Proxy_ActivateTabRequest;
        }

        public void Proxy_ActivateTabRequest(object sender, ActivateTabRequestArgs e)
        {
            // Unlike the other two handlers, this one reports the adapter itself as sender, not
            // the proxy's sender.
            ActivateTabRequested?.Invoke(this, e);
        }

        public void Proxy_PropertyChanged(object sender, RibbonPropertyChangedArgs e)
        {
            // Only the property name is carried over into the new arguments, and the original
            // sender is forwarded.
            PropertyChanged?.Invoke(sender, new PropertyChangedEventArgs(e.PropertyName));
        }

        public void Proxy_ControlChangeRequired(object sender, RibbonControlChangeRequiredArgs e)
        {
            ControlUpdateRequired?.Invoke(sender, e);
        }
   
        public event EventHandler<RibbonControlChangeRequiredArgs> ControlUpdateRequired;
        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;
        public event EventHandler<ActivateTabRequestArgs> ActivateTabRequested;
    }
}
