/*
 * Shows a function parameter with its type as a badge. It finds its catalog entry in the parameter
 * list of the function node above it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
	class ParameterNode : CatalogNodeBase
	{
		readonly ParameterInfo parameter;

		public override object Image {
			get {
				return ResourcesHelperIDE.ParameterUri;
			}
		}

		public override object Badge
        {
            get
            {
                return "(" + parameter.Type + ")";
            }
        }

        public override string ToolTip
        {
            get
            {
                return parameter.Description.Coallesce(parameter.Name);
            }
        }

        public ParameterNode(ParameterInfo parameter) : base(parameter)
        {
            this.parameter = parameter;
        }

        protected override CatalogItemBase FindItem(IEnumerable<CatalogItemBase> catalog, string name)
        {
            // The owning function is found by climbing past folder nodes. This works directly
            // under a FunctionNode and inside the Inputs folder of a FunctionTabularNode.
            // Parameters are then matched by FullName.
            var catalogItem = FindContainingCatalogItem(Parent).Item as FunctionBase;
            var matches = catalogItem.Parameters.OfType<ParameterInfo>().Where(c => c.FullName == name).ToList();
            return matches.SingleOrDefault();
        }

        private CatalogNodeBase FindContainingCatalogItem(NodeVM node)
        {
            switch (node)
            {
                case CatalogNodeBase nodeBase: return nodeBase;
                case FolderNode _: return FindContainingCatalogItem(node.Parent);
                // Any ancestor that is neither a folder nor a catalog node ends the search with an
                // exception.
                default: throw new Exception("Column nodes should be directly inside a CatalogNode or nested inside one in a folder node");
            }
        }
    }
}
