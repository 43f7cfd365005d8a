using System;

namespace RalneRa.Data
{
    public class Variable : IVariable
    {
        public string Name { get; }
        public virtual object Value { get; set; }
        public Type Type { get; }
        public event EventHandler<VariableChangedEventArgs> Changed = delegate { };

        public Variable(string name, object value)
        {
            this.Name = name;
            this.Type = value?.GetType() ?? typeof(object);
            this.Value = value;
        }

        /// <summary>
        /// Constructor yields a temporary variable that is not tracked anywhere.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="t"></param>
        public Variable(string name, Type t)
        {
            this.Type = t;
            this.Name = name;
        }

        public void Save()
        {
        }
    }
}
