/*
 * Extends the build command so that a successful build is followed by running the current project.
 * Project tracking and error reporting are inherited from the base class.
 */
using System;
using RalneRa.Model;
using ProjectSystem = RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;
using RalneRa.Apps.Contract;

namespace RalneRa.UI.Main.Commands.ModuleCommands
{
    public class BuildAndRunCommand : BuildCommand
    {
        public BuildAndRunCommand(Workspace2 workspace, IDialogService dialogService) :
            base(workspace, dialogService)
        {
        }

        public override string Text => "Build & Run";
        public override string ScreenTip => "Build and run the current project";
        public override string SuperTip => "Builds the project that the currently active document belongs to and signals the runtime to start it.";
        public override Uri ImageUri => ResourcesHelperIDE.BuildUri;
        public override System.Drawing.Bitmap Icon => Library.Resources.Icons.Ribbon_Build_32;

        protected override void OnBuildSuccessful()
        {
            base.OnBuildSuccessful();

            // Any exception thrown here is caught by the base DoExecuteAsync and reported as a
            // build failure.
            Project.Run();
        }
    }
}
