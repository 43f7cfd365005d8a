/*
 * Wraps a CustomControlConfig from an app so that its control can be shown as a local WPF element,
 * built from the app's native handle contract.
 */
using RalneRa.Runtime.Library;
using System;
using System.AddIn.Pipeline;
using System.Windows;

namespace RalneRa.XLL.Configuration
{
    class MarshalledCustomControlConfigVM : ICustomControlConfigVM
    {
        public string AppName { get; }

        Lazy<FrameworkElement> element;

        public MarshalledCustomControlConfigVM(CustomControlConfig config)
        {
            this.AppName = config.AppName;
            // The view is adapted only on the first access to UI, and Lazy keeps that one
            // instance.
            element = new Lazy<FrameworkElement>(() =>
                FrameworkElementAdapters.ContractToViewAdapter(config.NativeHandleContract));

            Config = config;
        }

        public CustomControlConfig Config { get; }

        public FrameworkElement UI => element.Value;

        public void Save()
        {
            // Pages whose UI was never opened are not saved.
            if (element.IsValueCreated)
                Config.Save();
        }
    }
}
