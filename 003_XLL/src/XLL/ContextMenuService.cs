/*
 * Puts command entries into Excel's context menus and keeps each entry in step with its command's
 * state. AddCommand builds one binder per allowed location: a popup holding one button binder per
 * child command, or a single button. It reads each binder's state at once, then queues Excel work
 * that waits for the next workbook activation before creating the controls. Each binder tags its
 * control with its own hash code and later finds it again by type, id and tag whenever the command
 * or the scope changes. Disposing the service disposes the top-level binders, which delete their
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using RalneRa.Apps.Contract;
using RalneRa.Runtime.Library;
using RalneRa.Tools;
using stdole;

namespace RalneRa.XLL
{
    public class ContextMenuService : MBRO, IContextMenuService
    {
        private readonly IExcelAccessor excelAccessor;
        private readonly IBoundaryChecker boundaryChecker;
        private readonly ISyncRunner appSyncRunner;
        private readonly ApplicationProxy applicationProxy;
        /// <summary>
        /// Holds only top-level binders (popups and stand-alone buttons); child button binders are
        /// reachable only through their popup's Children.
        /// </summary>
        private List<ControlCommandBinder> binders = new List<ControlCommandBinder>();


        public ContextMenuService(IExcelAccessor excelAccessor, IBoundaryChecker boundaryChecker,
            ISyncRunner appSyncRunner, ApplicationProxy applicationProxy)
        {
            this.excelAccessor = excelAccessor;
            this.boundaryChecker = boundaryChecker;
            this.appSyncRunner = appSyncRunner;
            this.applicationProxy = applicationProxy;
        }

        public void AddCommand(IContextMenuCommand cmd)
        {
            var newBinders = new List<ControlCommandBinder>();
            // Binders are built separately for each location, so a command with two locations and
            // three children yields two popups, each with its own three child binders: six child
            // binders in all.
            foreach (var location in cmd.AllowedLocations)
            {
                if (cmd.ChildCommands.Any())
                {
                    var children = new List<ControlCommandBinder>();
                    foreach (var childCommand in cmd.ChildCommands)
                    {
                        var childBinder = new ButtonCommandBinder(childCommand, boundaryChecker,
                            excelAccessor, applicationProxy, appSyncRunner, location);
                        // State is read here, before any Excel work is queued, so the first
                        // UpdateControl after creation already has a caption, enabled flag and
                        // visibility to apply.
                        childBinder.ReadCommandState();
                        children.Add(childBinder);
                    }

                    var popup = new PopupCommandBinder(cmd, boundaryChecker, excelAccessor, location, children);
                    popup.ReadCommandState();
                    newBinders.Add(popup);
                }
                else
                {
                    var newBinder = new ButtonCommandBinder(cmd, boundaryChecker, excelAccessor, applicationProxy,
                        appSyncRunner, location);
                    newBinder.ReadCommandState();
                    newBinders.Add(newBinder);
                }
            }
            // Control creation waits for the first WorkbookActivate after this call. The handler
            // is declared as null first so the lambda can refer to itself and unsubscribe, which
            // makes it fire only once.
            excelAccessor.Enqueue(app =>
            {
                var commandBars = app.CommandBars;
                AppEvents_WorkbookActivateEventHandler handler = null;
                handler = wb =>
                {
                    ((AppEvents_Event) app).WorkbookActivate -= handler;
                    InitializeContextMenus(newBinders, commandBars);
                };
                ((AppEvents_Event) app).WorkbookActivate += handler;
            }, true);
            // The binders are recorded at once, even though their controls only appear after the
            // next workbook activation.
            binders.AddRange(newBinders);
        }

        private static void InitializeContextMenus(List<ControlCommandBinder> newBinders, CommandBars commandBars)
        {
            foreach (var binder in newBinders)
            {
                // The location string is used as the name of the command bar, and the binder's
                // control is added to that bar's controls.
                binder.CreateControlIn(commandBars[binder.Location].Controls);
            }
        }

        protected override void Dispose(bool disposing)
        {
            binders.ForEach(x => x.Dispose());
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates a popup control and then creates a control for each child inside it. Each child
        /// tags and records its own control, so it can find and update it on its own later.
        /// </summary>
        private class PopupCommandBinder : ControlCommandBinder
        {
            public PopupCommandBinder(IContextMenuCommand cmd, IBoundaryChecker boundaryChecker,
                IExcelAccessor excelAccessor, string location, IReadOnlyCollection<ControlCommandBinder> children) :
                base(cmd, boundaryChecker, excelAccessor, location)
            {
                Children = children;
            }

            public IReadOnlyCollection<ControlCommandBinder> Children { get; }

            protected override CommandBarControl CreateControl(CommandBarControls parent)
            {
                // The last argument of Add is Temporary, so these controls are not saved with
                // Excel's command bar settings.
                var control = (CommandBarPopup) parent.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing,
                    Type.Missing, true);
                foreach (var childBinder in Children)
                {
                    childBinder.CreateControlIn(control.Controls);
                }
                return control;
            }
        }

        private abstract class ControlCommandBinder : MBRO
        {
            private readonly IContextMenuCommand cmd;
            private readonly IBoundaryChecker boundaryChecker;
            private readonly IExcelAccessor excelAccessor;
            /// <summary>
            /// controlType and controlId are taken from the created control and, together with the
            /// tag, are the only way the binder finds its control again.
            /// </summary>
            private MsoControlType controlType;
            private int controlId;
            private bool isDisposed;

            protected abstract CommandBarControl CreateControl(CommandBarControls parent);

            /// <summary>
            /// Rather than holding the control, this searches all command bars through FindControl
            /// on each call, using the recorded type and id and this binder's hash-code tag, then
            /// applies the action inside excelAccessor.Run.
            /// </summary>
            protected void PerformActionOnControl(Action<CommandBarControl> action)
            {
                excelAccessor.Run(a =>
                {
                    var control = (CommandBarControl) a.CommandBars.FindControl(controlType, controlId,
                        GetHashCode().ToString(), Type.Missing);
                    action(control);
                });
            }

            public void CreateControlIn(CommandBarControls parent)
            {
                var control = CreateControl(parent);
                controlType = control.Type;
                controlId = control.Id;
                // The tag is what tells this binder's control apart from other controls with the
                // same type and id, such as the same command shown in a second location.
                control.Tag = GetHashCode().ToString();
                UpdateControl(control);
            }

            public ControlCommandBinder(IContextMenuCommand cmd, IBoundaryChecker boundaryChecker, IExcelAccessor excelAccessor, string location)
            {
                this.cmd = cmd;
                this.boundaryChecker = boundaryChecker;
                this.excelAccessor = excelAccessor;
                Location = location;

                // A scope change re-reads the command state and reapplies it, so entries hide as
                // soon as IsInScope turns false.
                this.boundaryChecker.IsInScopeChanged += (s, e) => UpdateControl(); 

                cmd.Changed += cmd_PropertyChanged;
            }

            public string Caption { get; set; }
            public bool Enabled { get; set; }
            public bool Visible { get; set; }

            public string Location { get; }

            private void UpdateControl()
            {
                ReadCommandState();
                PerformActionOnControl(c => UpdateControl(c));
            }


            /// <summary>
            /// Visibility needs both the command's own Visible flag and the current scope.
            /// </summary>
            public virtual void ReadCommandState()
            {
                Caption = cmd.Caption;
                Enabled = cmd.Enabled;
                Visible = cmd.Visible && boundaryChecker.IsInScope;
            }

            protected virtual void UpdateControl(CommandBarControl control)
            {
                // Any COM failure while setting properties is swallowed, leaving the control with
                // its previous values.
                try
                {
                    control.Caption = Caption;
                    control.Enabled = Enabled;
                    // Scope is checked again here, so the scope at update time applies even if the
                    // stored Visible flag is older.
                    control.Visible = boundaryChecker.IsInScope && Visible;
                }
                catch
                {
                    // ignored
                }
            }

            public void cmd_PropertyChanged(object sender, CommandChangedArgs e)
            {
                // The handler is removed lazily: the first Changed event after disposal detaches
                // it and skips the update.
                if (isDisposed)
                {
                    cmd.Changed -= cmd_PropertyChanged;
                    return;
                }
                UpdateControl();
            }

            protected override void Dispose(bool disposing)
            {
                // Set first so that change events arriving during or after disposal do nothing to
                // the control.
                isDisposed = true;
                try
                {
                    // Deleting goes through the same FindControl lookup; failures, such as when no
                    // control is found, are swallowed so that base disposal still runs.
                    PerformActionOnControl(c => c.Delete());
                }
                catch
                {
                    // ignored
                }

                try
                {
                    base.Dispose(disposing);
                }
                catch
                {
                    // ignored
                }
            }
        }


        private class ButtonCommandBinder : ControlCommandBinder
        {
            /// <summary>
            /// A separate copy of the command is kept because the base class field is private.
            /// </summary>
            private readonly IContextMenuCommand cmd;
            private readonly ApplicationProxy applicationProxy;
            private readonly ISyncRunner appSyncRunner;
            private int faceId;
            private IPictureDisp picture;
            private IPictureDisp mask;
            /// <summary>
            /// Holds the created button so the Click handler attached to it stays attached.
            /// </summary>
            private CommandBarButton oldBtnRef;

            public ButtonCommandBinder(IContextMenuCommand cmd, IBoundaryChecker boundaryChecker, IExcelAccessor excelAccessor, ApplicationProxy applicationProxy, ISyncRunner appSyncRunner, string location) : 
                base(cmd, boundaryChecker, excelAccessor, location)
            {
                this.cmd = cmd;
                this.applicationProxy = applicationProxy;
                this.appSyncRunner = appSyncRunner;
            }

            public override void ReadCommandState()
            {
                base.ReadCommandState();

                faceId = cmd.FaceId;
                // A null or empty resource name leaves the image null, and UpdateControl then does
                // not assign a picture or mask.
                picture = string.IsNullOrEmpty(cmd.PictureResourceName) ? null : GetResourceImage(cmd.PictureResourceName);
                mask = string.IsNullOrEmpty(cmd.MaskResourceName) ? null : GetResourceImage(cmd.MaskResourceName);
            }

            private stdole.IPictureDisp GetResourceImage(string resourceName)
            {
                // The resource stream is disposed once the image has been converted to an
                // IPictureDisp.
                using (var bitmapStream = applicationProxy.GetResourceStream(resourceName))
                {
                    return MyHost.GetIPictureDispFromPicture(Image.FromStream(bitmapStream));
                }
            }

            protected override CommandBarControl CreateControl(CommandBarControls parent)
            {
                oldBtnRef = (CommandBarButton)parent.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
                oldBtnRef.Click += Button_Click;
                return oldBtnRef;
            }

            protected override void UpdateControl(CommandBarControl control)
            {
                base.UpdateControl(control);
                var button = (CommandBarButton)control;
                if (button == null)
                    return;
                // FaceId is assigned on every update; picture and mask are assigned only when they
                // were loaded.
                button.FaceId = faceId;
                if (picture != null)
                    button.Picture = picture;
                if (mask != null)
                    button.Mask = mask;
            }

            private void Button_Click(CommandBarButton ctrl, ref bool cancelDefault)
            {
                // The click only queues the command on the sync runner and returns at once,
                // leaving cancelDefault unchanged.
                appSyncRunner.Enqueue(() => cmd.Execute(), false);
            }
        }
    }
}
