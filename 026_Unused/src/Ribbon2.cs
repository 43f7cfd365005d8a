/*
 * Serves the add-in's custom Excel ribbon: GetCustomUI returns the ribbon XML from an embedded
 * resource, and Office then calls the public callback methods by name. Each button's label, tips,
 * image, enabled, visible and pressed state comes from a binding object keyed by control id, and
 * each group's label and image come from a group binding. BindCommands fills both dictionaries
 * from the WorkspacePlugin resolved from the Unity container, rebuilding them only when that
 * instance changes. Bindings report changes through Update, which invalidates the control so
 * Office calls the getters again.
 */
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Apps.Scripting;
using RalneRa.Apps.Tools;
using RalneRa.Common.UI;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Resources;
using RalneRa.IDE.Library.Services;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tools;
using RalneRa.UI.Undocked;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Resources;
using Unity;
using Unity.Resolution;
using Office = Microsoft.Office.Core;

namespace RalneRa.UI
{
    // see http://msdn.microsoft.com/en-us/library/bb386106.aspx

    [System.Runtime.InteropServices.ComVisible(true)]
    public class Ribbon2 : Office.IRibbonExtensibility
    {
        /// <summary>
        /// Set by Ribbon_Load and null until Office has loaded the ribbon, so Update must tolerate
        /// null.
        /// </summary>
        private Office.IRibbonUI ribbon = null;

        /// <summary>
        /// Button bindings keyed by the control id that Office passes to each callback; the getters
        /// look up by control.Id.
        /// </summary>
        private Dictionary<string, IExcelRibbonButtonBinding> buttonBindings = new Dictionary<string, IExcelRibbonButtonBinding>();
        /// <summary>
        /// Group entries hold only fixed label text and an icon, with no command behind them.
        /// </summary>
        private Dictionary<string, ExcelRibbonGroupBinding> groupBindings = new Dictionary<string, ExcelRibbonGroupBinding>();
        private IUnityContainer container;
        /// <summary>
        /// The plugin the current bindings were built from; BindCommands compares against it to
        /// skip rebinding when nothing changed.
        /// </summary>
        private WorkspacePlugin workspace;

        /// <summary>
        /// Selects the tab with qualified id QSTab in the RalneRa.Connect namespace; there is no
        /// null check, so the ribbon must already be loaded.
        /// </summary>
        public void ActivateTab()
        {
            ribbon.ActivateTabQ("QSTab", "RalneRa.Connect");
        }

        /// <summary>
        /// Hands off to BindCommands, which resolves the plugin again and decides whether the
        /// bindings need rebuilding.
        /// </summary>
        private void Application_WorkbookActivate(Microsoft.Office.Interop.Excel.Workbook Wb)
        {
            BindCommands();
        }

