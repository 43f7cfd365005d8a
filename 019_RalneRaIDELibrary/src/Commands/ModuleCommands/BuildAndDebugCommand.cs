/*
 * Extends the build command so that a successful build is followed by starting the current project
 * under the debugger. The base class tracks which project the active document belongs to. It calls
 * OnBuildSuccessful only after BuildAsync completes without throwing.
 */
using System;
using RalneRa.Model;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;
using RalneRa.Runtime.Client;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ModuleCommands
{
    internal class BuildAndDebugCommand : BuildCommand
    {
        private readonly IDebuggerAPI debuggerAPI;

        public BuildAndDebugCommand(Workspace2 workspace, IDebuggerAPI debuggerAPI, IDialogService dialogService) :
            base(workspace, dialogService)
        {
            this.debuggerAPI = debuggerAPI;
        }

        public override string Text => "Build & Debug";
        public override string ScreenTip => "Build the current project and start debugging";
        public override string SuperTip => "Builds the project that the currently active document belongs to, and starts it with the debugger attached.";
        public override Uri ImageUri => ResourcesHelperIDE.BuildUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Build_32;

        protected override void OnBuildSuccessful()
        {
            base.OnBuildSuccessful();

            // The base behaviour runs first. The debugger channel and the separate-process flag
            // are read from the debugger API at this point, not at construction.
            Project.Debug(debuggerAPI.Channel, debuggerAPI.RunAppsInSeparateProcess);
        }
    }
}
