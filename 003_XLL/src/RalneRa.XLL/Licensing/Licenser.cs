/*
 * Gates add-in features behind a license manager that is built lazily, and records telemetry for
 * each check. Initialize stores a factory that builds the manager from the product data, the logo,
 * the storage path, the dialog service and the tracker. EnsureAccess then delegates each check to
 * that manager. Initialize must run before any access check, because the lazy field stays null
 * until then.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using RalneRa.Tools;
using RalneRa.Apps.Licensing;
using RalneRa.Apps.Contract;
using Torbenex.Client;
using Brushes = System.Windows.Media.Brushes;
using RalneRa.Licensing;
using Application = Microsoft.Office.Interop.Excel.Application;
using Jot;

namespace RalneRa.Runtime.Library.Licensing
{
	internal class Licenser : MBRO, ILicensingService
	{
		TelemetryCollector telemetryCollector;
		private Lazy<ILicenseManager> licenseManager;
		private readonly Tracker tracker;
		private readonly IDialogService dialogService;
		private readonly string storagePath;

		public Licenser(string applicationId, Tracker tracker, IDialogService dialogService, string storagePath)
		{
			telemetryCollector = new TelemetryCollector(applicationId);
			this.tracker = tracker;
			this.dialogService = dialogService;
			this.storagePath = storagePath;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public void EnsureAccess(byte featureFlag, string featureName)
		{
			// Just forwards to EnureAccess, so both public names behave the same.
			EnureAccess(featureFlag, featureName);
		}

		public void EnureAccess(byte featureFlag, string featureName)
		{
			// A refused or failing check is logged as unauthorized usage, and the original
			// exception is then rethrown to the caller.
			try
			{
				licenseManager.Value.EnsureAccess(new Torbenex.Feature(featureFlag, featureName));
				telemetryCollector.RegisterAppFeatureUsed("AppFeature", featureName);
			}
			catch
			{
				telemetryCollector.RegisterAppFeatureUsed("AppFeature[Unauthorized]", featureName);
				throw;
			}
		}

		public void Initialize(Guid productId, string publicKey, string title, byte[] logoBytes, string buyUrl, string trialUrl, string communityUrl)
		{
			// The manager is not built and the logo is not decoded until the first access check
			// reads Value; calling Initialize again replaces the factory.
			licenseManager = new Lazy<ILicenseManager>(() => new AppLicensingManager(storagePath, productId, publicKey, title, GetBitmapImageFromBytes(logoBytes), buyUrl, trialUrl, communityUrl, dialogService, tracker));
		}

		private BitmapImage GetBitmapImageFromBytes(byte[] bytes)
		{
			// A missing or empty logo gives a null image rather than an exception.
			if(bytes == null || bytes.Length == 0)
			{
				return null;
			}
			using(var stream = new MemoryStream(bytes))
			{
				var image = new BitmapImage();
				image.BeginInit();
				image.StreamSource = stream;
				// OnLoad reads the whole stream during EndInit, so the image stays usable after
				// the stream is disposed; Freeze makes it immutable so other threads can use it.
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.EndInit();
				image.Freeze();
				return image;
			}
		}
	}
}