        private void BindCommands()
        {

            // Resolving on each call lets the container decide which plugin instance is current;
            // the comparison below makes a repeated resolve of the same instance a no-op.
            var workspacePlugin = container.Resolve<WorkspacePlugin>();
            if (workspacePlugin != workspace)
            {
                // Old bindings are disposed before clearing so their event subscriptions, such as
                // the UIManager handler in the subclass below, are removed.
                buttonBindings.Values.ForEach(b => b.Dispose());
                buttonBindings.Clear();
                groupBindings.Clear();

                workspace = workspacePlugin;

                // Dictionary.Add throws on a repeated id, so each control id may appear only once.
                // One command may still serve several controls: SaveDocumentCommand backs save_SB
                // and btnSave, and BuildCommand backs buildSplitButton and btnBuild.
                AddButtonBinding("btnConnectSQLite", workspace.ConnectSQLiteCommand);
                AddButtonBinding("btnConnectCSharp", workspace.ConnectCSharpCommand);
                AddButtonBinding("btnConnectSQLiteCustom", workspace.ConnectSQLiteCustomCommand);
                AddButtonBinding("btnConnectCSharpCustom", workspace.ConnectCSharpCustomCommand);
                AddButtonBinding("btnConnectSQLServer", workspace.ConnectSQLServerCommand);
                AddButtonBinding("btnConnectPostgreSQL", workspace.ConnectPostgreSQLCommand);
                AddButtonBinding("btnConnectMySQL", workspace.ConnectMySQLCommand);
                AddButtonBinding("btnConnectOracle", workspace.ConnectOracleCommand);
                AddButtonBinding("btnConnectSnowflake", workspace.ConnectSnowflakeCommand);
                AddButtonBinding("btnConnectODBC", workspace.ConnectODBCCommand);

                AddButtonBinding("save_SB", workspace.SaveDocumentCommand);
                AddButtonBinding("btnSave", workspace.SaveDocumentCommand);
                AddButtonBinding("btnSaveAll", workspace.SaveAllDocumentsCommand);


                AddButtonBinding("btnRun", workspace.RunCommand);
                AddButtonBinding("btnCancel", workspace.CancelScriptOperationCommand);
                AddButtonBinding("btnDuplicate", workspace.DuplicateScriptCommand);

                AddButtonBinding("btnWrite", workspace.WriteResultsCommand);
                AddButtonBinding("btnConfigureScript", workspace.ConfigureScriptCommand);


                AddButtonBinding("tgbConnected", workspace.ToggleConnectionCommand);

                AddButtonBinding("buildSplitButton", workspace.BuildCommand);
                AddButtonBinding("btnBuild", workspace.BuildCommand);
                AddButtonBinding("btnBuildDebug", workspace.DebugCommand);
                AddButtonBinding("btnRestore", workspace.RestorePackagesCommand);
                AddButtonBinding("btnPublish", workspace.PublishPackageCommand);
                AddButtonBinding("btnManagePackages", workspace.ManagePackagesCommand);

                AddButtonBinding("btnBreak", workspace.BreakCommand);
                AddButtonBinding("btnContinue", workspace.ContinueCommand);
                AddButtonBinding("btnDetach", workspace.DetachCommand);
                AddButtonBinding("btnStepOver", workspace.StepOverCommand);
                AddButtonBinding("btnStepInto", workspace.StepIntoCommand);
                AddButtonBinding("btnStepOut", workspace.StepOutCommand);
                AddButtonBinding("btnStopOnException", workspace.StopOnExceptionsCommand);

                AddButtonBinding("btnSettings", workspace.ShowSettingsCommand);
                AddButtonBinding("btnActivate", workspace.ActivateLicenseCommand);



                // These two buttons also follow the UIManager's visibility, so they use the
                // binding subclass that reports them hidden while manager.IsVisible is false.
                AddButtonBinding("btnLayoutOrientation", workspace.ToggleIDELayoutOrientationCommand, workspace.UIManager);
                AddButtonBinding("btnResetLayout", workspace.ResetIDELayoutCommand, workspace.UIManager);

                AddButtonBinding("openIde_SB", workspace.ShowUICommand);
                AddButtonBinding("tglShowHide", workspace.ToggleUIVisibilityCommand);
                AddButtonBinding("tglWindow", workspace.UndockUICommand);

                // groupDebugger and groupMisc share the same icon and differ only in label.
                AddGroupBinding("groupDisplay", "Display", Icons.Ribbon_Display_16);
                AddGroupBinding("groupNewScript", "New script", Icons.Ribbon_ScriptNew_16);
                AddGroupBinding("groupCurrentDocument", "File", Icons.Ribbon_CurrentDocument_16);
                AddGroupBinding("groupCurrentProject", "Project", Icons.Ribbon_CurrentProject_16);
                AddGroupBinding("groupDebugger", "Debugger", Icons.Ribbon_Miscellaneous_16);
                AddGroupBinding("groupMisc", "IDE", Icons.Ribbon_Miscellaneous_16);


                // Invalidating every bound control makes Office call the getter callbacks again
                // and pick up the new plugin's commands; before Ribbon_Load this does nothing.
                buttonBindings.ForEach(b => Update(b.Key));
                groupBindings.ForEach(g => Update(g.Key));
            }
        }

        void AddButtonBinding(string controlId, IRalneRaCommand command)
        {
            // Passing Update lets the binding request invalidation of its own control.
            buttonBindings.Add(controlId, new ExcelRibbonButtonBinding(controlId, command, Update));
        }

        void AddButtonBinding(string controlId, IRalneRaCommand command, UIManager manager)
        {
            buttonBindings.Add(controlId, new UILimitedVisibilityRibbonButtonBinding(controlId, command, Update, manager));
        }

        void AddGroupBinding(string controlId, string groupText, Bitmap groupIcon)
        {
            groupBindings.Add(controlId, new ExcelRibbonGroupBinding(groupText, groupIcon));
        }

        #region IRibbonExtensibility Members

        public string GetCustomUI(string ribbonID)
        {
            // Null when no embedded resource matches the name.
            return GetResourceText("RalneRa.UI.Ribbon2.xml");
        }

        #endregion

        #region Ribbon Callbacks
        //Create callback methods here. For more information about adding callback methods, visit http://go.microsoft.com/fwlink/?LinkID=271226

        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            // Stored for Update and ActivateTab to use.
            this.ribbon = ribbonUI;
        }

