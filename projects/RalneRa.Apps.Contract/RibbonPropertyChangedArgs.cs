using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class RibbonPropertyChangedArgs : EventArgs
    {
        public RibbonPropertyChangedArgs(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
