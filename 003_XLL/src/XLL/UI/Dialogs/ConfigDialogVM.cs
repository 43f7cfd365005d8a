/*
 * View model for the configuration dialog: it lists the configuration views, tracks the selected
 * one and raises change notifications, saves all of them on request and disposes those that are
 * disposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;
using Thingie.WPF;

namespace RalneRa.XLL.UI.Dialogs
{
    internal sealed class ConfigDialogVM : ChangeNotifierBase, IDisposable
    {
        private Configuration.ICustomControlConfigVM selected;
        public IEnumerable<Configuration.ICustomControlConfigVM> Configurations { get; }

        public Configuration.ICustomControlConfigVM Selected
        {
            get => selected;
            set 
            {
                selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public ConfigDialogVM(IReadOnlyCollection<Configuration.ICustomControlConfigVM> configs)
        {
            Configurations = configs;
            // Set through the property so the change is raised; with an empty collection, Selected
            // starts as null.
            Selected = configs.FirstOrDefault();
        }

        public void Save()
        {
            // Saves in list order; if one Save throws, the later configurations are not saved.
            Configurations.ToList().ForEach(x => x.Save());
        }

        public void Dispose()
        {
            // Only configurations that implement IDisposable are disposed; the rest are left
            // alone.
            Configurations.OfType<IDisposable>().ForEach(c => c.Dispose());
        }
    }
}
