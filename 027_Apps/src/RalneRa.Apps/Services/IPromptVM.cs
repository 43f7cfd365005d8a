/*
 * Lets an implementer raise RequestClose to ask for its dialog to close, passing the result as
 * event data.
 */
using System;

namespace RalneRa.Apps.Services
{
    public interface IPromptVM
    {
        event EventHandler<CloseDialogRequestEventArgs> RequestClose;
    }
}
