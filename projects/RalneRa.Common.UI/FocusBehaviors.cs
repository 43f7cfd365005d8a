using System;
using System.Windows;
using System.Windows.Threading;

namespace RalneRa.Common.UI
{
    public class FocusBehaviors
    {
        public static readonly DependencyProperty HasDispatcherFrameProperty =
            DependencyProperty.RegisterAttached("HasDispatcherFrame",
                typeof(bool), typeof(FocusBehaviors),
                new PropertyMetadata(false, OnHasDispatcherFrameChanged));

        private static readonly DependencyProperty DispatcherFrameProperty =
            DependencyProperty.RegisterAttached("DispatcherFrame", typeof(DispatcherFrame), typeof(FocusBehaviors));

        public static bool GetHasDispatcherFrame(DependencyObject obj)
        {
            return (bool) obj.GetValue(HasDispatcherFrameProperty);
        }

        public static void SetHasDispatcherFrame(DependencyObject obj, bool value)
        {
            obj.SetValue(HasDispatcherFrameProperty, value);
        }

        private static void OnHasDispatcherFrameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if ((bool) args.NewValue)
            {
                var frame = new DispatcherFrame();
                obj.SetValue(DispatcherFrameProperty, frame);
                obj.Dispatcher.BeginInvoke(new Action(() => Dispatcher.PushFrame(frame)));
            }
            else if (obj.GetValue(DispatcherFrameProperty) is DispatcherFrame frame)
            {
                frame.Continue = false;
                obj.ClearValue(DispatcherFrameProperty);
            }
        }
    }
}
