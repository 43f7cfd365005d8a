/*
 * Holds a type's full name and assembly simple name, built from a Type or parsed from "TypeName,
 * AssemblyName" text that ToString writes back.
 */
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
            // Splits at the last comma: "A.B, Lib" gives "A.B" and "Lib"; with no comma,
            // AssemblyName is null.
            int index = str.LastIndexOf(',');
            this.TypeName = (index < 0 ? str : str.Substring(0, index)).Trim();
            this.AssemblyName = index < 0 ? null : str.Substring(index + 1).Trim();
        }

        public override string ToString()
        {
            return TypeName + ", " + AssemblyName;
        }
    }
}
