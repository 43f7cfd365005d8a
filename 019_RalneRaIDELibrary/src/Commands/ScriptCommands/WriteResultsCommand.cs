/*
 * Writes the active script's result data into the selected Excel range and is enabled only when a
 * result with data exists. The data is read before any Excel work starts. A local function does
 * the writing when the Excel accessor runs it with the application object.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.IDE.Library.Resources;
using RalneRa.Model;
using RalneRa.Tools.Excel;

namespace RalneRa.UI.Main.Commands.ScriptCommands
{
    internal class WriteResultsCommand : ScriptCommand
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly IDialogService dialogService;

        public override Uri ImageUri => ResourcesHelperIDE.RibbonWriteResultsUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_WriteResults_16;
        public override string Text => "Write results";
        public override string ScreenTip => "Write script results";
        public override string SuperTip => "Writes the script results into the selected table. If the selected cell does not belong to an Excel table, this will create a new table located at the selected cell.";

        public WriteResultsCommand(Workspace2 workspace, IExcelAccessor excelAccessor, IDialogService dialogService) :
            base(workspace, dialogService)
        {
            this.excelAccessor = excelAccessor;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// The null-conditional on Result means a script that has not produced a result disables
        /// the command instead of throwing.
        /// </summary>
        public override bool CanExecute() { return ActiveScriptDocument.Result?.Data != null; }
        protected override Task DoExecuteAsync()
        {
            var result = ActiveScriptDocument.Result.Data;

            void addTable(Application app)
            {
                var selectedRange = app.GetSelectedRange();
                // If there is no selected range, nothing is written and no error is shown.
                if (selectedRange != null)
                {
                    try
                    {
                        var listObject = selectedRange.ListObject;
                        // A selection inside an existing table updates that table. Otherwise a new
                        // table is written at the selection.
                        if (listObject != null)
                            listObject.UpdateData(result);
                        else
                            selectedRange.WriteTable(result);
                    }
                    catch (Exception ex)
                    {
                        // Errors from writing are shown in a dialog and not passed on. The
                        // command's task is completed either way.
                        dialogService.ShowError(ex, "Failed to write table");
                    }
                }
            }

            excelAccessor.Run(addTable);
            return Task.CompletedTask;
        }
    }
}
