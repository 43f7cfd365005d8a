/*
 * Adds files whose name the user types. A prompt is pre-filled with a free name made from the
 * subclass's prefix and extension, and the entered text goes to the subclass's CreateFile(string).
 * Class-file commands take their extension from the project's template provider.
 */
using System.IO;
using RalneRa.Apps.Contract;
using RalneRa.UI.Panes.CodeExplorer.Commands;
using RalneRa.ProjectSystem;
using RalneRa.Common.UI;
using RalneRa.Data;
using RalneRa.Data.CSV;
using RalneRa.IDE.Library.Resources;
using RalneRa.Tools;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal abstract class UserInputAddFileCommandBase(CodeFolderNode node, IDialogService dialogService) 
    : AddFileCommandBase(node, dialogService)
{
    public abstract string FileNamePrefix { get; }
    public abstract string FileExtension { get; }

    protected abstract string DialogName { get; }
    
    protected abstract CodeFile CreateFile(string fileName);

    string GetSuggestedFileName()
    {
        // With prefix "Class" and extension "cs", the pattern is "Class{0}.cs"; only the name part
        // of the free path is suggested.
        var fileName = Project.FindAvailableFilePath(node.Path, FileNamePrefix + "{0}." + FileExtension);
        return Project.PathResolver.GetFileNameWithoutExtension(fileName);
    }

    protected sealed override Option<CodeFile> CreateFile() 
        => dialogService.PromptUserInputDialog(DialogName, GetSuggestedFileName())
            .Map(CreateFile);
}

internal abstract class NewClassFileCommandBase(CodeFolderNode node, IDialogService dialogService) 
        : UserInputAddFileCommandBase(node, dialogService)
{
    public override string FileExtension => node.Project.TemplateProvider.ClassFileExtension;
}
