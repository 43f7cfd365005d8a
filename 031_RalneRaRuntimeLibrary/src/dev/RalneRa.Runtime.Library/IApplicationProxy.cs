namespace RalneRa.Runtime.Library {
	using RalneRa.Apps.Contract;
	using RalneRa.Runtime.Client;
	using System;
	using System.IO;


	/// <summary>
	/// Interface for the RalneRa API that is used by the Excel host. The implementing class is the System.AddIn Host Adapter.
	/// </summary>
	[Obsolete("Use ApplicationProxy directly, no polymorphism needed")]
	public interface IApplicationProxy {
		void InitializeProxy(IntPtr excelHwnd, string hostName, Version hostVersion, Rid rootFolder,
			string settingsFolderPath, ApplicationManifest manifest,
			IDataStore dataStore, IRalneRaLogger logger, IShortcutService shortcutService,
			IContextMenuService contextMenuService,
			IDialogService dialogService,
			IExcelEventsDispatcher excelEventsDispatcher,
			ILicensingService licensingService);

		/// <summary>
		/// Calls the function by name. It will look for a function marked with [UserFunction] where the function's containing type has the name containingTypeName.
		/// </summary>
		/// <param name="containingTypeName">The containing type name. Used to lookup the function documentation</param>
		/// <param name="functionName">The name of the function to call</param>
		/// <param name="arguments">The list of parameters to pass to the function. Must match (in order) the function method signature</param>
		object CallFunction(string containingTypeName, string functionName, object[] arguments);

		void CallAsyncFunction(string containingTypeName, string functionName, object[] arguments,
			IAsyncCallObserver observer);

		IObservable<object> CallObservableFunction(string containingTypeName, string functionName,
			object[] arguments, IExcelDnaObservableAdapter observer);

		void SendEvent(EventData applicationEvent);
		void Unload();
		/// <summary>
		/// Starts the unload process and eventually calls AppService.Unload
		/// </summary>
		void StartUnload();

		/// <returns>Whether the result was successful</returns>
		bool TryGetConfig(out CustomControlConfig config);

		bool TryGetRibbon(out RibbonProxy app);

		Stream GetResourceStream(string resourceName);
		void Start();
	}
}
