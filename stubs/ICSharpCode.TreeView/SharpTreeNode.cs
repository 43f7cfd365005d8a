// Stand-in for ICSharpCode.TreeView (not served here): a node of a SharpTreeView. A lazily loading node loads its
// children the first time it is expanded; editable nodes are renamed through LoadEditText/SaveEditText, deletable
// ones deleted through CanDelete/Delete.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ICSharpCode.TreeView
{
    public class SharpTreeNode : INotifyPropertyChanged
    {
        private bool lazyLoading, isExpanded, isEditing;

        public SharpTreeNode()
        {
            Children = new SharpTreeNodeCollection(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SharpTreeNodeCollection Children { get; }
        public SharpTreeNode Parent { get; internal set; }

        public virtual object Text => null;
        public virtual object Icon => null;
        public virtual object ToolTip => null;
        public virtual bool CanExpandRecursively => true;
        public virtual bool IsEditable => false;

        public bool LazyLoading
        {
            get => lazyLoading;
            set
            {
                lazyLoading = value;
                RaisePropertyChanged(nameof(LazyLoading));
            }
        }

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value)
                    return;
                isExpanded = value;
                if (value && LazyLoading)
                {
                    LazyLoading = false;
                    LoadChildren();
                }
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsEditing
        {
            get => isEditing;
            set
            {
                isEditing = value;
                RaisePropertyChanged(nameof(IsEditing));
            }
        }

        public virtual string LoadEditText() => Text?.ToString();

        public virtual bool SaveEditText(string value) => false;

        public virtual bool CanDelete(SharpTreeNode[] nodes) => false;

        public virtual void Delete(SharpTreeNode[] nodes) => throw new NotSupportedException($"{GetType().Name} does not delete nodes");

        protected virtual void LoadChildren() => throw new NotSupportedException($"{GetType().Name} loads lazily but does not override LoadChildren");

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public sealed class SharpTreeNodeCollection : ObservableCollection<SharpTreeNode>
    {
        private readonly SharpTreeNode owner;

        internal SharpTreeNodeCollection(SharpTreeNode owner)
        {
            this.owner = owner;
        }

        public void AddRange(IEnumerable<SharpTreeNode> nodes)
        {
            foreach (var node in nodes.ToList())
                Add(node);
        }

        protected override void InsertItem(int index, SharpTreeNode item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, SharpTreeNode item)
        {
            this[index].Parent = null;
            item.Parent = owner;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var node in this)
                node.Parent = null;
            base.ClearItems();
        }
    }
}
