/*
 * Keeps a text file's in-memory contents for a project and tracks edits against a baseline copy,
 * OriginalContents, so HasChanges can report unsaved edits. The Contents setter raises change
 * notices for both Contents and HasChanges. Save hands the item to the project, and OnSaved moves
 * the baseline to the current text. Open and Close toggle IsOpen, and Closed is raised on close
 * and on deletion. A companion folder, named by appending "$" to the file path, is deleted and
 * moved along with the file.
 */
using RalneRa.Apps.Contract;
using System;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem
{
    public class TxtFileItem : ProjectItem
    {
        public TxtFileItem(IProject project, string path) : base(project, path)
        {
            // On unload this raises Closed only if the item was open, because Close returns early
            // otherwise.
            this.Project.Unloaded += (s, e) => this.Close();
        }

        public bool IsOpen { get; private set; }

        private int selectionStart;

        private int selectionLength;

        private string contents = String.Empty;

        protected string OriginalContents { get; private set; } = String.Empty;

        public event EventHandler Closed;

        public virtual IEnumerable<GPTMessage> GetPromptMessages() => null;

        public virtual void Open()
        {
            IsOpen = true;
        }

        public virtual void Close()
        {
            // This guard means a second Close, or a Close on a never-opened item, raises no Closed
            // event.
            if (IsOpen == false)
                return;

            IsOpen = false;

            Closed?.Invoke(this, EventArgs.Empty);
        }

        protected internal override void OnDeleted()
        {
            base.OnDeleted();

            this.Project.DeleteFolder(NestingPath);
            // Closed is raised here whether or not the item was open, and IsOpen is left
            // unchanged.
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public string NestingPath => GetNestingPath(this.Path);

        [Jot.Configuration.Attributes.Trackable]
        public virtual string Contents
        {
            get => this.contents;
            set
            {
                this.contents = value;
                OnPropertyChanged(nameof(Contents));
                OnPropertyChanged(nameof(HasChanges));
            }
        }

        public virtual void ApplyCompletion(string completion)
        {
        }

        /// <summary>
        /// Appending "" turns a null on either side into an empty string, so a null contents
        /// against an "" baseline counts as no change.
        /// </summary>
        public bool HasChanges => string.Equals(this.contents + "", this.OriginalContents + "") == false;

        public int SelectionStart
        {
            get => selectionStart; set
            {
                selectionStart = value;
                OnPropertyChanged(nameof(SelectionStart));
            }
        }

        public int SelectionLength
        {
            get => selectionLength; set
            {
                selectionLength = value;
                OnPropertyChanged(nameof(SelectionLength));
            }
        }

        public void ResetContent(string contentToSet)
        {
            // The assignment runs right to left, so the baseline is set first and the Contents
            // setter then reports HasChanges as false.
            this.Contents = this.OriginalContents = contentToSet;
        }

        public void ResetChangesFlag()
        {
            // OriginalContents has a plain setter that raises nothing, so the HasChanges notice is
            // raised by hand here.
            this.OriginalContents = Contents;
            OnPropertyChanged(nameof(HasChanges));
        }

        public void ResetContentsChanges()
        {
            // Goes through the setter so that listeners see both the restored text and HasChanges
            // turning false.
            this.Contents = OriginalContents;
        }

        public void Save() => this.Project.Save(this);

        protected internal override void OnSaved()
        {
            base.OnSaved();
            ResetChangesFlag();
        }

        public void Rename(string newName) => this.Project.MoveItem(this, this.Project.PathResolver.ChangeName(this.Path, newName));

        protected internal override void OnMoved(string oldPath, string newPath)
        {
            base.OnMoved(oldPath, newPath);

            // The folder is moved only if it exists at the old location; for example, moving a.txt
            // to b.txt moves a.txt$ to b.txt$.
            var nestingFolderOldPath = GetNestingPath(oldPath);
            if (this.Project.FolderExists(nestingFolderOldPath))
                this.Project.MoveFolder(nestingFolderOldPath, NestingPath);
        }

        private static string GetNestingPath(string filePath)
        {
            // For example, "docs/a.txt" gives "docs/a.txt$".
            return filePath + "$";
        }
    }
}
