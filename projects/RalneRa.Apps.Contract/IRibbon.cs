using System;

namespace RalneRa.Apps.Contract
{
    public interface IRibbon
    {
        string GetRibbonUI();

        event EventHandler<RibbonControlChangeRequiredArgs> ControlUpdateRequired;
        event EventHandler<ActivateTabRequestArgs> ActivateTabRequested;
    }
}
