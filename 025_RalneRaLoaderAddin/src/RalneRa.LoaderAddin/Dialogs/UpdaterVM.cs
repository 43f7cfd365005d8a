/*
 * View model for an update dialog that lists a product's published versions and downloads and runs
 * the installer for the one the user picks. InitAsync fetches the packages through the deployment
 * client and builds a newest-first version list, then StartStop either begins a WebClient download
 * of the selected installer into the Downloads folder or cancels the running one. The WebClient's
 * progress and completion events feed the progress properties and, when the download finishes,
 * either launch the file and close the dialog or remove it. A non-null DownloadFilePath marks a
 * download as running and drives the button text, StartStop and CanUpdate. InitAsync has to
 * complete before StartStop or CanUpdate, because both read the version list.
 */
using Torbenex;
using Torbenex.Client.Http;
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Thingie.WPF;

namespace RalneRa.LoaderAddin.Dialogs
{
   internal class UpdaterVM : ChangeNotifierBase
   {
      private const string START_TEXT = "Install selected";
      private const string STOP_TEXT = "Stop";

      public string ButtonText
      {
         get => _buttonText;
         set { _buttonText = value; OnPropertyChanged(() => ButtonText); }
      }
      public VersionVM SelectedVersion
      {
         get => _selectedVersion;
         set { _selectedVersion = value; OnPropertyChanged(() => SelectedVersion); }
      }
      public IEnumerable<VersionVM> Versions
      {
         get => _versions;
         set { _versions = value; OnPropertyChanged(() => Versions); }
      }
      public string DownloadFilePath
      {
         get => _downloadFilePath;
         set { _downloadFilePath = value; OnPropertyChanged(() => DownloadFilePath);
            // The path doubles as the "downloading" flag, so setting it also switches the single
            // button between its start and stop captions.
            if (DownloadFilePath != null)
               ButtonText = STOP_TEXT;
            else
               ButtonText = START_TEXT;
         }
      }
      public int Progress
      {
         get => _progress;
         set { _progress = value; OnPropertyChanged(() => Progress); }
      }
      public string ProgressText
      {
         get => _progressText;
         set { _progressText = value; OnPropertyChanged(() => ProgressText); }
      }
      public string Title { get; set; }

      private string _buttonText = START_TEXT;

      private VersionVM _selectedVersion;
      private IEnumerable<VersionVM> _versions;
      private string _downloadFilePath;
      private int _progress;
      private string _progressText;
      private readonly Guid productId;
      private readonly Version currentVersion;
      private readonly DeploymentClient deploymentClient;
      private readonly string nameOfFileToDownload;
      private readonly IDialogService dialogService;
      private readonly Action closeAction;

      private readonly WebClient _webClient;

      public UpdaterVM(Guid productId, string productName, Version currentVersion, DeploymentClient deploymentClient, string nameOfFileToDownload, IDialogService dialogService, Action closeAction)
      {
         Title = String.Format("An update is available for {0} (current version: {1}).", productName, currentVersion);
         this.productId = productId;
         this.currentVersion = currentVersion;
         this.deploymentClient = deploymentClient;
         this.nameOfFileToDownload = nameOfFileToDownload;
         this.dialogService = dialogService;
         this.closeAction = closeAction;
         // This sets the protocols for every ServicePointManager connection in the process, not
         // only this client's.
         ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

         _webClient = new WebClient();
         _webClient.DownloadProgressChanged += client_DownloadProgressChanged;
         _webClient.DownloadFileCompleted += client_DownloadFileCompleted;
      }

      public async Task InitAsync()
      {
         var packages = await deploymentClient.GetPackagesAsync(productId, false);
         // Versions are sorted by their parsed numbers, not as text. Draft versions are shown in
         // brackets, for example "[1.3.0]". Single throws unless each package holds exactly one
         // file with the expected name.
         _versions = packages
           .OrderByDescending(p => new Version(p.Version))
           .Select(p => new VersionVM(p.Draft ? "[" + p.Version + "]" : p.Version, p.CreatedOn, p.WhatsNew, p.ReleaseNotesMdUrl, p.Files.Single(f => f.FileName == nameOfFileToDownload).DownloadUrl, GetStatus(currentVersion, new Version(p.Version)), p.ReleaseNotesUrl))
           .ToList();
         // First throws if the server returned no packages. Otherwise the newest version starts
         // out selected.
         _selectedVersion = Versions.First();
         _downloadFilePath = null;
      }

      /// <summary>
      /// For example, with 1.2.0 installed, 1.3.0 is New, 1.2.0 is Current and 1.1.0 is Old.
      /// </summary>
      private VersionStatus GetStatus(Version currentVersion, Version version)
      {
         if (version > currentVersion)
            return VersionStatus.New;
         if (version == currentVersion)
            return VersionStatus.Current;
         return VersionStatus.Old;
      }

      public void StartStop()
      {
         if (DownloadFilePath == null)
         {
            TelemetryCollector.ForRalneRa.RegisterPluginCommand(String.Format("Started QS Update: {0} => {1}", this.currentVersion, this.SelectedVersion));
            var fileUri = new Uri(SelectedVersion.DownloadUrl);
            // The local name is the last segment of the URL path, so "/files/setup.exe" is saved
            // as Downloads\setup.exe.
            DownloadFilePath = Path.Combine(KnownFolders.GetPath(KnownFolder.Downloads), Path.GetFileName(fileUri.AbsolutePath));
            _webClient.DownloadFileAsync(fileUri, DownloadFilePath);
         }
         else
         {
            // Cancelling does not reset state here. The completion handler runs with Cancelled set
            // and does that.
            _webClient.CancelAsync();
         }
      }

      private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // On cancellation or error, the partial file is deleted and the path is cleared, which
         // restores the start caption. Only errors are reported to the user.
         if (e.Cancelled || e.Error != null)
         {
            File.Delete(DownloadFilePath);
            DownloadFilePath = null;
            if (!e.Cancelled)
               dialogService.ShowError("An error has occured while downloading installer from the server: " + e.Error.Message, "Installer error", null);
         }
         else
         {
            Process.Start(_downloadFilePath);
            closeAction();
         }
      }

      private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
      {
         Progress = e.ProgressPercentage;
         // Byte counts are shown in megabytes, so 5242880 received bytes appear as 5.00.
         ProgressText = String.Format("{0:0.00}/{1:0.00} MB", e.BytesReceived / 1024.0 / 1024.0, e.TotalBytesToReceive / 1024.0 / 1024.0);
      }

      public bool CanUpdate()
      {
         // Brackets are trimmed so that draft entries parse. For example, with 1.2.0 installed and
         // "[1.3.0]" at the top of the list, this returns true if no download is running.
         return DownloadFilePath == null && currentVersion < new Version(Versions.First().Version.Trim('[', ']'));
      }
   }

   /// <summary>
   /// Status of a listed version relative to the installed one.
   /// </summary>
   public enum VersionStatus
   {
      Old,
      Current,
      New
   }
}
