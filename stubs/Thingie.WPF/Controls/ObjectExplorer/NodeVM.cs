// Stand-in for the Thingie.WPF library (not served here): a node of the object-explorer tree with lazily populated
// children, context commands, and overridable rename/delete/move/activate/select and filter behaviour.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Thingie.WPF.Controls.ObjectExplorer
{
    public class NodeVM : ChangeNotifierBase
    {
        private string name;
        private bool isExpanded;
        private bool isSelected;
        private bool isVisible = true;
        private bool? isChecked;
        private bool isInEditMode;
        private ObservableCollection<NodeVM> nodes;

        public NodeVM(string name)
        {
            this.name = name;
        }

        public virtual string Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        public virtual string DisplayText => Name;
        public virtual string SearchName => Name;
        public virtual object Image => null;
        public virtual object Badge => null;
        public virtual string ToolTip => null;
        public virtual bool IsBold => false;
        public virtual bool IsScopeRoot => false;
        public virtual bool CheckboxEnabled => false;
        public virtual bool IsThreeState => true;

        public int Order { get; set; }

        public NodeVM Parent { get; private set; }

        public ObservableCollection<ContextCommand> ContextCommands { get; } = new ObservableCollection<ContextCommand>();

        public virtual bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public virtual bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public virtual bool? IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsInEditMode
        {
            get => isInEditMode;
            set
            {
                isInEditMode = value;
                OnPropertyChanged(nameof(IsInEditMode));
            }
        }

        public ObservableCollection<NodeVM> Nodes
        {
            get
            {
                if (nodes == null)
                {
                    nodes = new ObservableCollection<NodeVM>();
                    nodes.CollectionChanged += Nodes_CollectionChanged;
                    PopulateNodes(nodes);
                }
                return nodes;
            }
        }

        private void Nodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var node in e.NewItems?.OfType<NodeVM>() ?? Enumerable.Empty<NodeVM>())
                node.Parent = this;
        }

        protected virtual void PopulateNodes(ObservableCollection<NodeVM> nodes)
        {
        }

        protected void OnNameUpdated(string newName)
        {
            Name = newName;
        }

        public virtual bool CanRename() => false;

        public void Rename(string newName)
        {
            var oldName = Name;
            DoRename(oldName, newName);
            Name = newName;
        }

        protected virtual void DoRename(string oldName, string newName)
        {
        }

        public virtual bool CanDelete() => false;

        public virtual void Delete()
        {
            DoDelete();
            Parent?.Nodes.Remove(this);
        }

        protected virtual void DoDelete()
        {
        }

        public virtual bool CanMove(NodeVM proposedParent) => false;

        public virtual void Move(NodeVM newParent)
        {
        }

        public virtual bool CanActivate() => false;

        public virtual void Activate()
        {
        }

        public virtual bool CanSelect() => false;

        public virtual void Select()
        {
        }

        public void Visit(Action<NodeVM> action)
        {
            action(this);
            foreach (var node in Nodes.ToList())
                node.Visit(action);
        }

        public IEnumerable<NodeVM> GetNodesRecursive(bool includeSelf)
        {
            return (includeSelf ? new[] { this } : Enumerable.Empty<NodeVM>()).Concat(Nodes.SelectMany(n => n.GetNodesRecursive(true)));
        }

        public IEnumerable<NodeVM> GetAncestors()
        {
            for (var node = Parent; node != null; node = node.Parent)
                yield return node;
        }

        internal void ApplyFilter(IEnumerable<string> filterSegments, List<string> nodePathSegments)
        {
            var path = nodePathSegments.Concat(new[] { SearchName }).ToList();
            foreach (var node in Nodes)
                node.ApplyFilter(filterSegments, path);
            IsVisible = SatisfiesFilter(filterSegments, path) || Nodes.Any(n => n.IsVisible);
        }

        protected virtual bool SatisfiesFilter(IEnumerable<string> filterSegments, List<string> nodePathSegments)
        {
            var path = string.Join(" ", nodePathSegments).ToLowerInvariant();
            return filterSegments.All(s => path.Contains(s.ToLowerInvariant()));
        }

        protected void UpdateVisibility()
        {
            OnPropertyChanged(nameof(IsVisible));
            Parent?.UpdateVisibility();
        }
    }
}
