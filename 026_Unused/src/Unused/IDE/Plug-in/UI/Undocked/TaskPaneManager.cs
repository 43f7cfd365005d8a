/*
 * Hosts the WPF IDE control inside an Excel VSTO custom task pane, built lazily on the first Show.
 * Horizontal orientation docks the pane at the bottom and uses the stored height; vertical docks
 * it at the right and uses the stored width. The user's dock moves and resizes flow back into
 * orientation and the stored sizes and raise PersistRequired. A flag set only inside the dock
 * handler keeps SetIDELayout from writing the dock position back and re-entering that handler.
 * Keyboard focus is judged against the window handle last reported by the focus helper.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Visitors;
using RalneRa.UI.Main;
using RalneRa.Logging;
using RalneRa.Logging.UI;
using RalneRa.UI.Main.Commands;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Tools;
using RalneRa.Model;
using RalneRa.Tools;
using RalneRa.UI.Main.Panes;
using RalneRa.UI.Panes.AddNewTask;
using RalneRa.Common.UI;
using Unity;
using RalneRa.Licensing;
using RalneRa.Services;
using Torbenex.Client;
using RalneRa.Tools.Excel;
using RalneRa.Apps.Contract;
using Microsoft.Office.Tools;
using RalneRa.Runtime.Client;

namespace RalneRa.UI.Undocked
{
    public class TaskPaneManager : UIManager
    {
        /// <summary>
        /// Restored by ResetIDELayout for the dimension that matches the current orientation.
        /// </summary>
        public const int DefaultHeight = 450;
        public const int DefaultWidth = 900;

        /// <summary>
        /// Updated through Height or when the pane is resized while horizontal; applied to the pane
        /// only in that orientation.
        /// </summary>
        private int height;
        private int width;


        /// <summary>
        /// Starting orientation, so the first Show docks at the bottom.
        /// </summary>
        private TaskPaneOrientation taskPaneOrientation = TaskPaneOrientation.Horizontal;
        private CustomTaskPane taskPane;
        private readonly QSLicenser licensingManager;
        private readonly VSTOExcelAccessor excelAccessor;
        private readonly IUnityContainer container;
        private readonly Logging.LogCollectorService logCollectorService;
        private readonly IRuntimeClientAPI runtimeClient;
        /// <summary>
        /// Null until the first Show; the Orientation setter tests taskPane, which Show assigns
        /// shortly before this.
        /// </summary>
        private QueryPaneUC ideUI;

        private IntPtr activeHwnd;

        /// <summary>
        /// Static, so the runtime log listener is registered once per AppDomain however many
        /// managers are created or shown.
        /// </summary>
        private static bool logListenerRegistered;

        public TaskPaneOrientation Orientation
        {
            get { return taskPaneOrientation; }
            set
            {
                // Setting the same value does nothing, so the layout is neither saved nor
                // reloaded.
                if (taskPaneOrientation != value)
                {
                    taskPaneOrientation = value;
                    if (taskPane != null)
                    {
                        // need to update position of taskpane and change layout of the inner control
                        ideUI.SaveLayout();
                        // The old layout is saved first so the arrangement for the outgoing
                        // orientation is kept before the new one loads.
                        SetIDELayout(Orientation);
                    }
                }
            }
        }

        public int Height
        {
            get { return height; }
            set
            {
                height = value;

                // Stored in every orientation but pushed to the pane only while docked at the
                // bottom, where height is the adjustable size.
                if (taskPane != null && Orientation == TaskPaneOrientation.Horizontal)
                {
                    taskPane.Height = value;
                }
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                width = value;

                if (taskPane != null && Orientation == TaskPaneOrientation.Vertical)
                {
                    taskPane.Width = value;
                }
            }
        }

        /// <summary>
        /// Reads the handle of Excel's active window through the synchronised accessor on every
        /// access.
        /// </summary>
        public override IntPtr Hwnd => (IntPtr)excelAccessor.Eval(a => a.ActiveWindow.Hwnd);
        public override bool HasFocus
        {
            get
            {
                // With nothing focused, the IDE cannot hold focus.
                if (Keyboard.FocusedElement == null)
                    return false;

                // A focused element that is not a WPF Visual maps to IntPtr.Zero, which matches
                // only when no handle has been reported yet.
                var focusedVisual = Keyboard.FocusedElement as Visual;
                var focusedHwnd = focusedVisual == null
                    ? IntPtr.Zero
                    : ((HwndSource)PresentationSource.FromVisual(focusedVisual)).Handle;
                // True only when the focused element lives in the window the focus helper last
                // reported.
                return activeHwnd == focusedHwnd;
            }
        }


        /// <summary>
        /// Raised after the pane is resized or redocked so listeners can store or refresh layout
        /// state.
        /// </summary>
        public event EventHandler PersistRequired;

        public TaskPaneManager(QSLicenser licensingManager, VSTOExcelAccessor excelAccessor, IUnityContainer container, Logging.LogCollectorService logCollectorService, IRuntimeClientAPI runtimeClient)
        {
            this.licensingManager = licensingManager;
            this.excelAccessor = excelAccessor;
            this.container = container;
            this.logCollectorService = logCollectorService;
            this.runtimeClient = runtimeClient;
        }

        private void WindowFocusHelper_FocusChanged(object sender, FocusChangedArgs e)
        {
            activeHwnd = e.Hwnd;
        }

        public override void Show(Workspace2 workspace)
        {
            // The whole setup runs once; later calls skip straight to focusing, rebinding and
            // showing.
            if (taskPane == null)
            {
                WindowFocusHelper.FocusChanged += WindowFocusHelper_FocusChanged;

                var paneControl = new System.Windows.Forms.UserControl();

                // Checked before the pane exists, so without access no pane is created; the title
                // shows the current license description.
                licensingManager.EnsureAccess(Features.IDEFeatures);
                taskPane = Globals.ThisAddIn.CustomTaskPanes.Add(paneControl, $"RalneRa - {licensingManager.CurrentLicense.Description}", null);
                taskPane.DockPositionChanged += TaskPane_DockPositionChanged;
                taskPane.Control.Resize += Control_SizeChanged;

                // A WinForms ElementHost is needed because custom task panes host WinForms
                // controls, while the IDE is WPF.
                var h = new ElementHost() { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.White };
                paneControl.Controls.Add(h);

                h.Child = ideUI = new QueryPaneUC()
                {
                    DataContext = container.Resolve<Workspace2>(),
                };

                // Loads the layout for the current orientation and docks and sizes the pane to
                // match.
                SetIDELayout(Orientation);

                // activate ribbon tab when Excel IDE gets focus
                ideUI.GotFocus += (s, e) => { Globals.ThisAddIn.Ribbon.ActivateTab(); };
                // Mouse presses also activate the tab, since clicking may not move keyboard focus.
                ideUI.PreviewMouseDown += (s, e) => { Globals.ThisAddIn.Ribbon.ActivateTab(); };

                if (!logListenerRegistered)
                {
                    runtimeClient.RegisterLogListener(logCollectorService);
                    logListenerRegistered = true;
                }

                // Saves the layout when the add-in shuts down, so it survives a close without an
                // explicit Hide.
                Globals.ThisAddIn.Shutdown += (s, e) =>
                {
                    ideUI.SaveLayout();
                };

                taskPane.VisibleChanged += (s, e) =>
                {
                    // Keeps IsVisible in step even when the pane is closed with its own close
                    // button rather than Hide.
                    IsVisible = taskPane.Visible;

                    if (!IsVisible)
                    {
                        // Unbinding while hidden detaches the control from the workspace; the
                        // workspace captured by the first Show is rebound when the pane reappears.
                        ideUI.DataContext = null;
                    }
                    else
                    {
                        ideUI.DataContext = workspace;
                    }
                };
            }

            ideUI.Focus();

            // Rebinds on every call, so a later Show with a different workspace takes effect.
            ideUI.DataContext = workspace;
            this.taskPane.Visible = true;
        }

        private void Control_SizeChanged(object sender, EventArgs e)
        {
            // Records only the dimension that matters now, e.g. a bottom pane dragged to 500 high
            // sets height to 500 and leaves width alone.
            if (Orientation == TaskPaneOrientation.Horizontal)
            {
                height = taskPane.Height;
            }
            else
            {
                width = taskPane.Width;
            }

            PersistRequired?.Invoke(this, EventArgs.Empty);
        }

        private bool isInTaskPaneEventHandler;

        private void TaskPane_DockPositionChanged(object sender, EventArgs e)
        {
            try
            {
                // Stops SetIDELayout, reached through the Orientation setter, from writing
                // DockPosition back and re-raising this event.
                isInTaskPaneEventHandler = true;

                // Top and bottom map to horizontal; every other position, left, right or floating,
                // maps to vertical.
                if (taskPane.DockPosition == Office.MsoCTPDockPosition.msoCTPDockPositionBottom
                    || taskPane.DockPosition == Office.MsoCTPDockPosition.msoCTPDockPositionTop)
                {
                    Orientation = TaskPaneOrientation.Horizontal;
                }
                else
                {
                    Orientation = TaskPaneOrientation.Vertical;
                }

                PersistRequired?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // Reset in finally so an exception cannot leave dock writes suppressed.
                isInTaskPaneEventHandler = false;
            }
        }

        public override void Hide()
        {
            try
            {
                if (taskPane != null)
                {
                    // Hiding raises VisibleChanged, which clears IsVisible and the data context.
                    taskPane.Visible = false;
                }

                // An ObjectDisposedException from an already disposed pane or control is ignored,
                // so Hide does not throw.
                ideUI?.SaveLayout();
            }
            catch (ObjectDisposedException)
            { }
        }

        public override void Focus(System.Windows.Controls.Control control)
        {
            try
            {
                // Excel is made non-interactive while focus moves, and the finally block turns it
                // back on even if the base call throws.
                excelAccessor.Run(a => a.Interactive = false);
                base.Focus(control);
            }
            finally
            {
                excelAccessor.Run(a => a.Interactive = true);
            }
        }

        public override void ResetIDELayout()
        {
            // The control's layout is reset first, then the size for the current orientation, e.g.
            // horizontal restores a height of 450.
            ideUI.ResetLayout();

            if (Orientation == TaskPaneOrientation.Horizontal)
            {
                Height = DefaultHeight;
            }
            else
            {
                Width = DefaultWidth;
            }
        }

        public void ToggleLayoutOrientation()
        {
            if (Orientation == TaskPaneOrientation.Horizontal)
            {
                // Goes through the setter, which saves the old layout and redocks the pane.
                Orientation = TaskPaneOrientation.Vertical;
            }
            else
            {
                Orientation = TaskPaneOrientation.Horizontal;
            }
        }

        /// <summary>
        /// These attributes stop the debugger from stepping into or breaking in this probe, which
        /// is expected to throw.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerHidden]
        [DebuggerStepThrough]
        public bool CanPersist()
        {
            // Reading Title probes whether the pane is still usable; any exception, including a
            // null pane before the first Show, yields false.
            try
            {
                taskPane.Title.ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void SetIDELayout(TaskPaneOrientation orientation)
        {
            // The URI is built from the lower-cased orientation name, e.g. Vertical loads
            // ".../UI/layout_docked_vertical.xml".
            ideUI.DefaultLayout = new Uri("pack://application:,,,/RalneRa;component/UI/layout_docked_" + orientation.ToString().ToLower() + ".xml");
            ideUI.LoadLayout();

            // changing to taskPane.DockPosition from here would cause an infinite loop with taskPane.DockPositionChanged handler
            if (!isInTaskPaneEventHandler)
            {
                // Outside the dock handler the pane is moved and sized to match; inside it the
                // pane stays where the user put it, and its size is not reapplied either.
                if (orientation == TaskPaneOrientation.Horizontal)
                {
                    taskPane.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionBottom;
                    taskPane.Height = height;
                }
                else
                {
                    taskPane.DockPosition = Office.MsoCTPDockPosition.msoCTPDockPositionRight;
                    taskPane.Width = width;
                }
            }
        }
    }
}
