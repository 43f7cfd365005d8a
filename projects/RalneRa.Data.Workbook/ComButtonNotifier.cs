using System;
using Microsoft.Vbe.Interop.Forms;

namespace RalneRa.Data
{
    internal sealed class ComButtonNotifier : IEventNotifier2
    {
        private readonly CommandButton button;

        public event EventHandler<NotificationEventArgs2> Occurred;

        public ComButtonNotifier(CommandButton button)
        {
            this.button = button;
            this.button.Click += Button_Click;
        }

        private void Button_Click()
        {
            Occurred?.Invoke(this, new NotificationEventArgs2(null));
        }

        public void Dispose()
        {
            this.button.Click -= Button_Click;
        }
    }
}
