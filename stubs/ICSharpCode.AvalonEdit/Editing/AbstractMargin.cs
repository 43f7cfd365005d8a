// Stand-in for AvalonEdit (not served here): base of the margins left of the text; the TextArea hands it its TextView.
using System.Windows;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public abstract class AbstractMargin : FrameworkElement
    {
        private TextView textView;

        public TextView TextView
        {
            get => textView;
            internal set
            {
                if (textView == value)
                    return;
                var old = textView;
                textView = value;
                OnTextViewChanged(old, value);
            }
        }

        protected virtual void OnTextViewChanged(TextView oldTextView, TextView newTextView)
        {
        }
    }
}
