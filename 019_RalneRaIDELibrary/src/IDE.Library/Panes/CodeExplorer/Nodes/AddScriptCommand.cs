/*
 * Commands that add a new interactive script, in an SQL dialect or C#, to a folder. CreateFile
 * gets the script from the subclass's CreateNewScript and lets the user configure it in a dialog.
 * It then saves the script under a free path in the folder, and the base command reveals and
 * activates the new node. Each concrete class sets only the menu text, the icon and which project
 * factory makes the script.
 */
using RalneRa.Apps.Contract;
using RalneRa.ProjectSystem;
using RalneRa.IDE.Library.Resources;
using RalneRa.Services;
using RalneRa.Tools;

namespace RalneRa.UI.Panes.CodeExplorer.Nodes;

internal abstract class AddScriptCommand(
        CodeFolderNode node, WindowService windowService, IDialogService dialogService
    ) 
    : AddFileCommandBase(node, dialogService)
{
    /// <summary>
    /// Subclasses return the script to configure; CreateFile calls this once per execution, before
    /// showing the dialog.
    /// </summary>
    protected abstract InteractiveScript CreateNewScript();
    
    protected sealed override Option<CodeFile> CreateFile()
    {
        var newScript = CreateNewScript();

        // Cancelling the configuration dialog returns None before any path is picked or any file
        // is written, so nothing is added to the folder.
        if (!windowService.ConfigureScriptDialog(newScript!))
            return None.Value;
        
        // The project searches for a path that is not yet taken, using the folder's path and the
        // script's own file-name template.
        var fileName = Project.FindAvailableFilePath(node.Path, newScript.GetFileNameTemplate());
        
        // The script is saved before it is returned, so it already exists when the base command
        // refreshes the folder and looks for its node.
        newScript.SaveAs(fileName);
        return newScript;
    }
}

/// <summary>
/// Menu entry for a new SQLite script; the other SQL commands below follow the same shape with
/// their own factory.
/// </summary>
internal class AddSqliteScriptCommand : AddScriptCommand
{
    public override string Text => "Sqlite script";
    public override object Image => ResourcesHelperIDE.SqliteScriptIconUri;
    
    protected override InteractiveScript CreateNewScript() 
        => Project.NewSQLiteScript();
    
    public AddSqliteScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}

internal class AddPostgresScriptCommand : AddScriptCommand
{
    public override string Text => "Postgres script";
    public override object Image => ResourcesHelperIDE.PostgreScriptIconUri;

    protected override InteractiveScript CreateNewScript() 
        => Project.NewPostgreSQLScript();
    
    public AddPostgresScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}

internal class AddMySqlScriptCommand : AddScriptCommand
{
    public override string Text => "MySQL script";
    public override object Image => ResourcesHelperIDE.MySqlScriptIconUri;

    protected override InteractiveScript CreateNewScript() 
        => Project.NewMySqlScript();
    
    public AddMySqlScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}

internal class AddOracleScriptCommand : AddScriptCommand
{
    public override string Text => "Oracle script";
    public override object Image => ResourcesHelperIDE.OracleScriptIconUri;

    protected override InteractiveScript CreateNewScript() 
        => Project.NewOracleScript();
    
    public AddOracleScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}

internal class AddSnowflakeScriptCommand : AddScriptCommand
{
    public override string Text => "Snowflake script";
    public override object Image => ResourcesHelperIDE.SnowflakeScriptIconUri;

    protected override InteractiveScript CreateNewScript() 
        => Project.NewSnowlakeSqlScript();
    
    public AddSnowflakeScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}

internal class AddMsSqlScriptCommand : AddScriptCommand
{
    public override string Text => "SqlServer script";
    public override object Image => ResourcesHelperIDE.RibbonSqlServerUri;

    protected override InteractiveScript CreateNewScript() 
        => Project.NewMsSqlScript();
    
    public AddMsSqlScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}

/// <summary>
/// Same flow as the SQL commands, but the script comes from the project's NewCSScript.
/// </summary>
internal class AddCSharpScriptCommand : AddScriptCommand
{
    public override string Text => "C# script";
    public override object Image => ResourcesHelperIDE.RibbonSqlServerUri;

    protected override InteractiveScript CreateNewScript() 
        => Project.NewCSScript();
    
    public AddCSharpScriptCommand(CodeFolderNode node, WindowService windowService, IDialogService dialogService) 
        : base(node, windowService, dialogService) {}
}
