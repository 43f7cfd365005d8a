/*
 * Groups a fixed set of child nodes under a folder entry whose icon follows its expanded state.
 * The folder hides itself when none of its children is visible, and PopulateNodes adds the
 * constructor's children to the collection it is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RalneRa.IDE.Library.Resources;
using Thingie.WPF.Controls.ObjectExplorer;

namespace RalneRa.UI.Panes.ObjectExplorer.Nodes
{
    class FolderNode : NodeVM
    {
        private readonly string name;
        private readonly IEnumerable<NodeVM> children;

        public override object Image {
            get {
				if (!IsExpanded)
					return ResourcesHelperIDE.ClosedFolderIconUri;

                return ResourcesHelperIDE.OpenFolderIconUri;
            }
        }

        public override bool IsExpanded {
            get { return base.IsExpanded; }
            set {
                base.IsExpanded = value;
                // Raising a change for Image lets a bound view swap the open and closed folder
                // icons whenever the folder is expanded or collapsed.
                OnPropertyChanged("Image");
            }
        }

		public override bool IsVisible
        {
            get
            {
				// An empty folder, or one whose children are all hidden, reports itself hidden
				// even when its own base visibility is set.
				return base.IsVisible && base.Nodes.Count(n => n.IsVisible) > 0;
            }
            set
            {
				base.IsVisible = value;
            }
        }

		public FolderNode(string name, IEnumerable<NodeVM> nodes) : base(name)
		{
            this.name = name;
			this.children = nodes;
		}

		protected override void PopulateNodes(ObservableCollection<NodeVM> nodes)
		{
			children.ToList().ForEach(n => nodes.Add(n));
		}
	}
}
