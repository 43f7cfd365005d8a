/*
 * Event data carrying the nullable result a dialog should close with, fixed when the instance is
 * constructed.
 */
using System;

namespace RalneRa.Apps.Services
{
    public class CloseDialogRequestEventArgs : EventArgs
    {
        public CloseDialogRequestEventArgs(bool? dialogResult)
        {
            DialogResult = dialogResult;
        }

        public bool? DialogResult { get; }
    }
}
