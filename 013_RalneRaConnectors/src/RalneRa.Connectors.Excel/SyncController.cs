/*
 * Builds the sync commands a host UI binds to, each backed by methods on the root view model. Each
 * command takes the action to run and one predicate that it uses for both visibility and
 * enablement. When the view model raises UpdateRequired, every registered command raises Changed
 * so that listeners re-read Visible and Enabled. Manage is not registered for refresh, and its
 * predicates always return true.
 */
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Connectors.UI.VM;
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.Connectors
{
    internal class SyncController
    {

        public SyncController(ConnectorRootVM syncService, IRalneRaLogger logger)
        {

            syncService.UpdateRequired += UpdateCommands;
            var commands = new List<ControllerCommand>();
            // Registers each command in the refresh list and returns it typed as IAppCommand, so
            // each command is built and registered in one expression.
            var create = new Func<ControllerCommand, IAppCommand>(c => { commands.Add(c); return c; });
            ManageCommand = new ControllerCommand(syncService.ShowManageUI, () => true, () => true);
            // Migrate is visible and enabled only while the view model reports detected legacy
            // data, that is, while its description is non-null.
            MigrateCommand = create(new ControllerCommand(syncService.Migrate, () => syncService.DetectedLegacyDataDescription != null, () => syncService.DetectedLegacyDataDescription != null));
            GotoCommand = create(new ControllerCommand(syncService.GotoSelectedRemoteTable, syncService.CanGotoSelectedRemoteTable, syncService.CanGotoSelectedRemoteTable));
            PullCommand = create(new ControllerCommand(syncService.PullDataAsNewTable, syncService.CanPullDataAsNewTable, syncService.CanPullDataAsNewTable));
            PushCommand = create(new ControllerCommand(syncService.PushTableAsNewData, syncService.CanPushTableAsNewData, syncService.CanPushTableAsNewData));
            EditLinkCommand = create(new ControllerCommand(syncService.EditCurrentTableLink, syncService.CanEditCurrentTableLink, syncService.CanEditCurrentTableLink));
            RefreshCommand = create(new ControllerCommand(syncService.RefreshCurrentTableData, syncService.CanPullCurrentTableData, syncService.CanPullCurrentTableData));
            SaveCommand = create(new ControllerCommand(syncService.SaveCurrentTableData, syncService.CanPushCurrentTableData, syncService.CanPushCurrentTableData));
            RefreshMultipleCommand = create(new ControllerCommand(syncService.RefreshMultipleLinkedTables, syncService.HasLinks, syncService.HasLinks));
            SaveMultipleCommand = create(new ControllerCommand(syncService.SaveMultipleLinkedTables, syncService.HasLinks, syncService.HasLinks));
            this.commands = commands.ToArray();
            this.logger = logger;
        }

        private readonly IRalneRaLogger logger;
        private IEnumerable<ControllerCommand> commands;

        private void UpdateCommands(object sender, EventArgs e)
        {
            this.logger.Trace("Refreshing commands...");
            // Visible and Enabled run their predicates on every read, so raising Changed is
            // enough; nothing is cached that would need recomputing here.
            commands.ForEach(c => c.FireChanged());
        }

        public IAppCommand EditLinkCommand { get; }
        public IAppCommand MigrateCommand { get; }
        public IAppCommand GotoCommand { get; }
        public IAppCommand PullCommand { get; }
        public IAppCommand PushCommand { get; }
        public IAppCommand RefreshCommand { get; }
        public IAppCommand SaveCommand { get; }
        public IAppCommand ManageCommand { get; }
        public IAppCommand SaveMultipleCommand { get; }
        public IAppCommand RefreshMultipleCommand { get; }

        /// <summary>
        /// Builds an IAppCommand from three delegates. Visible and Enabled evaluate their delegate
        /// on each read, so a read always gives the current value, but listeners only know to
        /// re-read when Changed is raised.
        /// </summary>
        class ControllerCommand : IAppCommand
        {
            private readonly Action executeAsyncAction;
            private readonly Func<bool> isVisible;
            private readonly Func<bool> isEnabled;

            public event EventHandler Changed;

            public bool Visible => isVisible();

            public bool Enabled => isEnabled();

            /// <summary>
            /// Called from UpdateCommands; if there are no subscribers, the null-conditional makes
            /// this a no-op.
            /// </summary>
            public void FireChanged()
            {
                this.Changed?.Invoke(this, EventArgs.Empty);
            }

            public ControllerCommand(Action executeAction, Func<bool> isVisible, Func<bool> isEnabled)
            {
                this.executeAsyncAction = executeAction;
                this.isVisible = isVisible;
                this.isEnabled = isEnabled;
            }

            /// <summary>
            /// Runs the stored action synchronously on the caller's thread; nothing here awaits or
            /// schedules it.
            /// </summary>
            public void Execute()
            {
                executeAsyncAction();
            }
        }
    }
}
