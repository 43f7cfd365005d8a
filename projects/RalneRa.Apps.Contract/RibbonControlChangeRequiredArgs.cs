using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class RibbonControlChangeRequiredArgs : EventArgs
    {
        public RibbonControlChangeRequiredArgs(string controlId)
        {
            ControlId = controlId;
        }

        public string ControlId { get; }
    }
}
