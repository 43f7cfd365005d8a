/*
 * A config page built from a name, a WPF element and a save callback that the caller supplies, and
 * Save just runs that callback, which is how BuiltInConfigsSource commits its editor.
 */
using System;
using System.Windows;

namespace RalneRa.XLL.Configuration
{
    public class ManualControlConfigVM : ICustomControlConfigVM
    {
        private readonly string name;
        private readonly FrameworkElement ui;
        private readonly Action saveAction;

        public string AppName => name;
        public FrameworkElement UI => ui;

        public ManualControlConfigVM(string name, FrameworkElement ui, Action saveAction)
        {
            this.name = name;
            this.ui = ui;
            this.saveAction = saveAction;
        }

        public void Save()
        {
            saveAction();
        }
    }
}
