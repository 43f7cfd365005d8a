/*
 * Builds an app's dependency container from the host's services, then finds and creates the app's
 * settings, ribbon, keyboard shortcuts and context menu commands. The constructor registers
 * everything but starts nothing. Start checks the required runtime version and then wires
 * shortcuts, context menus and the ribbon before handing over to the base start. Window positions
 * and the settings object are tracked by one Tracker. That Tracker is created on first resolve and
 * shared through the tracker field. Stop persists through it, and so does the commit step of the
 * config UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Jot;
using RalneRa.Apps.Contract;
using Thingie.WPF.Controls.PropertiesEditor;
using System.Windows.Forms;
using System.Security.Authentication;
using System.Net;
using Jot.Storage;
using Unity;
using Unity.Lifetime;
using Unity.Injection;
using RalneRa.Authentication;
using RalneRa.Engines;
using RalneRa.Apps.Services;
using RalneRa.Tools;

namespace RalneRa.Apps
{
    public abstract class AppBase : ModuleBase, IApp
    {
        public IAppHost Host { get; }

        /// <summary>
        /// Stays null until Tracker is first resolved from the container, which is why Stop and the
        /// config commit reach it through ?.
        /// </summary>
        Tracker tracker;
        IRibbon ribbon;

        /// <summary>
        /// Registrations must come before CreateSettingsObject further down, because the settings
        /// object is created and tracked through this same container.
        /// </summary>
        public AppBase(IAppHost hostServices)
            : base(hostServices.Logger, hostServices.AssemblyLoader, hostServices.LicensingServiceProvider)
        {
            // Host services are registered as existing instances so app types can take them by
            // interface. The ContainerControlled types are built once per container and then
            // reused.
            Container
                .RegisterInstance(hostServices)
                .RegisterInstance<IRalneRaLogger>(hostServices.Logger)
                .RegisterInstance<IShortcutService>(hostServices.ShortcutService)
                .RegisterInstance<IContextMenuService>(hostServices.ContextMenuService)
                .RegisterInstance<IDialogService>(hostServices.DialogService)
                .RegisterInstance<IAssemblyLoader>(hostServices.AssemblyLoader)
                .RegisterInstance<ISyncRunner>(hostServices.SyncRunner)
                .RegisterInstance<IDataStore>(hostServices.DataStore)
                .RegisterInstance<IExcelAccessor>(hostServices.ExcelAccessor)
                .RegisterInstance<IWorkbookAccessor>(hostServices.WorkbookAccessor)
                .RegisterInstance<ILicensingServiceProvider>(hostServices.LicensingServiceProvider)
                .RegisterType<IDialogServiceExt, DialogServiceExt>(TypeLifetime.ContainerControlled)
                .RegisterType<CredentialsVault, QSCredentialsVault>(TypeLifetime.ContainerControlled)
                .RegisterType<CredentialsResolutionStrategy>(TypeLifetime.ContainerControlled)
                .RegisterType<ICredentialsResolutionStrategy, CredentialsResolutionStrategy>(TypeLifetime.ContainerControlled)
                .RegisterType<IEventHandlerHook, ProgressDialogEventHandlerHook>(TypeLifetime.ContainerControlled)
                .RegisterType<IStatusBarService, StatusBarService>(TypeLifetime.ContainerControlled);

            // The factory runs only on the first Resolve<Tracker>, and the ContainerControlled
            // lifetime makes every later resolve return that same Tracker.
            Container.RegisterFactory<Tracker>(c =>
            {
                tracker = new Tracker(new JotDataStore(hostServices.DataStore));

                tracker
                .Configure<Window>()
                .Id(w => $"{w.Name} ({Screen.AllScreens.Select(x => x.ToString()).Join(";").GetHashCode()})", null, true)
                .Properties(w => new
                {
                    w.Top,
                    w.Width,
                    w.Height,
                    w.Left,
                    w.WindowState
                })
                .PersistOn(nameof(Window.Closing))
                .StopTrackingOn(nameof(Window.Closing));

                return tracker;
            }, new ContainerControlledLifetimeManager());

            // Do runs only when a settings object was found, so apps without one never force the
            // Tracker to be created here.
            CreateSettingsObject()
                .Do(c =>
                {
                    Container.RegisterInstance(c);
                    Container.RegisterInstance(c.GetType(), c);
                    // Registering under both ISettings and the concrete type lets GetConfigUI and
                    // app code resolve the same instance. Track then applies stored values to it.
                    Container.Resolve<Tracker>().Track(c);
                });

            // Registering under the concrete type as well lets app classes depend on their own app
            // class and receive this instance.
            Container
                .RegisterInstance(this)
                .RegisterInstance(GetType(), this);

            Host = hostServices;

            // TLS 1.2 is OR-ed into the protocols already enabled, process-wide, rather than
            // replacing them.
            ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12;
        }

        public override void Start()
        {
            var appConfig = Container.Resolve<ProjectConfiguration>();
            
            // A MissingMemberException from the check shows the update dialog, and startup then
            // goes on. The NotSupportedException thrown for a too-old runtime is not caught, so it
            // leaves Start before any Init step or base.Start runs.
            try
            {
                TestRuntimeVersion(appConfig.Name, appConfig.MinRuntimeVersion);
            }
            catch (MissingMemberException)
            {
                var msg = $"App '{appConfig.Name}' requires a newer version of the RalneRa runtime ({appConfig.MinRuntimeVersion} or higher). Please download the latest version of the RalneRa runtime (or RalneRa Full) from www.product-site.example/downloads";
                Container.Resolve<IDialogService>().ShowError(msg, "RalneRa Runtime update required");
            }

            // Shortcuts, context menus and the ribbon are set up before base.Start.
            InitKeyboardShortcuts();
            InitContextMenus();
            InitRibbon();
            base.Start();
        }

        private void InitRibbon()
        {
            // Only the first IRibbon type found is created. With none, ribbon stays null and
            // GetRibbon returns null.
            ribbon = FindTypesInAssembly<IRibbon>()
                .FirstOptional()
                .Map(t => CreateAndRegisterInstance<IRibbon>(t))
                .Reduce(() => null);
        }

        private void TestRuntimeVersion(string appName, Version minRuntimeVersion)
        {
            // A null minimum skips the check. For example, a minimum of 2.3 against a host at 2.1
            // shows the error dialog and then throws.
            if (minRuntimeVersion != null && minRuntimeVersion > Host.Version)
            {
                var msg = $"App '{appName}' requires a newer version of the RalneRa runtime ({minRuntimeVersion} or higher, current version is {Host.Version}). Please download the latest version of the RalneRa runtime (or RalneRa Full) from www.product-site.example/downloads";
                Container.Resolve<IDialogService>().ShowError(msg, "RalneRa Runtime update required");
                throw new NotSupportedException(msg);
            }
        }

        public override void Stop()
        {
            // Persist failures are only logged, so base.Stop still runs.
            try
            {
                tracker?.PersistAll();
            }
            catch (Exception e)
            {
                Host.Logger.Error("Failed to persist settings", e);
            }
            base.Stop();
        }

        protected virtual Option<ISettings> CreateSettingsObject()
        {
            // SingleOptional decides what happens when zero or several ISettings types exist.
            return FindTypesInAssembly<ISettings>()
                .Select(t => CreateAndRegisterInstance<ISettings>(t))
                .SingleOptional();
        }

        protected virtual ConfigUI GetConfigUI(ISettings settingsObject)
        {
            // With AutoCommit off, edits stay in the editor until the commit callback below runs.
            var uc = new PropertiesEditorUC
            {
                Target = settingsObject,
                AutoCommit = false
            };
            // The commit runs in order: editor values go into the object, the object is told it
            // changed, then it is saved if a Tracker exists.
            return new ConfigUI(uc, () =>
            {
                uc.Commit();
                settingsObject.OnUpdated();
                tracker?.Persist(settingsObject);
            });
        }

        public ConfigUI GetConfigUI()
        {
            // Returns null when the app registered no settings object.
            if (!Container.IsRegistered<ISettings>())
                return null;

            var settingsObject = Container.Resolve<ISettings>();

            return GetConfigUI(settingsObject);
        }

        private void InitKeyboardShortcuts()
        {
            var scService = Container.Resolve<IShortcutService>();

            // Each ShortcutBindingBase type found is instantiated, registered in the container and
            // handed to the shortcut service.
            FindTypesInAssembly<ShortcutBindingBase>()
                .Select(t => CreateAndRegisterInstance<ShortcutBindingBase>(t))
                .ForEach(scService.RegisterShortcut);
        }

        protected void InitContextMenus()
        {
            var ctxMenuService = Container.Resolve<IContextMenuService>();
            // Commands are wrapped to run through the host's SyncRunner and sorted by Order before
            // grouping. GroupBy keeps that order both within and between groups.
            CreateContextMenuCommands()
                .Select(c => new SyncContextMenuCommandWrapper(c, Host.SyncRunner))
                .OrderBy(c => c.Order)
                .GroupBy(c => c.Category)
                .ForEach(g =>
                {
                    // Commands with no category go straight onto the menu.
                    if (string.IsNullOrEmpty(g.Key))
                    {
                        g.ForEach(cmd => ctxMenuService.AddCommand(cmd));
                    }
                    else
                    {
                        if (g.Any())
                        {
                            // A named category becomes one container command labelled with the
                            // category, holding that group's commands in order.
                            var mainContainerContextCommand = new ContainerContextCommand(
                                g.Key,
                                g.Select(cmd => new SyncContextMenuCommandWrapper(cmd, Host.SyncRunner)).AsReadonly());
                            ctxMenuService.AddCommand(new SyncContextMenuCommandWrapper(mainContainerContextCommand, Host.SyncRunner));
                        }
                    }
                });
        }

        /// <summary>
        /// By default, each IContextMenuCommand type found is instantiated and registered.
        /// Overrides can supply a different set.
        /// </summary>
        protected virtual IEnumerable<IContextMenuCommand> CreateContextMenuCommands() =>
            FindTypesInAssembly<IContextMenuCommand>()
                .Select(t => CreateAndRegisterInstance<IContextMenuCommand>(t));

        public virtual IRibbon GetRibbon()
        {
            return ribbon;
        }
    }
}
