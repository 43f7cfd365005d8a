using System;
using System.Linq;

namespace RalneRa.Data.Context
{
    public class TypeNameString
    {
        public string TypeName { get; set; }
        public string AssemblyName { get; set; }

        public TypeNameString(Type t)
        {
            this.TypeName = t.FullName;
            this.AssemblyName = t.Assembly.GetName().Name;
        }

        public TypeNameString(string str)
        {
            string[] tokens = str.Split(new []{ ','}).Select(x => x.Trim()).ToArray();
            this.TypeName = tokens[0];
            this.AssemblyName = tokens[1];
        }

        public override string ToString()
        {
            return TypeName + ", " + AssemblyName;
        }
    }
}
