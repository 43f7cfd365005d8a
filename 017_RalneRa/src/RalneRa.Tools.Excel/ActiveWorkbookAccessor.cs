/*
 * Finds the workbook on each use rather than holding one. Every method forwards to the
 * IExcelAccessor with a delegate that reads ActiveWorkbook from the application object the
 * accessor supplies.
 */
namespace RalneRa.Tools.Excel;

using System;
using RalneRa.Apps.Contract;
using Excel = Microsoft.Office.Interop.Excel;

public class ActiveWorkbookAccessor : IWorkbookAccessor
{
	/// <summary>
	/// Read through excelAccessor.Application on every access, so two reads can give different
	/// workbooks if the active one changes.
	/// </summary>
	public Excel.Workbook Workbook => excelAccessor.Application.ActiveWorkbook;

	private readonly IExcelAccessor excelAccessor;

	public ActiveWorkbookAccessor(IExcelAccessor excelAccessor)
	{
		this.excelAccessor = excelAccessor;
	}

	public void Enqueue(Action<Excel.Workbook> action, bool runImmediatelyIfPossible)
	{
		excelAccessor.Enqueue(ap => action(ap.ActiveWorkbook), runImmediatelyIfPossible);
	}

	public T Eval<T>(Func<Excel.Workbook, T> func)
	{
		return excelAccessor.Eval(ap => func(ap.ActiveWorkbook));
	}

	public void Run(Action<Excel.Workbook> action)
	{
		excelAccessor.Run(ap => action(ap.ActiveWorkbook));
	}
}
