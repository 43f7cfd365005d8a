/*
 * Supplies the Excel ribbon for the runtime: custom UI XML declaring one group with three buttons
 * whose callbacks are methods of this class. When Excel loads the ribbon, commands are resolved
 * from the Unity container and bound to the button ids. Every button callback looks up its binding
 * by control id and reads the value from it. A binding calls Update to make Excel re-query its
 * control.
 */
using System.Runtime.InteropServices;

namespace RalneRa.XLL
{

    using ExcelDna.Integration.CustomUI;
    using RalneRa.Common.UI;
    using RalneRa.XLL.UI.Commands;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Unity;

    [ComVisible(true)]
    public class AddinRibbon : ExcelRibbon
    {
        IRibbonUI ribbonUI;
        private readonly IUnityContainer container;
        /// <summary>
        /// Keys are the button ids used in the XML; the dictionary is empty until Ribbon_Load, so
        /// callbacks that come earlier get the defaults.
        /// </summary>
        private readonly Dictionary<string, IExcelRibbonButtonBinding> bindings = new Dictionary<string, IExcelRibbonButtonBinding>();

        public AddinRibbon(IUnityContainer container)
        {
            this.container = container;
            FriendlyName = "RalneRa runtime ribbon";
        }

        public override string GetCustomUI(string RibbonID)
        {
            // Callback names in this XML must match the public method names below. Ids given with
            // idQ in the x namespace refer to a tab and groups that other add-ins using the same
            // namespace can share, and insertBeforeQ places both groups before the x:loader group.
            return @"<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui' xmlns:x='RalneRa.Connect' onLoad='Ribbon_Load'>
                    <ribbon startFromScratch='false'>
                        <tabs>
                            <tab idQ='x:QSTab' label='RalneRa'>
                                <group insertBeforeQ='x:loader' idQ='x:runtime'></group>
                                <group insertBeforeQ='x:loader' id='runtimeGroup' getLabel='grp_GetLabel' getImage='grp_GetImage'>
                                    <button id='btnRuntimeManageExtensions' getLabel='btn_getlabel' onAction='btn_click' getImage='btn_getimage' size='large' getEnabled='btn_getenabled' getVisible='btn_getvisible' getScreentip='btn_getscreentip' getSupertip='btn_getsupertip' />
                                    <button id='btnRuntimeLogs' getLabel='btn_getlabel' onAction='btn_click' getImage='btn_getimage' size='large' getEnabled='btn_getenabled' getVisible='btn_getvisible' getScreentip='btn_getscreentip' getSupertip='btn_getsupertip' />
                                    <button id='btnRuntimeConfigure' getLabel='btn_getlabel' onAction='btn_click' getImage='btn_getimage' size='large' getEnabled='btn_getenabled' getVisible='btn_getvisible' getScreentip='btn_getscreentip' getSupertip='btn_getsupertip' />
                                </group>
                            </tab>
                        </tabs>
                    </ribbon>
                </customUI>";
        }

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbonUI = ribbonUI;

            var cmdShowLogs = container.Resolve<ShowLogViewerCommand>();
            var cmdShowLogsDebug = container.Resolve<ShowLogViewerCommand>();
            var cmdManageExt = container.Resolve<ManageExtensionsCommand>();
            var cmdConfigure = container.Resolve<ConfigureCommand>();

            // Each binding receives Update so it can ask for a refresh of just its own control.
            bindings.Add("btnRuntimeLogs", new ExcelRibbonButtonBinding("btnRuntimeLogs", cmdShowLogs, Update));
            bindings.Add("btnRuntimeManageExtensions", new ExcelRibbonButtonBinding("btnRuntimeManageExtensions", cmdManageExt, Update));
            bindings.Add("btnRuntimeConfigure", new ExcelRibbonButtonBinding("btnRuntimeConfigure", cmdConfigure, Update));

            // Makes Excel query every callback again, so labels, images and states come from the
            // bindings just added.
            ribbonUI.Invalidate();
        }

        void Update(string controlId)
        {
            ribbonUI.InvalidateControl(controlId);
        }

        public string btn_getlabel(IRibbonControl control)
        {
            return GetBindingData(control.Id, b => b.Text, "");
        }

        public string btn_getscreentip(IRibbonControl control)
        {
            return GetBindingData(control.Id, b => b.ScreenTip, "");
        }

        public string btn_getsupertip(IRibbonControl control)
        {
            return GetBindingData(control.Id, b => b.SuperTip, "");
        }

        public Bitmap btn_getimage(IRibbonControl control)
        {
            // Unknown ids get the Indeterminate icon instead of null.
            return GetBindingData(control.Id, b => b.Icon, Resources.Icons.Indeterminate);
        }

        public bool btn_getenabled(IRibbonControl control)
        {
            // A control with no binding is shown disabled and, by btn_getvisible, hidden.
            return GetBindingData(control.Id, b => b.IsEnabled, false);
        }

        public bool btn_getvisible(IRibbonControl control)
        {
            return GetBindingData(control.Id, b => b.IsVisible, false);
        }

        public void btn_click(IRibbonControl control)
        {
            // The indexer throws KeyNotFoundException for an unbound id, unlike the getters, which
            // fall back to defaults.
            bindings[control.Id].Process(control.Id);
        }

        public Bitmap grp_GetImage(IRibbonControl control)
        {
            return Resources.Icons.Ribbon_Runtime_16;
        }

        public string grp_GetLabel(IRibbonControl control)
        {
            return "Runtime";
        }

        /// <summary>
        /// Returns the selected value of the binding for name, or defaultValue when that id has no
        /// binding.
        /// </summary>
        private T GetBindingData<T>(string name, Func<IExcelRibbonButtonBinding, T> GetValueFunc, T defaultValue)
        {
            if (bindings.TryGetValue(name, out var binding))
                return GetValueFunc.Invoke(binding);

            return defaultValue;
        }
    }

}
