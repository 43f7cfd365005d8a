/*
 * Publishes the project as a package to a chosen feed. The window builds a view model that loads
 * the project's package metadata and registered feeds, tracks it with Jot so the feed index is
 * remembered, and binds it. Publish writes the edits back to the project configuration and pushes
 * to the selected feed; on success the state is persisted and the window closes, and on failure an
 * error dialog appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.NuGet;
using RalneRa.ProjectSystem;
using Thingie.WPF;

namespace RalneRa.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for PublishDialog.xaml
    /// </summary>
    public partial class PublishDialog : Window
    {
        public PublishDialog(IProject project, PackageHandler packageHandler, IDialogService dialogService, Jot.Tracker tracker)
        {
            InitializeComponent();
            // Declared first so the close callback can capture and persist the same instance that
            // is tracked.
            PublishDialogVM VM = null;
            VM = new PublishDialogVM(module: project, packageHandler: packageHandler, dialogService: dialogService, closeAction: () =>
            {
                tracker.Persist(VM);
                this.Close();
            });

            tracker.Track(VM);
            this.DataContext = VM;
        }

        private void btnPublish_Click(object sender, RoutedEventArgs e) => ((PublishDialogVM)DataContext).Publish();
    }

    internal class PublishDialogVM : ChangeNotifierBase, System.ComponentModel.IDataErrorInfo
    {
        readonly IProject project;
        readonly IDialogService dialogService;
        readonly Action closeAction;

        /// <summary>
        /// Always null, so every error is reported per property through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Names not listed here, Tags among them, fall through and return null, so they never
        /// block publishing.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case (nameof(Name)):
                        if (string.IsNullOrEmpty(Name))
                        {
                            return "Package Name Required";
                        }
                        break;
                    case (nameof(Version)):
                        if (string.IsNullOrEmpty(Version))
                        {
                            return "Package Version Required";
                        }
                        break;
                    case (nameof(Description)):
                        if (string.IsNullOrEmpty(Description))
                        {
                            return "Package Description Required";
                        }
                        break;
                    case (nameof(Authors)):
                        if (string.IsNullOrEmpty(Authors))
                        {
                            return "Package Authors Required";
                        }
                        break;
                    case (nameof(ProjectUrl)):
                        // URL fields are optional: empty passes, and a non-empty value has to be
                        // an absolute http or https URI.
                        if (!(string.IsNullOrEmpty(ProjectUrl)) && !IsStringUriValid(ProjectUrl))
                        {
                            return "Invalid Project URL";
                        }
                        break;
                    case (nameof(IconUrl)):
                        if (!(string.IsNullOrEmpty(IconUrl)) && !IsStringUriValid(IconUrl))
                        {
                            return "Invalid Icon URL";
                        }
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// A well-formed absolute URI with another scheme, such as ftp, fails the scheme check, and
        /// a relative path fails the first test.
        /// </summary>
        bool IsStringUriValid(string stringUri)
        {
            if (Uri.IsWellFormedUriString(stringUri, UriKind.Absolute))
            {
                Uri valUri;
                Uri.TryCreate(stringUri, UriKind.Absolute, out valUri);
                if (valUri.Scheme == Uri.UriSchemeHttp || valUri.Scheme == Uri.UriSchemeHttps)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ElementAtOrDefault yields null when the stored index is negative or past the end of
        /// Feeds.
        /// </summary>
        public NugetFeed SelectedFeed => Feeds.ElementAtOrDefault(SelectedFeedIndex);

        [Jot.Configuration.Attributes.Trackable]
        public int SelectedFeedIndex { get; set; }
        public IEnumerable<NugetFeed> Feeds { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string Tags { get; set; }
        public string Authors { get; set; }
        public string ProjectUrl { get; set; }
        public string IconUrl { get; set; }

        public bool IsBusy => project.State.IsBusyPublishing;
        public bool CanPublish => project.State.CanPublish && IsPublishFormValid();

        public PublishDialogVM(IProject module, PackageHandler packageHandler, IDialogService dialogService, Action closeAction)
        {
            project = module;
            this.dialogService = dialogService;
            this.closeAction = closeAction;

            Feeds = packageHandler.GetRegisteredSources();

            var pconf = module.ConfigFile.GetConfiguration(false);

            Name = pconf.Name;
            Version = pconf.Version;
            Authors = pconf.Authors;
            Description = pconf.Description;
            Tags = pconf.Tags;
            // Stored Uris are shown as their original text; a missing one becomes null, which
            // validation treats as empty.
            ProjectUrl = pconf.ProjectUrl?.OriginalString;
            IconUrl = pconf.IconUrl?.OriginalString;

            project.StateChanged += (s, e) =>
            {
                this.OnPropertyChanged(nameof(IsBusy));
            };
        }

        public async void Publish()
        {
            try
            {
                project.ConfigFile.UpdateConfiguration(c =>
                {
                    c.Name = Name;
                    c.Version = Version;
                    c.Description = Description;
                    c.Authors = Authors;
                    c.Tags = Tags;
                    // Empty URL fields are saved as null instead of as a Uri.
                    c.IconUrl =!string.IsNullOrEmpty(IconUrl)? new Uri(IconUrl) : null;
                    c.ProjectUrl =!string.IsNullOrEmpty(ProjectUrl)? new Uri(ProjectUrl) : null;
                });
                // closeAction runs only after the push completes, so a failure goes to the catch
                // and the window stays open with the edits.
                await project.PublishAsync(SelectedFeed.Name);
                closeAction.Invoke();
            }
            catch (Exception ex)
            {
                dialogService.ShowError(ex, "Push failed");
            }
        }

        bool IsPublishFormValid() 
        {
            if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Version) && !string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(Authors))
            {
                // Repeats the indexer's URL rules: && binds tighter than ||, so the form fails if
                // either URL is non-empty and invalid.
                if (!(string.IsNullOrEmpty(ProjectUrl)) && !IsStringUriValid(ProjectUrl) || !(string.IsNullOrEmpty(IconUrl)) && !IsStringUriValid(IconUrl))
                {
                    return false;
                }

                return true;
            }

            return false;
        }
    }

}
