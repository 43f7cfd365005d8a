/*
 * Binds a variable to a workbook name that refers to a range, keeping the current value and the
 * last value read from or written to the sheet. Save writes to the range only when the two differ,
 * and records the new original value only once the deferred write has run.
 */
using System;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using Name = Microsoft.Office.Interop.Excel.Name;

namespace RalneRa.Data
{
    public class WorkbookVariable:IVariable
    {
        private NLog.ILogger logger = NLog.LogManager.GetLogger("WorkbookVariable");

        private readonly string name;
        private object value;
        private object originalValue;
        public AddressInfo Address { get; }
        public Name NameObj { get; }

        public WorkbookVariable(Name name)
        {
            NameObj = name; this.name = NameObj.Name;
            LoadData(name);
            this.Address = name.RefersToRange.GetAddressInfo();
        }
        
        public void SetErrorValue()
        {
            // Marks the variable with Excel's #VALUE! error; Save then writes it like any other
            // changed value.
            value = XlCVError.xlErrValue;
        }

        public void Save()
        {
            if (!Equals(value, originalValue))
            {
                logger.Debug($"Writing value '{value}' to variable '{this.name}'");
                // The write waits for the application to be ready, and originalValue changes only
                // inside that callback, so a pending or failed write leaves the value marked as
                // changed.
                NameObj.Application.WhenReady(() =>
                {
                    NameObj.RefersToRange.Value = value;
                    originalValue = value;
                });
            }
        }

        private void LoadData(Name name)
        {
            // Both fields start with the same value, so a freshly loaded variable has nothing to
            // save.
            originalValue =
            value = name.RefersToRange.Value;
            logger.Debug($"Loaded value '{value}' from variable '{name.Name}'");
        }

        public string Name => name;
        public Type Type => typeof(object);

        public object Value
        {
            get => value;
            set
            {
                // The object != test compares references, so an equal but separately boxed value
                // is still assigned; Save uses Equals to decide on writing.
                if (value != this.value)
                {
                    this.value = value;
                }
            }
        }
    }
}
