/*
 * Wires a connector add-in into a Unity container and binds its refresh and save actions to
 * keyboard shortcuts and context-menu entries. Start registers the local and remote data services,
 * query repository, UI, sync controller and VBA handler component as container singletons, then
 * runs the base start-up and reads the settings. Subclasses supply the concrete UI and remote data
 * store through two abstract factory methods, and may supply their own settings type. Shortcuts
 * are rebuilt from the settings each time they raise Updated, and each binding follows its
 * command's enabled state.
 */
using ExcelInternals;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Connectors.UI;
using RalneRa.Data;
using RalneRa.Tools;
using System.Collections.Generic;
using System.Windows.Input;
using Unity;
using Unity.Lifetime;
using Excel = Microsoft.Office.Interop.Excel;


namespace RalneRa.Connectors
{
    /// <summary>
    /// A general purpose connector app that know how to retrieve a collection of tables
    /// and push them into Excel as tables.
    /// 
    /// It also registers event handlers (unity components) for the two actions RefreshTables 
    /// and SaveTables.
    /// </summary>
    public abstract class ConnectorApp<T> : AppBase where T : IQueryDefinition
    {
        public ConnectorApp(IAppHost hostServices) : base(hostServices)
        {
        }

        public override void Start()
        {
            // Every registration here uses ContainerControlledLifetimeManager, so the container
            // builds one instance on first resolve and returns that same instance afterwards;
            // LocalDataService is built from the container's IExcelAccessor and ISyncRunner.
            Container.RegisterFactory<LocalDataService>(c =>
            {
                return new LocalDataService(
                    c.Resolve<IExcelAccessor>(), c.Resolve<ISyncRunner>()
                );
            }, new ContainerControlledLifetimeManager());
            Container.RegisterType<WorkbookQueryRepository<T>>(new ContainerControlledLifetimeManager());
            Container.RegisterType<WorkbookQueryRepository<T>>(new ContainerControlledLifetimeManager());
            // The UI and remote store come from the subclass factory methods, so the subclass
            // picks their concrete types while the container still keeps one instance of each.
            Container.RegisterFactory<ConnectorUI<T>>(c => CreateUIService(),
                new ContainerControlledLifetimeManager());
            Container.RegisterFactory
                    <IRemoteDataService<T>>(c => CreateRemoteDataStore(), new ContainerControlledLifetimeManager());
            Container.RegisterType<SyncController<T>>(new ContainerControlledLifetimeManager());
            Container.RegisterType<VbaHandlersComponent<T>>(new ContainerControlledLifetimeManager());
            
            // The registrations are made before base.Start, and the settings are read only after
            // it.
            base.Start();

            // The cast requires that the resolved ISettings is a ConnectorAppSettings, such as the
            // object CreateAppSettings returns; any other type throws InvalidCastException here.
            var settings = ((ConnectorAppSettings)Container.Resolve<ISettings>());
            InitializeShortcuts(settings);
            // Rebinding on every settings update lets changed key combinations take effect without
            // a restart.
            settings.Updated += (s, e) => {
                InitializeShortcuts(settings);
            };
        }

        protected abstract ConnectorUI<T> CreateUIService();

        protected abstract IRemoteDataService<T> CreateRemoteDataStore();

        public override IRibbon GetRibbon() => Container.Resolve<Ribbon<T>>();

        /// <summary>
        /// These hold the currently registered bindings so the next InitializeShortcuts call can
        /// unregister them.
        /// </summary>
        ShortcutBindingBase refreshBinding;
        ShortcutBindingBase saveBinding;

        /// <summary>
        /// Removes any earlier bindings and then registers new ones built from the settings. On the
        /// first call both fields are null, so nothing is removed. Without the removal, the key
        /// combinations from the old settings would stay active next to the new ones.
        /// </summary>
        private void InitializeShortcuts(ConnectorAppSettings settings)
        {
            var syncController = Container.Resolve<SyncController<T>>();
            var shortcutService = Container.Resolve<IShortcutService>();


            if (refreshBinding != null)
                shortcutService.UnregisterShortcut(refreshBinding);
            if (saveBinding != null)
                shortcutService.UnregisterShortcut(saveBinding);

            refreshBinding = new AsyncCommandShortcutBinding(
                settings.RefreshDataShortcut.Key,
                settings.RefreshDataShortcut.ModifierKeys,
                syncController.RefreshCommand);
            shortcutService.RegisterShortcut(refreshBinding);

            saveBinding = new AsyncCommandShortcutBinding(
                settings.SaveDataShortcut.Key,
                settings.SaveDataShortcut.ModifierKeys,
                syncController.SaveCommand);
            shortcutService.RegisterShortcut(saveBinding);
        }

        protected override IEnumerable<IComponent> CreateComponents()
        {
            yield return Container.Resolve<VbaHandlersComponent<T>>();
        }

        protected override IEnumerable<IContextMenuCommand> CreateContextMenuCommands()
        {
            var syncController = Container.Resolve<SyncController<T>>();
            var config = Container.Resolve<ProjectConfiguration>();

            // Both entries go into the "List Range Popup" menu under the project name, and they
            // reuse the same command objects as the shortcuts.
            yield return new WrapperCommand(syncController.SaveCommand, "Save", config.Name, new[] { "List Range Popup" }, 100, 3);
            yield return new WrapperCommand(syncController.RefreshCommand, "Refresh", config.Name, new[] { "List Range Popup" }, 100, 688);
        }

        /// <summary>
        /// Adapts an IAppCommand to the shortcut service and keeps IsEnabled in step with the
        /// command's Enabled flag through its Changed event.
        /// </summary>
        class AsyncCommandShortcutBinding : ShortcutBindingBase
        {
            public AsyncCommandShortcutBinding(Key key, ModifierKeys modifierKeys, IAppCommand command, string name = "")
            {
                Key = key;
                ModifierKeys = modifierKeys;
                Command = command;
                Name = name;
                // Copying the flag here makes the binding correct before the command raises any
                // Changed event.
                IsEnabled = Command.Enabled;
                command.Changed += Command_Changed;
            }

            private void Command_Changed(object sender, System.EventArgs e)
            {
                IsEnabled = Command.Enabled;
            }

            public override Key Key { get; }
            public override ModifierKeys ModifierKeys { get; }
            public IAppCommand Command { get; }
            public override string Name { get; }

            public override void Execute()
            {
                AsyncHelper.CaptureContext();
                Command.Execute();
            }
        }

        protected override Option<ISettings> CreateSettingsObject() => CreateAppSettings();
        /// <summary>
        /// Because Start casts the settings to ConnectorAppSettings, an override must return that
        /// type or a subclass of it.
        /// </summary>
        protected virtual ConnectorAppSettings CreateAppSettings() => new ConnectorAppSettings();
    }
}
