/*
 * Shows a scalar catalog function, with its output type as a badge and its parameters as
 * ParameterNode children. A signature string built at construction lets FindItem tell apart
 * functions that share one full name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.Services;
using RalneRa.Tools;
using Thingie.WPF.Controls.ObjectExplorer;
using static System.String;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
	class FunctionNode : CatalogNodeBase
	{
		readonly string paramsStr;

		public override object Image {
			get {
				return ResourcesHelperIDE.FunctionUri;
			}
		}

		public FunctionNode(FunctionScalar func) : base(func)
		{
			this.paramsStr = ParamsString(func);
		}

		private static string ParamsString(FunctionScalar func)
		{
			// The signature is the parameter types joined by commas, prefixed with "agg:" for
			// aggregates: an aggregate taking int and text gives "agg:int,text".
			return (func.IsAggregate ? "agg:" : "") + Join(",", func.Parameters.Select(p => p.Type));
		}

		public override object Badge
        {
            get
            {
                return $"({(Item as FunctionScalar)?.Output.TypeName})";
            }
        }

        protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name)
		{
			// SingleOrDefault gives null when nothing matches and throws if two functions share
			// both name and signature.
			return catalog.GetScalarFunctions().SingleOrDefault(f => f.FullName == name && ParamsString(f) == paramsStr);
		}

		protected override IEnumerable<CatalogItemBase> GetChildObjects(CatalogItemBase item)
        {
            return (item as FunctionScalar).Parameters.OfType<ParameterInfo>();
        }

        protected override CatalogNodeBase CreateChildNode(CatalogItemBase child)
        {
            return new ParameterNode(child as ParameterInfo);
        }
    }
}
