using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalneRa.ProjectSystem;
using Thingie.WPF;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;
using CategoryAttribute = Thingie.WPF.Attributes.CategoryAttribute;

namespace RalneRa.UI.Dialogs.Connect.ScriptBuilders
{
    /// <summary>
    /// What the connect dialog edits of a script: the data-context tables it sees and whether their special (hidden) columns are
    /// included; <see cref="Accept"/> writes them to the script. Jot keeps <see cref="IncludeSpecialColumns"/> per kind of script.
    /// </summary>
    public class ScriptVM : ChangeNotifierBase
    {
        private readonly InteractiveScript script;
        private readonly CustomEditorSelectTablesVM tablesVM;
        private ICustomEditor tablesEditor;
        private bool includeSpecialColumns;
        private bool tablesLoaded;

        public ScriptVM(InteractiveScript script)
        {
            this.script = script;
            includeSpecialColumns = script.IncludeHiddenColumns;
            tablesVM = new CustomEditorSelectTablesVM(script);
            tablesVM.PropertyChanged += (s, e) => ShowTableFilter();
            ShowTableFilter();
        }

        // The script's tables are checked once the data context's tables are listed.
        private void ShowTableFilter()
        {
            if (tablesVM.Nodes != null && !tablesLoaded)
            {
                tablesLoaded = true;
                tablesVM.SetFilter(script.TableFilter);
            }
        }

        public string Name => script.GetFriendlyName();

        [Editable]
        [Order(100)]
        [Category("Data context")]
        [Description("If enabled, the special (hidden) columns of the workbook's tables are included.")]
        public bool IncludeSpecialColumns
        {
            get => includeSpecialColumns;
            set
            {
                includeSpecialColumns = value;
                OnPropertyChanged();
            }
        }

        [Order(101)]
        [Category("Data context")]
        public ICustomEditor Tables => tablesEditor ?? (tablesEditor = new CustomEditorSelectTables(tablesVM));

        public virtual void Accept()
        {
            script.IncludeHiddenColumns = IncludeSpecialColumns;
            if (tablesLoaded)
                script.TableFilter = tablesVM.GetFilter();
        }
    }

    /// <summary>
    /// A database script's settings: also the connection string, which <see cref="Accept"/> keeps under <see cref="ConnectionName"/>
    /// in the project's configuration, where the script's engine finds it. Jot keeps the connection strings used before; a script
    /// without one of its own starts from the last.
    /// </summary>
    public abstract class DbScriptVM : ScriptVM
    {
        private readonly SQLScriptBase script;
        private ICustomEditor connectionStringVM;
        private ICustomEditor connectionStringEditor;
        private string connectionName;

        protected DbScriptVM(SQLScriptBase script) : base(script)
        {
            this.script = script;
            connectionName = script.ConnectionStringName ?? "Default";
        }

        protected abstract ICustomEditor CreateConnectionStringVM();

        [Editable]
        [Order(1)]
        [Category("Connection")]
        [Description("The name of the connection string in the project's configuration.")]
        public string ConnectionName
        {
            get => connectionName;
            set
            {
                connectionName = value;
                OnPropertyChanged();
            }
        }

        [Order(2)]
        [Category("Connection")]
        public ICustomEditor ConnectionString => connectionStringEditor ?? (connectionStringEditor = new CustomEditorPropGrid(ConnectionStringVM));

        internal ICustomEditor ConnectionStringVM
        {
            get
            {
                if (connectionStringVM == null)
                {
                    connectionStringVM = CreateConnectionStringVM();
                    connectionStringVM.Value = script.Project.ConfigFile.GetConfiguration(false).ConnectionStrings
                        .GetConnectionString(script.ConnectionStringCategory, ConnectionName, true) ?? PreviousConnections.FirstOrDefault();
                }
                return connectionStringVM;
            }
        }

        public List<string> PreviousConnections { get; set; } = new List<string>();

        public override void Accept()
        {
            base.Accept();
            var connectionString = (string)ConnectionStringVM.Value;
            if (!string.IsNullOrEmpty(connectionString))
            {
                script.Project.ConfigFile.UpdateConfiguration(c => c.ConnectionStrings.SetConnectionString(script.ConnectionStringCategory, ConnectionName, connectionString));
                PreviousConnections = new[] { connectionString }.Concat(PreviousConnections.Where(c => c != connectionString)).Take(10).ToList();
                OnPropertyChanged(nameof(PreviousConnections));
            }
            script.ConnectionStringName = ConnectionName;
        }
    }
}
