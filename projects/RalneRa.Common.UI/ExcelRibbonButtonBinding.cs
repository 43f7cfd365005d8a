using System;
using System.Drawing;
using RalneRa.Common.UI.Commands;

namespace RalneRa.Common.UI
{
    public class ExcelRibbonButtonBinding : IExcelRibbonButtonBinding
    {
        private readonly string controlId;
        private readonly IRalneRaCommand command;
        private readonly Action<string> updateAction;

        public ExcelRibbonButtonBinding(string controlId, IRalneRaCommand command, Action<string> updateAction)
        {
            this.controlId = controlId;
            this.command = command;
            this.updateAction = updateAction;
            command.Changed += Command_Changed;
        }

        private void Command_Changed(object sender, EventArgs e)
        {
            Update();
        }

        protected void Update()
        {
            updateAction(controlId);
        }

        public string Text => command.Text;
        public string ScreenTip => command.ScreenTip;
        public string SuperTip => command.SuperTip;
        public Bitmap Icon => command.Icon;
        public bool IsEnabled => command.CanExecute();
        public virtual bool IsVisible => command.IsVisible;
        public bool IsPressed => (command as ToggleButtonCommand)?.IsPressed ?? false;

        public void Process(string controlId)
        {
            command.ExecuteAsync();
        }

        public virtual void Dispose()
        {
            command.Changed -= Command_Changed;
        }
    }
}
