using System;

namespace RalneRa.Apps.Contract
{
    [Serializable]
    public class CommandChangedArgs : EventArgs
    {
        public CommandChangedArgs(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}
