/*
 * Sets up a connector add-in. Start registers the connector's services in the container, runs the
 * base start-up, then binds the refresh and save keyboard shortcuts from the settings and rebinds
 * them whenever the settings raise Updated. Subclasses must supply the remote UI locator and the
 * list of remotes, and may replace the migration service and the settings object. The ribbon, the
 * components and the context-menu commands are all resolved from the same container, so they share
 * the singleton SyncController with the shortcuts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Connectors.UI;
using RalneRa.Connectors.UI.VM;
using RalneRa.Data;
using RalneRa.Tools;
using Syncfusion.Licensing;
using Unity;
using Unity.Lifetime;

namespace RalneRa.Connectors
{
    public abstract class ConnectorApp : AppBase
    {
        /// <summary>
        /// The current shortcut registrations, kept so InitializeShortcuts can unregister the old
        /// bindings before it registers new ones; both stay null until the first call.
        /// </summary>
        private ShortcutBindingBase refreshBinding;

        private ShortcutBindingBase saveBinding;

        public ConnectorApp(IAppHost hostServices) : base(hostServices)
        {
        }

        /// <summary>
        /// Every registration uses ContainerControlledLifetimeManager, so each type resolves to one
        /// shared instance for the life of the container.
        /// </summary>
        public override void Start()
        {
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            // LocalDataService is built by a factory that resolves its four dependencies from the
            // container on first resolve.
            base.Container.RegisterFactory<LocalDataService>(c => (object) new LocalDataService(c.Resolve<IExcelAccessor>(), c.Resolve<ISyncRunner>(), c.Resolve<TableDataCache>(), c.Resolve<INamedQueriesStore>()), new ContainerControlledLifetimeManager());
            base.Container.RegisterType<TableDataCache>(new ContainerControlledLifetimeManager());
            base.Container.RegisterType<IConnectionStore, LocalConnectionsStore>(new ContainerControlledLifetimeManager());
            base.Container.RegisterType<ConnectorRootVM>(new ContainerControlledLifetimeManager());
            base.Container.RegisterFactory<IRemoteUIServiceLocator>(CreateRemoteUIServiceLocator, new ContainerControlledLifetimeManager());
            base.Container.RegisterFactory<IMigrationService>(CreateMigrationService, new ContainerControlledLifetimeManager());
            // The known types list is built from the base class's entryAssembly.
            base.Container.RegisterFactory<KnownTypesList>(c => (object) new KnownTypesList(base.entryAssembly), new ContainerControlledLifetimeManager());
            base.Container.RegisterType<SyncController>(new ContainerControlledLifetimeManager());
            base.Container.RegisterType<VbaHandlersComponent>(new ContainerControlledLifetimeManager());
            base.Container.RegisterFactory<RemotesList>(c => (object) CreateProvidersList(), new ContainerControlledLifetimeManager());
            // Credentials are kept in the "Credentials" sub-store of the host's data store.
            base.Container.RegisterFactory<ICredentialsDataStore>(c => (object) new CredentialsDataStore(base.Host.DataStore.Sub("Credentials")), new ContainerControlledLifetimeManager());
            base.Container.RegisterType<IConnectorDialogService, ConnectorUI>(new ContainerControlledLifetimeManager());
            // The links repository is keyed by the project configuration name and is built on the
            // workbook data store getter.
            base.Container.RegisterFactory<IWorkbookLinksRepository>(delegate(IUnityContainer c)
            {
                WorkbookDataStoreGetter dataStoreGetter = c.Resolve<WorkbookDataStoreGetter>();
                return new WorkbookLinksRepository(dataStoreGetter, c.Resolve<ProjectConfiguration>().Name, c.Resolve<KnownTypesList>(), c.Resolve<IRalneRaLogger>());
            }, new ContainerControlledLifetimeManager());
            base.Container.RegisterType<INamedQueriesStore, WorkbookQueriesStore>(new ContainerControlledLifetimeManager());

            base.Start();
            
            // The cast throws InvalidCastException if the resolved ISettings is not a
            // ConnectorAppSettings or a subclass of it.
            ConnectorAppSettings settings = (ConnectorAppSettings)base.Container.Resolve<ISettings>();
            InitializeShortcuts(settings);
            // Each Updated event runs InitializeShortcuts again, which first removes the previous
            // bindings, so repeated updates replace the shortcuts instead of stacking them.
            settings.Updated +=  (s, e) => InitializeShortcuts(settings);
        }

        /// <summary>
        /// The default does nothing; a subclass may override it to supply another migration
        /// service.
        /// </summary>
        protected virtual IMigrationService CreateMigrationService(IUnityContainer container)
        {
            return new NopMigrationService();
        }

        protected abstract IRemoteUIServiceLocator CreateRemoteUIServiceLocator(IUnityContainer container);

        protected abstract RemotesList CreateProvidersList();

        public override IRibbon GetRibbon()
        {
            return base.Container.Resolve<Ribbon>();
        }

        /// <summary>
        /// The only component is the container's VbaHandlersComponent singleton.
        /// </summary>
        protected override IEnumerable<IComponent> CreateComponents()
        {
            yield return base.Container.Resolve<VbaHandlersComponent>();
        }

        /// <summary>
        /// All three "List Range Popup" items wrap commands of the singleton SyncController, which
        /// are the same command objects that the keyboard shortcuts bind to.
        /// </summary>
        protected override IEnumerable<IContextMenuCommand> CreateContextMenuCommands()
        {
            SyncController syncCommands = base.Container.Resolve<SyncController>(); 
            string appName = base.Container.Resolve<ProjectConfiguration>().Name;
            yield return new AppCtxCommandWrapper(syncCommands.SaveCommand, "Save", appName, new[] { "List Range Popup" }, 100, 3);
            yield return new AppCtxCommandWrapper(syncCommands.RefreshCommand, "Refresh", appName, new[] { "List Range Popup" }, 100, 688);
            yield return new AppCtxCommandWrapper(syncCommands.EditLinkCommand, "Edit query", appName, new[] { "List Range Popup" }, 100, 162);
        }

        /// <summary>
        /// Goes through CreateAppSettings so that a subclass can return a derived settings type
        /// while Start can still cast the result to ConnectorAppSettings.
        /// </summary>
        protected override Option<ISettings> CreateSettingsObject()
        {
            return CreateAppSettings();
        }

        protected virtual ConnectorAppSettings CreateAppSettings()
        {
            return new ConnectorAppSettings();
        }

        /// <summary>
        /// Example: on the first call both fields are null, so nothing is unregistered. If the
        /// refresh shortcut is later changed to Ctrl+Alt+R and Updated fires, the Ctrl+Shift+R
        /// binding is unregistered and a binding for Ctrl+Alt+R is registered in its place.
        /// </summary>
        private void InitializeShortcuts(ConnectorAppSettings settings)
        {
            SyncController sc = this.Container.Resolve<SyncController>();
            IShortcutService shortcutService = base.Container.Resolve<IShortcutService>();
            if (this.refreshBinding != null)
            {
                shortcutService.UnregisterShortcut(this.refreshBinding);
            }
            if (this.saveBinding != null)
            {
                shortcutService.UnregisterShortcut(this.saveBinding);
            }
            this.refreshBinding = new AsyncCommandShortcutBinding(settings.RefreshDataShortcut.Key, settings.RefreshDataShortcut.ModifierKeys, sc.RefreshCommand);
            shortcutService.RegisterShortcut(this.refreshBinding);
            this.saveBinding = new AsyncCommandShortcutBinding(settings.SaveDataShortcut.Key, settings.SaveDataShortcut.ModifierKeys, sc.SaveCommand);
            shortcutService.RegisterShortcut(this.saveBinding);
        }

        /// <summary>
        /// A shortcut binding that runs an IAppCommand. IsEnabled copies Command.Enabled when the
        /// binding is built and again each time the command raises Changed.
        /// </summary>
        private class AsyncCommandShortcutBinding : ShortcutBindingBase
        {
            public AsyncCommandShortcutBinding(Key key, ModifierKeys modifierKeys, IAppCommand command, string name = "")
            {
                this.Key = key;
                this.ModifierKeys = modifierKeys;
                this.Command = command;
                this.Name = name;
                this.IsEnabled = this.Command.Enabled;
                command.Changed += this.Command_Changed;
            }

            private void Command_Changed(object sender, EventArgs e)
            {
                this.IsEnabled = this.Command.Enabled;
            }

            public override Key Key { get; }

            public override ModifierKeys ModifierKeys { get; }

            public IAppCommand Command { get; }

            public override string Name { get; }

            public override void Execute()
            {
                AsyncHelper.CaptureContext();
                this.Command.Execute();
            }
        }
    }
}
