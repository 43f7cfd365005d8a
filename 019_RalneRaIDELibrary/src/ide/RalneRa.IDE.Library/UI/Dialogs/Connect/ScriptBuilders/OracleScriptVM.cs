/*
 * Adds the Oracle connection type: the script view model supplies a connection-string editor whose
 * properties read and write an Oracle connection string builder. Attributes place each property in
 * a grid category and order, and every setter writes through to the builder and raises a change
 * notice.
 */
using System.Windows;
using System.Windows.Controls;
using RalneRa.ProjectSystem;
using Thingie.WPF;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.UI.Dialogs.Connect.ScriptBuilders
{
    public class OracleScriptVM : DbScriptVM
    {
        public OracleScriptVM(OracleScript oracleScript) : base(oracleScript)
        {
        }

        protected override ICustomEditor CreateConnectionStringVM()
        {
            return new OracleConStrVM();
        }
    }

    class OracleConStrVM : ConnectionStringEditorVMBase<Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder>
    {
        /// <summary>
        /// Each builder this editor creates has Pooling set to false before any connection string
        /// is applied to it.
        /// </summary>
        protected override Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder CreateBuilder()
        {
            return new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder()
            {
                Pooling = false
            };
        }

        /// <summary>
        /// Order values follow the categories: single digits for Connection, 100s for Credentials
        /// and 400s for Advanced.
        /// </summary>
        [Editable]
        [Order(1)]
        [Category("Connection")]
        public string DataSource 
        { 
            get => this.Builder.DataSource;
            set { Builder.DataSource = value; this.OnPropertyChanged(() => DataSource); }
        }

        [Editable]
        [Order(401)]
        [Category("Advanced")]
        [System.ComponentModel.Description("Warning: checking this option could lead to issues with imported temp tables, as temp tables are not cleaned for pooled connections.")]
        public bool Pooling 
        { 
            get => this.Builder.Pooling;
            set { Builder.Pooling = value; this.OnPropertyChanged(() => Pooling); }
        }

        [Editable]
        [Order(101)]
        [Category("Credentials")]
        public string UserName
        {
            // The grid shows UserName, but the value lives in the builder's UserID.
            get => this.Builder.UserID;
            set { this.Builder.UserID = value; this.OnPropertyChanged(() => UserName); }
        }

        [Editable]
        [Order(102)]
        [Category("Credentials")]
        public string Password
        {
            get => this.Builder.Password;
            set { this.Builder.Password = value; this.OnPropertyChanged(() => Password); }
        }
    }
}
