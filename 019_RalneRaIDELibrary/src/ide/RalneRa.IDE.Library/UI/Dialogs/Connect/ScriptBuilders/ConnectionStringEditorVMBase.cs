using System;
using System.Data.Common;
using System.Linq;
using Thingie.WPF;
using Thingie.WPF.Controls.PropertiesEditor.CustomEditing;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;

namespace RalneRa.UI.Dialogs.Connect.ScriptBuilders
{
    public class ConnectionStringEditorVMBase<T> : ChangeNotifierBase, ICustomEditor where T: DbConnectionStringBuilder
    {
        protected T Builder { get; private set; }

        public object Value 
        {
            get => (Builder as DbConnectionStringBuilder)?.ConnectionString;
            set 
            {
                Builder = CreateBuilder();
                try
                {
                    Builder.ConnectionString = (string)value;
                }
                catch
                {
                    // Swallow.
                }
            }
        }

        protected virtual T CreateBuilder()
        {
            return Activator.CreateInstance(typeof(T)) as T;
        }

        // Creates a connection string with a modified value in a property, leaving the internal builder intact.
        // You'd typically call this from property setter to compose a connection string with a new property value, so it could persist in jot tracker.
        public string GetConnectionStringWithModification(string key, object value)
        {
            var oldValue = this.Builder[key];
            this.Builder[key] = value;
            var connectionStr = this.Builder.ConnectionString;
            this.Builder[key] = oldValue;
            return connectionStr;
        }
    }
}
