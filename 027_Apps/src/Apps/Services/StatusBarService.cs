/*
 * Writes progress bars, plain messages and a reset to Excel's status bar, each through the
 * accessor's Run callback on the application object.
 */
namespace RalneRa.Apps.Services
{
    using RalneRa.Apps.Contract;
    using Excel = Microsoft.Office.Interop.Excel;

    public class StatusBarService : IStatusBarService
    {
        private readonly IExcelAccessor excelAccessor;

        public StatusBarService(IExcelAccessor excelAccessor)
        {
            this.excelAccessor = excelAccessor;
        }

        public void ReportProgress(string operationName, int totalItems, int currentItem, string currentItemName = null)
        {
            // Draws a 50-character bar. With totalItems 8 and currentItem 3, barUnit is 6.25,
            // giving 18 pipes and 32 dots. The percentage uses integer division: 300 / 8 = 37.
            var barUnit = 50.0 / totalItems;
            var currentBars = (int)(barUnit * currentItem);
            this.excelAccessor.Run(
                a => { 
                    var text = $"{operationName ?? "Processing"} [{new string('|', currentBars).PadRight(50, '.')}] {100 * currentItem / totalItems}% Complete";
                    if(!string.IsNullOrEmpty(currentItemName)) 
                        text += " (" + currentItemName + ")";
                    a.StatusBar = text; 
                });
        }

        /// <summary>
        /// Assigning false gives the status bar back to Excel's own default text.
        /// </summary>
        public void ReportComplete() => this.excelAccessor.Run(a => a.StatusBar = false);

        public void ReportMessage(string message) => this.excelAccessor.Run(a => a.StatusBar = message);
	}
}
