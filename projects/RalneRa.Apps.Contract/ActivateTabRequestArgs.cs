using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class ActivateTabRequestArgs : EventArgs
    {
        public ActivateTabRequestArgs(string tabControlId)
        {
            TabControlId = tabControlId;
        }

        public string TabControlId { get; }
    }
}
