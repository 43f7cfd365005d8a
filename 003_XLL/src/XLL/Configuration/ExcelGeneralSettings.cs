/*
 * Holds user-editable Excel settings for the properties editor, and RtdInterval reads and writes
 * Excel's RTD throttle interval directly through IExcelAccessor, with no local copy.
 */
using RalneRa.Apps.Contract;
using System.ComponentModel;
using Thingie.WPF;
using Thingie.WPF.Controls.PropertiesEditor;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.XLL.Configuration
{
    internal class ExcelGeneralSettings
    {
        private readonly IExcelAccessor excelAccessor;

        /// <summary>
        /// The editor lists this value under the RTD category and bounds it to 0 through 20000 ms.
        /// </summary>
        [Editable]
        [Range(0, 20000, true, true)]
        [Thingie.WPF.Attributes.Category("RTD")]
        [Description("Time (in ms) between updates. This is a global setting that affects all RTD (streaming) functions. A lower value will mean functions can update more frequently, but setting this too low could result in an unresponsive user interface when you have slow functions that update aggressively. Default value is 2000.")]
        public int RtdInterval
        {
            // Each read asks Excel again, and nothing is cached here.
            get => excelAccessor.Eval(a => a.RTD.ThrottleInterval);
            set => excelAccessor.Run(a => a.RTD.ThrottleInterval = value);
        }


        public ExcelGeneralSettings(IExcelAccessor excelAccessor)
        {
            this.excelAccessor = excelAccessor;
        }
    }
}
