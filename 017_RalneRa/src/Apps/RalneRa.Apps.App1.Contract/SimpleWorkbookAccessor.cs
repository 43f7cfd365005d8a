/*
 * Binds one workbook, fixed at construction, to an ISyncRunner. Each method wraps the caller's
 * delegate in a parameterless closure that passes that workbook, then hands the closure to the
 * runner. Eval, EvalAsync, Run and RunAsync always pass true as the runner's second argument.
 * Enqueue forwards the caller's runImmediatelyIfPossible flag instead.
 */
namespace RalneRa.Apps.Contract;

using System;
using System.Threading;
using System.Threading.Tasks;
using Excel = Microsoft.Office.Interop.Excel;

public class SimpleWorkbookAccessor : IWorkbookAccessor
{
	private readonly ISyncRunner syncRunner;

	public Excel.Workbook Workbook { get; }

	/// <summary>
	/// expose the workbook functions async/sync methods,
	/// execute the action/functions with the workbook passed in the constructor
	/// </summary>
	public SimpleWorkbookAccessor(Excel.Workbook workbook, ISyncRunner syncRunner)
	{
		Workbook = workbook;
		this.syncRunner = syncRunner;
	}

	public void Enqueue(Action<Excel.Workbook> action, bool runImmediatelyIfPossible)
	{
		// Workbook is read only when the runner invokes the closure, but it is get-only and set
		// once, so the workbook is the same either way.
		syncRunner.Enqueue(() => action(Workbook), runImmediatelyIfPossible);
	}

	public T Eval<T>(Func<Excel.Workbook, T> func)
	{
		return syncRunner.Eval(() => func(Workbook), true);
	}

	public Task<T> EvalAsync<T>(
		Func<Excel.Workbook, T> func,
		CancellationToken cancellationToken)
	{
		return syncRunner.EvalAsync(() => func(Workbook), true);
	}

	public void Run(Action<Excel.Workbook> action)
	{
		syncRunner.Run(() => action(Workbook), true);
	}

	public Task RunAsync(
		Action<Excel.Workbook> action,
		CancellationToken cancellationToken)
	{
		return syncRunner.RunAsync(() => action(Workbook), true);
	}
}
