/*
 * Registers with Excel-DNA as a COM add-in whose only job is to turn Excel's begin-shutdown
 * callback into a plain ShuttingDown event.
 */
using System;
using System.Runtime.InteropServices;
using ExcelDna.Integration;

namespace RalneRa.XLL
{
  [ComVisible(true)]
  public class AddinShutdownListener : ExcelComAddIn
  {
    public event EventHandler ShuttingDown;

    public AddinShutdownListener()
    {
      this.FriendlyName = "RalneRa runtime - shutdown listener helper";
    }

    public override void OnBeginShutdown(ref Array custom)
    {
      // The delegate is copied to a local first, so an unsubscribe between the null check and the
      // call cannot cause a null invocation.
      EventHandler shuttingDown = this.ShuttingDown;
      if (shuttingDown != null)
        shuttingDown((object) this, EventArgs.Empty);
    }
  }
}
