using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using RalneRa.Apps.Contract;

namespace RalneRa.Apps
{
    /// <summary>
    /// Represents a command displayed in the Excel context menu when right-clicking a cell.
    /// This should be sub-classed to then be added to the menu by RalneRa
    /// </summary>
    public abstract class ContextMenuCommand : IContextMenuCommand
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // May be used to positions some commands first
        public int Order {get;set;} = 100;

        // May be used to grouping related commands
        public string Category {get;set; } = null;

        private string caption;
        private string pictureResourceName;
        private string maskResourceName;
        private int faceId;

        public ContextMenuCommand(string caption, // Excel context menu item caption
            IReadOnlyCollection<string> allowedLocations = null,
            string category = null,
            int order = 100,
            int faceId = 0,
            string pictureResourceName = "",
            string maskResourceName = "")
        {
            this.Caption = caption;
            this.AllowedLocations = allowedLocations ?? new[] { "Cell" };
            this.Category = category;
            this.Order = order;
            this.FaceId = faceId;
            this.PictureResourceName = pictureResourceName;
            this.MaskResourceName = maskResourceName;
        }

        public IReadOnlyCollection<string> AllowedLocations { get; }

        public virtual string Caption 
        { 
            get => caption;
            set
            {
                caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        /// <summary>
        /// Override this to decide whether menu item should be visible.
        /// If overridden, fire <see cref="PropertyChanged"/> with property name exactly equal to nameof(Visible)
        /// </summary>
        private bool visible = true;
        public virtual bool Visible {
            get => visible;
            set
            {
                visible = value;
                OnPropertyChanged(nameof(Visible));
            }

        }

        /// <summary>
        /// Override this to decide whether menu item should be enabled.
        /// If overridden, fire <see cref="PropertyChanged"/> with property name exactly equal to nameof(Enabled)
        /// </summary>
        private bool enabled = true;
        public virtual bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        // Picture of menu item
        public string PictureResourceName
        {
            get { return pictureResourceName; }
            set
            {
                pictureResourceName = value;
                OnPropertyChanged(nameof(PictureResourceName));
            }
        }

        public string MaskResourceName
        {
            get { return maskResourceName; }
            set
            {
                maskResourceName = value;
                OnPropertyChanged(nameof(MaskResourceName));
            }
        }

        public int FaceId
        {
            get { return faceId; }
            set
            {
                faceId = value;
                OnPropertyChanged(nameof(FaceId));
            }
        }

        public event EventHandler<CommandChangedArgs> Changed;

        /// <summary>
        /// To notify PropertyChanged subscribers and <see cref="Changed"/> event listeners
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            Changed?.Invoke(this, new CommandChangedArgs(propertyName));
        }

        /// <summary>
        /// Override this to implement menu item action
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Override this to be shown in the context menu as child commands for this one 
        /// </summary>
        public virtual IContextMenuCommand[] ChildCommands => Array.Empty<IContextMenuCommand>();

    }
}
