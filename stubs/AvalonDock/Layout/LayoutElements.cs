// Stand-in for AvalonDock (not served here): the layout model. A root holds a panel; panels hold panels and panes side
// by side (Orientation); panes hold anchorables (tool windows) or documents. Contents are found by ContentId.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
    }

    public interface ILayoutUpdateStrategy
    {
        bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown);
        bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown);
    }

    public abstract class LayoutElement : DependencyObject, ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }

        // Raised on the root when anything in the tree that its view shows changes.
        internal void OnLayoutChanged()
        {
            ILayoutElement element = this;
            while (element.Parent != null)
                element = element.Parent;
            (element as LayoutRoot)?.RaiseUpdated();
        }
    }

    internal interface ILayoutGroup
    {
        void Add(LayoutElement child);
    }

    [ContentProperty(nameof(Children))]
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer, ILayoutGroup where T : LayoutElement
    {
        protected LayoutGroup()
        {
            Children.CollectionChanged += (s, e) =>
            {
                foreach (T child in e.OldItems ?? new T[0])
                    child.Parent = null;
                foreach (T child in e.NewItems ?? new T[0])
                    child.Parent = this;
                OnLayoutChanged();
            };
        }

        public ObservableCollection<T> Children { get; } = new ObservableCollection<T>();

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children;

        void ILayoutGroup.Add(LayoutElement child) => Children.Add((T)child);
    }

    [ContentProperty(nameof(RootPanel))]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel rootPanel;

        internal event EventHandler Updated;

        public LayoutPanel RootPanel
        {
            get => rootPanel;
            set
            {
                if (rootPanel != null)
                    rootPanel.Parent = null;
                rootPanel = value;
                if (rootPanel != null)
                    rootPanel.Parent = this;
                RaiseUpdated();
            }
        }

        IEnumerable<ILayoutElement> ILayoutContainer.Children => RootPanel == null ? new ILayoutElement[0] : new ILayoutElement[] { RootPanel };

        internal void RaiseUpdated() => Updated?.Invoke(this, EventArgs.Empty);
    }

    public class LayoutPanel : LayoutGroup<LayoutElement>
    {
        public Orientation Orientation { get; set; }
    }

    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>
    {
        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);
        public GridLength DockHeight { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class LayoutDocumentPaneGroup : LayoutGroup<LayoutDocumentPane>
    {
    }

    public class LayoutDocumentPane : LayoutGroup<LayoutDocument>
    {
    }

    [ContentProperty(nameof(Content))]
    public abstract class LayoutContent : LayoutElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(LayoutContent));

        public event EventHandler<CancelEventArgs> Closing;

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string ContentId { get; set; }
        public object Content { get; set; }
        public ImageSource IconSource { get; set; }
        public object ToolTip { get; set; }
        public bool IsFloating => false;

        internal void Close()
        {
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            if (!args.Cancel && Parent is LayoutDocumentPane pane)
                pane.Children.Remove((LayoutDocument)this);
        }
    }

    public class LayoutAnchorable : LayoutContent
    {
        private bool isVisible = true;

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value)
                    return;
                isVisible = value;
                OnLayoutChanged();
            }
        }
    }

    public class LayoutDocument : LayoutContent
    {
    }

    public static class Extensions
    {
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element) =>
            element is ILayoutContainer container
                ? container.Children.SelectMany(child => new[] { child }.Concat(child.Descendents()))
                : Enumerable.Empty<ILayoutElement>();
    }
}
