/*
 * Dialog for choosing one of a list of configuration objects and editing it in a property editor.
 * The window creates an EditableListVM, which holds the selection and a message, and passes it a
 * close callback. Clicking Accept calls the view model, which validates the selected object, then
 * calls the callback. The callback checks the property editor for errors and closes the dialog
 * with a true result. The tracker persists the view model's state only after the dialog closes
 * successfully.
 */
using Jot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Thingie.WPF;

using System.Windows.Controls;
using Thingie.WPF.Controls.PropertiesEditor;
using Tracker = Jot.Tracker;
using System.Collections;

namespace RalneRa.UI.Dialogs
{
    public partial class ListEditorDialog : Window
    {
        /// <summary>
        /// Reads and writes the left column's width; the setter always creates an absolute pixel
        /// GridLength.
        /// </summary>
        public double SplitterWidth 
        { 
            get 
            {
                return leftCol.Width.Value;
            }
            set 
            { 
                leftCol.Width = new GridLength(value); 
            }
        }

        public ListEditorDialog(Tracker tracker, List<object> configObjects)
        {
            InitializeComponent();

            // No object is passed as the initial selection, so the view model starts on the first
            // object.
            var vm = new EditableListVM(configObjects, tracker, null, () =>
            {
                // Moves focus to the Accept button before the property editor is checked for
                // errors.
                this.btnAccept.Focus();

                if (!propEdit.HasErrors())
                {
                    DialogResult = true;
                    Close();

                    // Returning true tells Accept that the dialog closed, which lets it persist
                    // tracked state.
                    return true;
                }

                return false;
            });

            this.DataContext = vm;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e) => ((EditableListVM)DataContext).Accept();
    }

    /// <summary>
    /// View model for the dialog: it holds the list, the selected index, a status message and the
    /// close callback, and registers itself with the tracker.
    /// </summary>
    internal sealed class EditableListVM : ChangeNotifierBase
    {
        private int selectedIndex;
        private readonly Tracker tracker;
        private readonly Func<bool> _closeDialogAction;

        /// <summary>
        /// Setting the index also announces SelectedObject and clears Message, so an old validation
        /// error disappears when the selection changes.
        /// </summary>
        public int SelectedIndex
        {
            get => selectedIndex;
            set 
            {
                selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
                OnPropertyChanged(nameof(SelectedObject));
                this.Message = null;
            }
        }

        public object SelectedObject
        {
            // Looked up by index on each read. With an empty list the index is -1, for example
            // FirstOrDefault gives null, IndexOf returns -1, and ElementAt throws.
            get => TargetObjects.ElementAt(selectedIndex);
        }

        public IEnumerable<object> TargetObjects { get; set; }

        public EditableListVM(IEnumerable<object> objects, Tracker tracker, object selectedObject, Func<bool> closeDialogAction)
        {
            _closeDialogAction = closeDialogAction;
            this.tracker = tracker;
            // Registered with the tracker before the list and index are assigned in the lines
            // below.
            tracker.Track(this);
            TargetObjects = objects;
            // With no selectedObject given, the first object is selected, giving index 0 for a
            // non-empty list.
            selectedIndex = objects.ToList().IndexOf(selectedObject ?? objects.FirstOrDefault());
        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Runs two checks in order: the selected object's own Validate, if it supports validation,
        /// and then the property editor errors inside the close callback.
        /// </summary>
        public void Accept()
        {
            if (this.SelectedObject is ISupportValidation sv)
            {
                var res = sv.Validate();
                if (!res.IsValid)
                {
                    // A failed object validation shows its message and leaves the dialog open
                    // without calling the callback.
                    this.Message = res.Message;
                    return;
                }
            }

            // The callback closes the dialog and returns true only when the property editor has no
            // errors; otherwise a generic error message is shown.
            if (_closeDialogAction())
            {
                tracker.Persist(this);
            }
            else
            {
                this.Message = "Entry contains errors!";
            }
        }
    }
}
