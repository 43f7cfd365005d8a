/*
 * Adds the Snowflake connection type through an editor over a builder that declares no members of
 * its own, so it offers no typed properties and relies only on the key-value handling of
 * DbConnectionStringBuilder.
 */
using System.Windows;
using System.Windows.Controls;
using RalneRa.ProjectSystem;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;

namespace RalneRa.UI.Dialogs.Connect.ScriptBuilders
{
    public class SnowflakeSQLScriptVM : DbScriptVM
    {
        public SnowflakeSQLScriptVM(SnowflakeSQLScript swfScript) : base(swfScript)
        {
        }

        protected override ICustomEditor CreateConnectionStringVM()
        {
            return new SnowflakeSQLConStrVM();
        }
    }

    class SnowflakeSQLConStrVM : ConnectionStringEditorVMBase<SnowflakeDbConnectionStringBuilder>
    {
        protected override SnowflakeDbConnectionStringBuilder CreateBuilder()
        {
            return new SnowflakeDbConnectionStringBuilder() {  };
        }
    }

    class SnowflakeDbConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
    {
    }
}
