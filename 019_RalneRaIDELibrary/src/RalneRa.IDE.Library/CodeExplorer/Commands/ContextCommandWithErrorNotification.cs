/*
 * Base for context-menu commands whose work goes in DoExecute. The sealed Execute runs that work
 * and catches any exception, showing its message in an error dialog, so a failing subclass never
 * lets the exception escape from the menu action.
 */
using RalneRa.Apps.Contract;
using Thingie.WPF.Controls.ObjectExplorer;
using System;

namespace RalneRa.UI.Panes.CodeExplorer.Commands
{
  public abstract class ContextCommandWithErrorNotification : ContextCommand
  {
    private readonly IDialogService dialogService;

    public ContextCommandWithErrorNotification(IDialogService dialogService)
    {
      this.dialogService = dialogService;
    }

    protected abstract void DoExecute();

    public sealed override void Execute(object parameter)
    {
      try
      {
        DoExecute();
      }
      catch (Exception ex)
      {
        dialogService.ShowError(ex.Message, "Failed to execute command");
      }
    }
  }
}