        private void Update(string controlId)
        {
            // The null-conditional call means updates fired before Ribbon_Load are silently
            // skipped.
            ribbon?.InvalidateControl(controlId);
        }


        public string btn_getlabel(Office.IRibbonControl control)
        {
            // A control without a binding gets an empty label and tips, and the bool getters below
            // report it disabled, hidden and unpressed.
            return GetButtonBindingData<string>(control.Id, b => b.Text, "");
        }

        public string btn_getscreentip(Office.IRibbonControl control)
        {
            return GetButtonBindingData<string>(control.Id, b => b.ScreenTip, "");
        }

        public string btn_getsupertip(Office.IRibbonControl control)
        {
            return GetButtonBindingData<string>(control.Id, b => b.SuperTip, "");
        }

        public bool btn_getenabled(Office.IRibbonControl control)
        {
            return GetButtonBindingData(control.Id, b => b.IsEnabled, false);
        }

        public bool btn_getvisible(Office.IRibbonControl control)
        {
            return GetButtonBindingData(control.Id, b => b.IsVisible, false);
        }

        public bool btn_getpressed(Office.IRibbonControl control)
        {
            return GetButtonBindingData(control.Id, b => b.IsPressed, false);
        }

        public void btn_click(Office.IRibbonControl control)
        {
            // Unlike the getters, this uses the indexer, so a binding for control.Id must exist;
            // the id is passed on to the binding's Process.
            buttonBindings[control.Id].Process(control.Id);
        }

        public Bitmap getCustomConnectMenuImage(Office.IRibbonControl control)
        {
            // Returns the same icon whichever control asks.
            return Icons.Ribbon_Script_32;
        }


        /// <summary>
        /// Shared lookup for the getters: applies GetValueFunc to the binding for name, or returns
        /// defaultValue when name has no binding.
        /// </summary>
        T GetButtonBindingData<T>(string name, Func<IExcelRibbonButtonBinding, T> GetValueFunc, T defaultValue)
        {
            if (buttonBindings.TryGetValue(name, out var binding))
            {
                return GetValueFunc(binding);
            }
            return defaultValue;
        }

        public Bitmap btn_getimage(Office.IRibbonControl control)
        {
            if (buttonBindings.ContainsKey(control.Id))
            {
                // Returns whatever Icon the binding holds; an unbound id gives null.
                return buttonBindings[control.Id].Icon;
            }
            return null;
        }

        public Bitmap grp_GetImage(Office.IRibbonControl control)
        {
            if (groupBindings.ContainsKey(control.Id))
            {
                return groupBindings[control.Id].Icon;
            }
            return null;
        }

        public string grp_GetLabel(Office.IRibbonControl control)
        {
            if (groupBindings.ContainsKey(control.Id))
            {
                return groupBindings[control.Id].Text;
            }
            // An unbound group gets null here, whereas an unbound button label defaults to an
            // empty string.
            return null;

        }

        #endregion

        #region Helpers

        /// <summary>
        /// Compares names case-insensitively in a linear scan of the executing assembly's manifest
        /// resources, and returns the whole text of the first match, or null when none matches.
        /// </summary>
        private static String GetResourceText(string resourceName)
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (var resourceReader = new System.IO.StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }




        #endregion
    }






    /// <summary>
    /// Button binding whose visibility also follows a UIManager: it is visible only when both the
    /// manager and the base binding say so. For example, while the manager is hidden it reports
    /// false even if its command would be visible.
    /// </summary>
    class UILimitedVisibilityRibbonButtonBinding : ExcelRibbonButtonBinding
    {
        private readonly UIManager manager;

        public override bool IsVisible => manager.IsVisible && base.IsVisible;

        public UILimitedVisibilityRibbonButtonBinding(string controlId, IRalneRaCommand command, Action<string> updateAction, UIManager manager) : base(controlId, command, updateAction)
        {
            this.manager = manager;
            // The manager's event keeps this binding reachable until Dispose removes the handler.
            this.manager.IsVisibleChanged += Manager_IsVisibleChanged;
        }

        private void Manager_IsVisibleChanged(object sender, EventArgs e)
        {
            // IsVisible depends on the manager, so a visibility flip triggers the base binding's
            // Update.
            this.Update();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing stops a binding that BindCommands has replaced from reacting to later
            // visibility changes.
            this.manager.IsVisibleChanged -= Manager_IsVisibleChanged;
        }
    }

}
