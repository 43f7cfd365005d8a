/*
 * Builds a per-module Unity container around the module's own assembly and runs the module's
 * lifecycle and function calls through it. The constructor registers shared services, project
 * configuration read from an embedded resource, an optional licensing service, workbook event
 * sources and a data context built on first resolve. Start resolves and registers the exported
 * concrete component types, starts data binding in the background when a binder and data context
 * types exist, and then initialises the components. CallFunction looks up a method by type and
 * name, runs it through the function hook, and converts what it returns into array or scalar
 * values. Stop disposes the disposables that the container built and tracked.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using RalneRa.Data.Context;
using System.Threading;
using System.Runtime.Remoting;
using Unity;
using Unity.Builder;
using Unity.Extension;
using Unity.Lifetime;
using Unity.Strategies;

namespace RalneRa.Apps
{
	public abstract class ModuleBase : IModule
	{
		/// <summary>
		/// Static, so it is shared by every module instance; HandleEvent sends it through this
		/// module's own EventAggregator.
		/// </summary>
		public static Event<EventData> ModuleEvent = new Event<EventData>(nameof(ModuleEvent));
		protected readonly Assembly entryAssembly;
		/// <summary>
		/// Kept so that Stop can dispose everything this extension recorded.
		/// </summary>
		DisposablesTrackingExtensions disposableTrackingExt;
		/// <summary>
		/// Set once in the constructor. Start needs it to be true, along with a binder, before it
		/// starts binding initialisation.
		/// </summary>
		bool hasDataContext;
		BindingExtension bindingExtension;

		protected IUnityContainer Container { get; }
		/// <summary>
		/// This virtual property is read by the base constructor. An override must therefore not
		/// depend on fields that the derived constructor body assigns.
		/// </summary>
		protected virtual IFunctionHook FunctionHook { get; } = new CacheFunctionHook();
		
		public ModuleBase(IRalneRaLogger logger, IAssemblyLoader appAssemblyLoader, ILicensingServiceProvider hostLicensingServiceProvider)
		{
			entryAssembly = GetType().Assembly;
			Container = new UnityContainer();
			Container.AddExtension(new Diagnostic());
			Container.AddExtension(disposableTrackingExt = new DisposablesTrackingExtensions());
			Container.RegisterInstance<IUnityContainer>(Container);
			// The container-controlled lifetime gives one aggregator per container, so HandleEvent
			// and any subscribers share it.
			Container.RegisterType<EventAggregator>(new ContainerControlledLifetimeManager());

			Container.RegisterInstance<IFunctionHook>(FunctionHook);
			// Also registered under its concrete type, so the cache hook can be resolved directly.
			if (FunctionHook is CacheFunctionHook chf)
				Container.RegisterInstance<CacheFunctionHook>(chf);
					
			Container.RegisterFactory<ResourceReader>(c => new ResourceReader(entryAssembly), new ContainerControlledLifetimeManager());


			Container.RegisterFactory<ProjectConfiguration>(c =>
			{
				// If no resource has this name, GetManifestResourceStream returns null and the
				// StreamReader constructor throws.
				using (var resourceStream = new System.IO.StreamReader(entryAssembly.GetManifestResourceStream(ProjectConfiguration.ConfigFileName)))
				{
					return ProjectConfiguration.FromJsonString(resourceStream.ReadToEnd());
				}
			}, new ContainerControlledLifetimeManager());

			// The configuration is resolved eagerly here, so a missing or malformed config fails
			// module construction. The singleton lifetime means the factory runs only once.
			var projectConfig = Container.Resolve<ProjectConfiguration>();
			if (projectConfig.LicensingInfo != null)
			{
				Container.RegisterFactory<ILicensingService>(c =>
				{
					byte[] img;
					// A missing or unreadable logo does not stop licensing; the service is created
					// with a null image instead.
					try { img = Container.Resolve<ResourceReader>().ReadAsBytes(projectConfig.LicensingInfo.LogoImage); }
					catch { img = null; }

					var licensingService = hostLicensingServiceProvider.Create(
							projectConfig.LicensingInfo.ProductId,
							projectConfig.LicensingInfo.PublicSignatureKey,
							projectConfig.LicensingInfo.Title,
							img,
							projectConfig.LicensingInfo.BuyUri,
							projectConfig.LicensingInfo.GenerateTrialKeyUri,
							projectConfig.LicensingInfo.GenerateCommunityKeyUri);
					return new Services.DebouncedLicensingServiceDecorator(licensingService);
				}, new ContainerControlledLifetimeManager());
			}

			Container.RegisterFactory<Engines.ConnectionStringsDictionary>(c => c.Resolve<ProjectConfiguration>().ConnectionStrings, new ContainerControlledLifetimeManager());
			Container.RegisterFactory<Data.IWorkbookDataEventsSource>(c =>
			{
				var wbAccessor = c.Resolve<IWorkbookAccessor>();
				// Resolving this source requires IWorkbookAccessor to be registered in the
				// container. The basic change source is wrapped in a debounced one that shares the
				// same accessor.
				return new Data.DebouncedWorkbookEventsSource(wbAccessor, new Data.BasicWorkbookChangedDataEventsSource(wbAccessor));
			}, new ContainerControlledLifetimeManager());

			var types = Container.Resolve<ProjectConfiguration>().DataContextTypes;
			// Both a null list and an empty list give false.
			hasDataContext = types?.Any() == true;
			Container.RegisterFactory<IDataContext>(c =>
			{
				try
				{
					// Each configured data context type is resolved from the container through
					// this callback.
					return new Data.Context.ProjectDataContext(types, appAssemblyLoader,
						t => (IDataContext)c.Resolve(t));
				}
				catch (Exception ex)
				{
					// Log errors to make it easier to debug
					logger.Error("Failed to create or initialize data context", ex);
					throw;
				}
			}, new ContainerControlledLifetimeManager());


			// Added after all registrations. Start reads its ComponentBinder.
			Container.AddExtension(bindingExtension = new BindingExtension());

			// Forwards every debug item to the info log and writes "{null}" for a null item.
			DebugHelpers.LogItemArrived += (object e) => logger.Info(e == null ? "{null}" : e.ToString());
		}

		public IEnumerable<IComponent> Components { get; private set; }

		/// <summary>
		/// Throws unless exactly one component is of type T. Components is null until Start has
		/// run.
		/// </summary>
		public T GetComponent<T>() where T : IComponent => Components.OfType<T>().Single();

		public virtual void Start()
		{
			// ToList makes sure each component is created only once, even though Components is
			// enumerated several times.
			Components = CreateComponents().ToList();

			if (bindingExtension.ComponentBinder != null && hasDataContext)
			{
				AsyncHelper.CaptureContext();
				// This is async void, so Start does not wait for it. Components are initialised
				// while the bound data is still loading.
				InitializeBindings(bindingExtension.ComponentBinder);
			}

			Components.ForEach(c => c.Initialize());
		}

		/// <summary>
		/// Shows a cancelable progress dialog and builds the singleton data context before loading
		/// bound data. Only failures from InitializeDataAsync are caught and logged; the dialog is
		/// disposed either way.
		/// </summary>
		private async void InitializeBindings(ComponentBinder componentBinder)
		{
			var dialogService = Container.Resolve<IDialogService>();
			var logger = Container.Resolve<IRalneRaLogger>();
			using (var progress = dialogService.OpenProgressDialog(ProgressDialogMode.Cancelable))
			{
				progress.CurrentOperation = "Inializing data bindings...";
				Container.Resolve<Data.IDataContext>();
				try
				{
					await componentBinder.InitializeDataAsync(progress.CancellationToken);
				}
				catch (Exception ex)
				{
					logger.Error("Failed to intialize bound data!", ex);
				}
			}
		}

		/// <summary>
		/// Each type is built by the container and then registered as an instance. Later resolves
		/// of that type return the same object.
		/// </summary>
		protected virtual IEnumerable<IComponent> CreateComponents() =>
			FindTypesInAssembly<IComponent>(true)
				.Where(t => !t.IsAbstract)
				.Select(CreateAndRegisterInstance<IComponent>)
				.ToList();

		public virtual void Stop()
		{
			disposableTrackingExt.Dispose();
		}

		public object CallFunction(string typeName, string functionName, object[] arguments)
		{
			Type type = FindType(typeName);
			// GetMethod(string) finds only public methods and throws AmbiguousMatchException on
			// overloads. FindType returns null for an unknown type name.
			MethodInfo mi = type.GetMethod(functionName);

			// Does the real call. Instance methods run on a container-cached object of the
			// declaring type, and the result goes through ProcessReturnValue.
			Func<MethodInfo, object[], object> targetFunc = (mi2, arg2) =>
			{
				// Get class/module instance for UDF
				object target = mi.IsStatic ? null : GetFunctionClassInstance(mi.DeclaringType);

				object result = mi.Invoke(target, arguments);
				return ProcessReturnValue(result);
			};
			// The passthrough hook is used when an override makes FunctionHook null.
			return (FunctionHook ?? fallbackFunctionHook).Call(mi, arguments, targetFunc);
		}

		private object GetFunctionClassInstance(Type t)
		{
			// Registered as a singleton on first use, so every later function call on this type
			// shares the same instance and its state.
			if (!Container.IsRegistered(t))
				Container.RegisterType(t, new ContainerControlledLifetimeManager());
			return Container.Resolve(t);
		}

		/// <summary>
		/// Tasks and value streams are wrapped so that the conversion is applied to their eventual
		/// values rather than to the wrapper.
		/// </summary>
		private static object ProcessReturnValue(object result)
		{
			if (result is Task t)
				return WrapTask(t);

			if (result is IValueStream str)
				return WrapValueStream(str);

			if (result != null && result.GetType().IsGenericType && result.GetType().GetGenericTypeDefinition() == typeof(IObservable<>))
				throw new NotImplementedException("Returning IObservable directly is not yet supported! Use observable.ToValueStream() instead.");

			return ProcessReturnValueRaw(result);
		}

		/// <summary>
		/// Converts a raw value into array or scalar form. For example, int[]{1,2,3} becomes
		/// object[3] with each item converted, and any empty array becomes string.Empty. A
		/// List&lt;Person&gt; becomes a 2-D table. A List&lt;int&gt;, or a string
		/// (IEnumerable&lt;char&gt;), falls through to the scalar conversion because the element
		/// type is primitive.
		/// </summary>
		private static object ProcessReturnValueRaw(object result)
		{
			if (result is ITabular tabular)
				return tabular.ToExcelValues2DArray();
			else if (result is Array arr && arr.Rank == 1)
			{
				if (arr.Length == 0)
					return string.Empty;
				return arr.OfType<object>().Select(x => TypeExtenstions.ToExcelFriendlyValueRaw(x)).ToArray();
			}
			else if (result is Array arr2 && arr2.Rank == 2)
			{
				if (arr2.Length == 0)
					return string.Empty;
				// Handles non-zero lower bounds. A 2x3 array based at (1,1) is read at (i+1, j+1)
				// into a zero-based object[2,3].
				var lowerBound0 = arr2.GetLowerBound(0);
				var lowerBound1 = arr2.GetLowerBound(1);
				var val = new object[arr2.GetLength(0), arr2.GetLength(1)];
				for (int i = 0; i < arr2.GetLength(0); i++)
					for (int j = 0; j < arr2.GetLength(1); j++)
					{
						var item = arr2.GetValue(i + lowerBound0, j + lowerBound1);
						val[i, j] = TypeExtenstions.ToExcelFriendlyValueRaw(item);
					}
				return val;
			}
			else if (result != null)
			{
				// Uses the first IEnumerable<> interface that GetInterfaces returns. For a type
				// implementing several of them, that order is not guaranteed.
				var iEnumTypes = (result.GetType() as Type).GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>)) as Type;
				if (iEnumTypes != null)
				{
					var type = iEnumTypes.GetGenericArguments().Single();
					var isBasic = type.IsPrimitive || type == typeof(decimal);
					if (!isBasic)
						return TabularBuilder.Instance.From(result).ToExcelValues2DArray();
				}
			}
			return TypeExtenstions.ToExcelFriendlyValueRaw(result);
		}

		static PassthroughFunctionHook fallbackFunctionHook = new PassthroughFunctionHook();


		/// <summary>
		/// Awaiting rethrows any fault from the task. The Task's static type has no Result, so it
		/// is read by reflection. Non-generic tasks and void-result tasks are both converted as
		/// null.
		/// </summary>
		private async static Task<object> WrapTask(Task t)
		{
			await t;
			var resultProperty = t.GetType().GetProperty("Result");
			if (resultProperty == null || resultProperty.PropertyType.FullName == "System.Threading.Tasks.VoidTaskResult")
				return ProcessReturnValueRaw(null);
			return ProcessReturnValueRaw(resultProperty.GetValue(t));
		}

		/// <summary>
		/// Each emitted value gets only the raw conversion, so a value that is itself a task or
		/// stream is not unwrapped.
		/// </summary>
		private static IValueStream WrapValueStream(IValueStream str)
		{
			// process each value
			return str.Map(ProcessReturnValueRaw);
		}

		protected Type FindType(string name) => entryAssembly.GetType(name);

		/// <summary>
		/// IsPublic is false for nested types, so public nested types are excluded when
		/// instantiatableOnly is true. With false, interfaces and abstract types are kept.
		/// </summary>
		protected IEnumerable<Type> FindTypesInAssembly<TBase>(bool instantiatableOnly = true)
		{
			var fl = entryAssembly.ExportedTypes.Where(t => typeof(TBase).IsAssignableFrom(t));
			if (instantiatableOnly)
				fl = fl.Where(t => !t.IsAbstract)
						.Where(t => !t.IsInterface)
						.Where(t => t.IsPublic);
			return fl;
		}

		protected T CreateAndRegisterInstance<T>(Type t)
		{
			var instance = (T)Container.Resolve(t);
			// Registered under its runtime type, so later resolves of that exact type return this
			// instance.
			Container.RegisterInstance(instance.GetType(), instance);
			return instance;
		}

		public void HandleEvent(EventData eventData) => Container.Resolve<EventAggregator>().Send(ModuleEvent, eventData);

		/// <summary>
		/// Records every IDisposable built at the creation stage so that Dispose can release them
		/// in creation order.
		/// </summary>
		internal sealed class DisposablesTrackingExtensions : UnityContainerExtension, IDisposable
		{
			List<IDisposable> disposables = new List<IDisposable>();

			protected override void Initialize()
			{
				Context.Strategies.Add(new BindingStrategy(disposables), UnityBuildStage.Creation);
			}

			public void Dispose()
			{
				disposables.ForEach(d => d.Dispose());
			}

			class BindingStrategy : BuilderStrategy
			{
				readonly List<IDisposable> disposables;

				public BindingStrategy(List<IDisposable> disposables)
				{
					this.disposables = disposables;
				}

				public override void PostBuildUp(ref BuilderContext context)
				{
					base.PostBuildUp(ref context);
					// Transparent proxies are not tracked.
					if (context.Existing is IDisposable disposable && !RemotingServices.IsTransparentProxy(context.Existing))
						disposables.Add(disposable);
				}
			}
		}
	}
}
