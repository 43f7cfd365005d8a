/*
 * Displays a stored procedure as a node labelled with its name and shown with the stored-procedure
 * icon.
 */
using RalneRa.IDE.Library.Resources;
using RalneRa.ProjectSystem;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
	class StoredProcedureNode : NodeVM
    {
        public StoredProcedureNode(StoredProcedureInfo sp) : base(sp.Name)
        {
        }

		public override object Image {
			get {
				return ResourcesHelperIDE.StoredProcedureUri;
			}
		}
	}
}
