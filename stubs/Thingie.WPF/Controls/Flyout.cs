// Stand-in for the Thingie.WPF library (not served here): a panel with a header laid over its window's content,
// shown while IsOpen is true; the close button in its header sets IsOpen to false.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Thingie.WPF.Controls
{
    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            Background = System.Windows.SystemColors.WindowBrush;
            var close = new FrameworkElementFactory(typeof(Button));
            close.SetValue(ContentProperty, "×");
            close.SetValue(DockPanel.DockProperty, Dock.Right);
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => IsOpen = false));
            var header = new FrameworkElementFactory(typeof(DockPanel));
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.AppendChild(close);
            var title = new FrameworkElementFactory(typeof(ContentPresenter));
            title.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            header.AppendChild(title);
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            panel.AppendChild(header);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            Template = new ControlTemplate(typeof(Flyout)) { VisualTree = panel };
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }
    }
}
