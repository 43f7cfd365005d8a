using System;
using System.Windows.Controls;

namespace RalneRa.Apps.Contract
{
    public class ConfigUI
    {
        private readonly Action saveAction;

        public ConfigUI(UserControl control, Action saveAction)
        {
            Control = control;
            this.saveAction = saveAction;
        }

        public UserControl Control { get; }

        public void Save() => saveAction();
    }
}
