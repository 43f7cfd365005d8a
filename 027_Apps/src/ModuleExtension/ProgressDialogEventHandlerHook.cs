/*
 * Calls an event handler method on a bindable target by reflection and passes it the single event
 * parameter. If the handler's last parameter is an IProgressObserver, the handler must return a
 * Task; it then gets a cancelable progress dialog in that slot, and the dialog is disposed after
 * the awaited call ends. Exceptions are logged, not rethrown.
 */
using RalneRa.Apps.Contract;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RalneRa.Apps
{
	class ProgressDialogEventHandlerHook : IEventHandlerHook
	{
		readonly IDialogService dialogService;
		readonly IRalneRaLogger logger;

		public ProgressDialogEventHandlerHook(IDialogService dialogService, IRalneRaLogger logger)
		{
			this.dialogService = dialogService;
			this.logger = logger;
		}

		/// <summary>
		/// Callers cannot await this async void method, so every failure, including one raised
		/// after the await, is caught and logged here.
		/// </summary>
		public async void Process(MethodInfo methodInfo, IBindable target, object parameter)
		{
			var methodParams = methodInfo.GetParameters();
			var arguments = new[] { parameter };


			try
			{
				// With no parameters the event parameter is dropped.
				if (methodParams.Length == 0)
				{
					methodInfo.Invoke(target, null);
					return;
				}
				var lastParam = methodParams.Last();
				var lastParamType = lastParam.ParameterType;
				if (lastParamType == typeof(IProgressObserver))
				{
					if (methodInfo.ReturnType != typeof(Task))
						throw new System.InvalidOperationException("Event handlers that accept a progress report object must be asynchronous (return a Task).");

					using (var report = dialogService.OpenProgressDialog(ProgressDialogMode.Cancelable))
					{
						// The argument array keeps the first count-1 items of the one-item array
						// and then adds the dialog. For (object, IProgressObserver) that gives
						// [parameter, report]. For (IProgressObserver) alone it gives [report].
						await (Task)methodInfo.Invoke(target, arguments.Take(methodParams.Count() - 1).Append(report).ToArray());
						return;
					}
				}
				methodInfo.Invoke(target, arguments.Take(methodParams.Count()).ToArray());
			}
			catch (TargetInvocationException tex)
			{
				// Reflection wraps the handler's own exception, so the inner one is logged. A
				// fault in the awaited Task is not wrapped and goes to the general catch.
				logger.Error("An error occurend while running handler method " + methodInfo.Name + ".", tex.InnerException);
			}
			catch (Exception ex)
			{
				logger.Error("An error occurend while running handler method " + methodInfo.Name + ".", ex);
			}
		}
	}

	public class AppLicensingInfo
	{
		public string Title { get; set; }
		public string LogoImage { get; set; }
		public Guid ProductId { get; set; }
		public string PublicSignatureKey { get; set; }
		public string BuyUri { get; set; }
		public string GenerateTrialKeyUri { get; set; }
		public string GenerateCommunityKeyUri { get; set; }
	}
}
