/*
 * Declares the abstract host for the IDE window, together with three WPF value converters used by
 * bindings. Workspace2 calls Show before opening a document asynchronously. Concrete subclasses
 * supply the window handle, focus state, showing, hiding and layout reset. The converters turn
 * URIs into images and commands into WpfQsCommand wrappers. Each converter returns null for a null
 * value and throws NotImplementedException from ConvertBack.
 */
using RalneRa.Common.UI;
using RalneRa.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RalneRa.UI.Undocked
{

    public abstract class UIManager
    {

        public abstract nint Hwnd { get; }

        public event EventHandler IsVisibleChanged;
        bool _isVisible;
        /// <summary>
        /// The protected setter raises IsVisibleChanged on every assignment, including one that
        /// repeats the current value.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            protected set
            {
                _isVisible = value;
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public abstract bool HasFocus { get; }

        public virtual void Focus(Control control)
        {
            control.Focus();
        }

        public abstract void Show(Workspace2 workspace);
        public abstract void Hide();

        public abstract void ResetIDELayout();
    }

    public class ImageConverter : IValueConverter
    {
        /// <summary>
        /// IgnoreImageCache and OnLoad make WPF read the image afresh and completely at conversion
        /// time, so a changed file at the same URI is reloaded and its stream is not kept open. A
        /// value that is not a Uri, or an image that cannot be decoded, yields null instead of an
        /// exception.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            try
            {
                return BitmapFrame.Create((Uri)value, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);
            }
            catch
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class QSCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;

            // Creates a new WpfQsCommand wrapper on every conversion.
            return new WpfQsCommand(value as IRalneRaCommand);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class UriToImageConverter : IValueConverter
    {
        /// <summary>
        /// Unlike ImageConverter, this returns an Image element rather than an ImageSource and uses
        /// default bitmap caching. It has no try block, so a value that is not a Uri throws
        /// InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            Uri uri = (Uri)value;

            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = uri;
            bitmap.EndInit();
            return new Image { Source = bitmap };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();

        }
    }

}
