/*
 * Extends the shared workspace with five ribbon commands for the Excel-docked IDE. Every
 * dependency except the task pane manager is passed to the base workspace, and the pane manager is
 * used only to build the orientation command. Hide, show and toggle all work through the same
 * UIManager, so they reflect one visibility state. The toggle command is composed from the hide
 * and show command instances created just before it, so those must exist before it is built.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using RalneRa.Logging;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Visitors;
using RalneRa.UI.Main;
using RalneRa.Logging.UI;
using RalneRa.UI.Main.Commands;
using RalneRa;
using RalneRa.Common.UI;
using RalneRa.Common.UI.Commands;
using Unity;
using RalneRa.IDE.Library;
using RalneRa.Licensing;
using RalneRa.Model;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using RalneRa.UI.Main.Commands.DebuggerCommands;
using RalneRa.UI.Main.Commands.MiscCommands;
using RalneRa.UI.Main.Commands.QueryCommands;
using RalneRa.UI.Main.Panes;
using RalneRa.Apps.Contract;
using RalneRa.UI.Panes.CodeEditor;
using RalneRa.UI.Panes.ConnectionDialogs;
using RalneRa.UI.Panes.LoadFromJSON;
using RalneRa.UI.Panes.LoadFromJSObject;
using RalneRa.UI.Undocked;

namespace RalneRa.Services
{
    class WorkspacePlugin : Workspace2
    {
        /// <summary>
        /// Starts the separate IDE process and talks to it over IPC; it needs only the dialog
        /// service.
        /// </summary>
        public RalneRaCommand UndockUICommand { get; }
        /// <summary>
        /// Swaps between bottom and right docking through the task pane manager.
        /// </summary>
        public RalneRaCommand ToggleIDELayoutOrientationCommand { get; }
        public RalneRaCommand ShowUICommand { get; }
        public RalneRaCommand HideUICommand { get; }
        public RalneRaCommand ToggleUIVisibilityCommand { get; }

        public WorkspacePlugin(TaskPaneManager paneManager,
            WindowService windowService,
            UIManager uiManager,
            IDialogService dialogService,
            IExcelAccessor excelAccessor,
            ProjectsSource projectsSource,
            QSLicenser licenser,
            EventAggregator eventAggregator,
            IDebuggerAPI debuggerAPI,
            IGptService gptService,
            GeneralSettings pluginSettings,
            LogViewerVM logViewerVM,
            DebuggerVM debuggerVM,
            IUnityContainer container,
            ISyncRunner syncRunner)
            : base(windowService, uiManager, dialogService, excelAccessor, projectsSource,
            licenser, eventAggregator, debuggerAPI, gptService,
            pluginSettings, logViewerVM, debuggerVM, syncRunner, container)
        {
            UndockUICommand = new UndockUICommand(dialogService);
            ToggleIDELayoutOrientationCommand = new ToggleIDELayoutOrientationCommand(paneManager, uiManager, dialogService);
            // Passes this workspace so showing the UI binds it as the data context of the IDE
            // control.
            ShowUICommand = new ShowUICommand(this, uiManager, dialogService);
            HideUICommand = new HideUICommand(uiManager, dialogService);
            // Built from the hide command first and the show command second; both must already be
            // assigned above.
            ToggleUIVisibilityCommand = new ToggleButtonCommand(HideUICommand, ShowUICommand);
        }
    }
}
