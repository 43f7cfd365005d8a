using System;
using System.Drawing;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Common.UI
{
    public abstract class RalneRaCommand : IRalneRaCommand
    {
        private readonly IDialogService dialogService;

        protected RalneRaCommand()
        {
        }

        protected RalneRaCommand(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public event EventHandler Changed;

        public virtual string Text => null;
        public virtual string ScreenTip => null;
        public virtual string SuperTip => null;
        public virtual Uri ImageUri => null;
        public virtual Bitmap Icon => null;
        public virtual bool IsVisible => true;

        public virtual bool CanExecute() => true;

        public async Task ExecuteAsync()
        {
            if (!CanExecute())
                return;
            try
            {
                await DoExecuteAsync();
            }
            catch (Exception ex) when (dialogService != null)
            {
                dialogService.ShowError(ex.Message, Text);
            }
        }

        protected virtual Task DoExecuteAsync() => Task.CompletedTask;

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
