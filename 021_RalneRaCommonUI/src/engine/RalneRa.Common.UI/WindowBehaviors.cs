/*
 * Provides a bool attached property for windows that, when set true, hooks the window's Loaded and
 * Closed events. On load, the window is a ModelessWindow and its handler is added to the static
 * WindowFocusHelper.FocusChanged event. On close, its FocusBehaviors dispatcher-frame flag is
 * cleared and the handler is removed. Setting the property false detaches the load and close
 * hooks.
 */
using System;
using System.Windows;

namespace RalneRa.Common.UI
{
    public class WindowBehaviors
    {
        /// <summary>
        /// Defaults to false, and the callback runs only when the value changes, so setting true
        /// twice attaches the hooks once.
        /// </summary>
        public static readonly DependencyProperty DispatcherFrameManagedWindowFocusProperty =
            DependencyProperty.RegisterAttached("DispatcherFrameManagedWindowFocus",
                typeof(bool), typeof(WindowBehaviors),
                new PropertyMetadata(false, OnDispatcherFrameManagedWindowFocus));

        public static bool GetDispatcherFrameManagedWindowFocus(DependencyObject obj)
        {
            return (bool) obj.GetValue(DispatcherFrameManagedWindowFocusProperty);
        }

        public static void SetDispatcherFrameManagedWindowFocus(DependencyObject obj, bool value)
        {
            obj.SetValue(DispatcherFrameManagedWindowFocusProperty, value);
        }

        private static void OnDispatcherFrameManagedWindowFocus(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            var window = dependencyObject as Window;

            // The registered type is bool, so the else branch guards against any other value.
            if (args.NewValue is bool enabled)
            {
                if (enabled)
                {
                    // The handlers are static and shared by every window, and the sender tells
                    // them which window raised the event.
                    window.Loaded += Window_Loaded;
                    window.Closed += Window_Closing;
                }
                else
                {
                    window.Loaded -= Window_Loaded;
                    window.Closed -= Window_Closing;
                }
            }
            else
            {
                throw new ArgumentException("Expected value type was bool.");
            }
        }

        private static void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var modelessWindow = sender as ModelessWindow;
            // The static event keeps the window's handler until the close handler removes it.
            WindowFocusHelper.FocusChanged += modelessWindow.WindowFocusHelper_FocusChanged;
        }

        private static void Window_Closing(object sender, EventArgs e)
        {
            var modelessWindow = sender as ModelessWindow;

            // Resets the dispatcher-frame flag only when it is set, so the closed window no longer
            // reports a frame.
            if (FocusBehaviors.GetHasDispatcherFrame(modelessWindow))
                FocusBehaviors.SetHasDispatcherFrame(modelessWindow, false);

            WindowFocusHelper.FocusChanged -= modelessWindow.WindowFocusHelper_FocusChanged;
        }
    }
}
