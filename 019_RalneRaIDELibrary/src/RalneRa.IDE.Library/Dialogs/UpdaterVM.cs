/*
 * Drives an update dialog that lists the product's published packages, lets the user pick one,
 * downloads its installer into the Downloads folder and runs it. InitAsync must finish before
 * Versions, SelectedVersion or CanUpdate are used, because they read the list it builds. StartStop
 * both starts and cancels a download. DownloadFilePath is the shared flag: any non-null value
 * means a download is running. The WebClient's progress and completion events update Progress,
 * ProgressText and DownloadFilePath, and a successful download ends by calling closeAction.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Thingie.WPF;
using RalneRa.IDE.Library.Services;
using System.Collections.Generic;
using Torbenex;
using RalneRa.Apps.Contract;
using RalneRa.Tools;

namespace RalneRa.UI.Dialogs
{
    /// <summary>
    /// Where a package stands against the running version, as GetStatus computes it.
    /// </summary>
    public enum VersionStatus
    {
        Old,
        Current,
        New
    }

    class UpdaterVM: ChangeNotifierBase
    {
        private VersionVM _selectedVersion;

        private IEnumerable<VersionVM> _versions;
        private string _downloadFilePath;
        private int _progress;
        private string _progressText;

        private const string START_TEXT = "Install selected";
        private const string STOP_TEXT = "Stop";
        /// <summary>
        /// Starts as START_TEXT because no download runs when the dialog opens; after that, the
        /// DownloadFilePath setter keeps it in step.
        /// </summary>
        private string _buttonText = START_TEXT;

        public string ButtonText
        {
            get { return _buttonText; }
            set
            {
                _buttonText = value;
                OnPropertyChanged(() => ButtonText);
            }
        }

        public VersionVM SelectedVersion
        {
            get
            {
                return _selectedVersion;
            }
            set
            {
                _selectedVersion = value;
                OnPropertyChanged(() => SelectedVersion);
            }
        }

        private readonly IDeploymentServiceClient deploymentClient;
        private readonly IDialogService dialogService;
        private readonly Action closeAction;
        private readonly WebClient _webClient;

        public IEnumerable<VersionVM> Versions
		{
			get
			{
				return _versions;
			}
			set
			{
				_versions = value;
                OnPropertyChanged(() => Versions);
			}
		}

        public string DownloadFilePath
        {
            get { return _downloadFilePath; }
            set
            {
                _downloadFilePath = value;
                OnPropertyChanged(() => DownloadFilePath);

                // A null path means idle, so the button offers to install; any path means a
                // download is running, so it offers to stop.
                if (DownloadFilePath == null)
                    ButtonText = START_TEXT;
                else 
                    ButtonText = STOP_TEXT;
            }
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value; 
                OnPropertyChanged(() => Progress);
            }
        }

        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                _progressText = value; 
                OnPropertyChanged(() => ProgressText);
            }
        }

        public string Title { get; set; }

        public UpdaterVM(IDeploymentServiceClient deploymentClient, IDialogService dialogService, Action closeAction)
        {
            Title = string.Format("An update is available for {0} (current version: {1}).", deploymentClient.ProductName, deploymentClient.CurrentVersion);
            this.deploymentClient = deploymentClient;
            this.dialogService = dialogService;
            this.closeAction = closeAction;

            #region Allow TLS 1.1 & 1.2
            // This replaces the process-wide protocol set rather than adding to it, so later
            // ServicePointManager-based connections in the process allow only TLS 1.1 and 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            #endregion

            // One client is reused for every download, so StartStop can cancel the current one
            // through CancelAsync.
            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += client_DownloadProgressChanged;
            _webClient.DownloadFileCompleted += client_DownloadFileCompleted;
        }
        public async Task InitAsync()
        {
            var packages = await deploymentClient.GetPackagesAsync();

            // Sorted newest first by parsing each version string, so 1.10.0 comes before 1.9.2.
            // Single throws unless a package has exactly one file named Full. Draft versions are
            // shown in brackets, which CanUpdate strips again.
            _versions = packages
                .OrderByDescending(p => new Version(p.Version))
                .Select(p => new VersionVM
                    {
                        CreatedOn = p.CreatedOn,
                        Version = p.Draft ? "["+p.Version+"]" : p.Version,
                        WhatsNew = p.WhatsNew,
                        ReleaseNotesUrl = p.ReleaseNotesMdUrl,
                        ReleaseNotesUrlHtml = p.ReleaseNotesUrl,
                        DownloadUrl = p.Files.Single(f => f.FileName == "Full").DownloadUrl,
                        Status = GetStatus(deploymentClient.CurrentVersion, new Version(p.Version))
                    }
                )
                .ToList();

            // The backing fields are set directly, so no change notification is raised for the
            // selection or the path.
            _selectedVersion = Versions.First();
            _downloadFilePath = null;
        }

        /// <summary>
        /// With current 2.1.0, a package of 2.2.0 gives New, 2.1.0 gives Current and 2.0.5 gives
        /// Old.
        /// </summary>
        private VersionStatus GetStatus(Version currentVersion, Version version)
        {
            if (version > currentVersion)
            {
                return VersionStatus.New;
            }

            if (version == currentVersion)
            {
                return VersionStatus.Current;
            }

            return VersionStatus.Old;
        }

        public void StartStop()
        {
            if (DownloadFilePath == null)
            {
                Tools.TelemetryCollector.ForRalneRa.RegisterPluginCommand("Started QS Update.");

                var url = new Uri(SelectedVersion.DownloadUrl);

                // The file takes its name from the URL's path, so a path ending in
                // /builds/setup.exe saves as setup.exe. Setting the property also switches the
                // button to Stop.
                DownloadFilePath = Path.Combine(KnownFolders.GetPath(KnownFolder.Downloads), Path.GetFileName(url.AbsolutePath));

                _webClient.DownloadFileAsync(url, DownloadFilePath);
            }
            else
            {
                // Cleanup happens in client_DownloadFileCompleted, which receives Cancelled set.
                _webClient.CancelAsync();
            }
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                // The partial file is removed and the path is cleared, which resets the button
                // text. Only a failure shows an error; a cancel does not.
                File.Delete(DownloadFilePath);
                DownloadFilePath = null;
                if (!e.Cancelled)
                {
                    dialogService.ShowError("An error has occured while downloading installer from the server: " + e.Error.Message, "Installer error");
                }
            }
            else
            {
                // Runs the downloaded installer through the shell, then closes the dialog.
                System.Diagnostics.Process.Start(_downloadFilePath);
                closeAction();
            }
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Progress = e.ProgressPercentage;
            // Shown in megabytes with two decimals; for example, 1572864 bytes received of 3145728
            // gives 1.50/3.00 MB.
            ProgressText = string.Format("{0:0.00}/{1:0.00} MB", e.BytesReceived / 1024.0 / 1024.0, e.TotalBytesToReceive / 1024.0 / 1024.0);
        }

        public bool CanUpdate()
        {
            // True only while idle and when the first listed, newest package is newer than the
            // running version. Draft brackets are trimmed so the string parses, turning [3.0.0]
            // into 3.0.0.
            return DownloadFilePath == null && deploymentClient.CurrentVersion < new Version(Versions.First().Version.Trim('[', ']'));
        }
    }
}
