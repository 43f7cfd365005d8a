using System;
using System.Collections.Generic;
using Jot;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.Common.UI;
using RalneRa.IDE.Library;
using RalneRa.IDE.Library.Services;
using RalneRa.NuGet;
using RalneRa.Nuget.UI;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeEditor;
using RalneRa.UI.Dialogs;
using RalneRa.UI.Dialogs.Connect;
using RalneRa.UI.Panes.CodeEditor;

namespace RalneRa.Services
{
    /// <summary>Opens the IDE's dialogs over its main window.</summary>
    public class WindowService(IDialogService dialogService, Tracker tracker, EditorSettings editorSettings, GeneralSettings generalSettings, TQShortcutService shortcutService, QSDeploymentServiceClient deploymentClient)
    {
        public class NewProjectInfo(string projectName, Language projectLanguage)
        {
            public string ProjectName { get; } = projectName;
            public Language ProjectLanguage { get; } = projectLanguage;
        }

        public bool ConfigureScriptDialog(InteractiveScript script) => dialogService.ShowWindowDialog(new ConnectDialog(tracker, script)) == true;

        /// <summary>Asks for the new project's name and language (C# or Visual Basic).</summary>
        public Option<NewProjectInfo> NewProject(string defaultName)
        {
            var name = dialogService.PromptUserForInput("Project name", defaultName);
            if (string.IsNullOrWhiteSpace(name))
                return None.Value;
            return new NewProjectInfo(name.Trim(), dialogService.ShowDialogYN("Create the project in C#? (No: Visual Basic)", "New project") ? Language.CSharp : Language.VisualBasic);
        }

        public void Settings() => dialogService.ShowWindowDialog(new ListEditorDialog(tracker, new List<object> { editorSettings, generalSettings, shortcutService }));

        public void About() => dialogService.ShowInfo($"{IDEGlobals.AddInName} {IDEGlobals.CurrentVersion}", "About");

        public void ShowPackageManager(IProject project) => dialogService.ShowWindowDialog(new PackagesDialog(new PackageHandler(), project, dialogService, PackagesDialogMode.Packages));

        public void ShowPublishDialog(IProject project) => dialogService.ShowWindowDialog(new PublishDialog(project, new PackageHandler(), dialogService, tracker));

        public async void ShowUpdatesDialog()
        {
            var updater = new UpdaterWindow(deploymentClient, dialogService);
            try
            {
                await updater.InitAsync();
            }
            catch (Exception e)
            {
                dialogService.ShowError("Could not get the releases: " + e.Message, "Updates");
                return;
            }
            dialogService.ShowWindowDialog(updater);
        }
    }
}
