/*
 * Holds the general user settings shown in the settings editor, where Category, Editable and
 * Description drive how each property is listed and Trackable marks the values the Jot tracker
 * stores. The license manager decides whether the About sheet can be turned off. The constructor
 * subscribes to license changes and runs the handler once, so forceAboutSheet is correct from the
 * start. AutoGenerateAboutSheet is the effective value, combining that license check with the
 * stored user choice in WantToAutoGenerateAboutSheet.
 */
using System;
using System.ComponentModel;
using RalneRa.ProjectSystem.Excel;
using RalneRa.Tools;
using Thingie.WPF;
using RalneRa.UI.Panes.CodeEditor;
using Jot.Configuration.Attributes;
using Thingie.WPF.Attributes;
using Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes;
using EditableAttribute = Thingie.WPF.Controls.PropertiesEditor.DefaultFactory.Attributes.EditableAttribute;
using CategoryAttribute = Thingie.WPF.Attributes.CategoryAttribute;

namespace RalneRa.UI.Panes.CodeEditor
{
	public sealed class GeneralSettings : ChangeNotifierBase, IAboutSheetConfig
	{
		private bool forceAboutSheet;
		private string _ResultsGridNumberFormatting = "0.############";
		private bool watchPrereleaseUpdates;
		private string aPIKey = null;
		private readonly Torbenex.Client.ILicenseManager licenseManager;

		public GeneralSettings(Torbenex.Client.ILicenseManager licenseManager)
		{
			this.licenseManager = licenseManager;

			this.licenseManager.CurrentLicenseChanged += LicenseManager_CurrentLicenseChanged;
			LicenseManager_CurrentLicenseChanged(null, null);
		}

		private void LicenseManager_CurrentLicenseChanged(object sender, EventArgs e)
		{
			// True unless a current license exists and enables DisableAboutSheet, so with no
			// license at all the sheet is forced on.
			forceAboutSheet = licenseManager.CurrentLicense?.IsFeatureEnabled(Features.DisableAboutSheet) != true;
		}

		[Trackable]
		[Category("Results grid")]
		[Editable, Description("The formatting style that will be applied to numeric values in the RalneRa results grid. Enter 0 for no formatting")]
		public string NumberFormatting
		{
			get => _ResultsGridNumberFormatting;
			set
			{
				// Null, empty or whitespace input becomes "0"; any other text is kept as given.
				// The default format keeps at least one integer digit and drops trailing zeros in
				// the decimals.
				_ResultsGridNumberFormatting = string.IsNullOrWhiteSpace(value) ? "0" : value;
				OnPropertyChanged(() => NumberFormatting);
			}
		}

		[Trackable]
		[Category("Privacy")]
		[Editable, Description("If enabled, anonymous usage info will be collected. This data is very limited in scope (which features are used), does not contain data that could be used to identify you and serves exclusively for improving the product.")]
		public bool TelemetryEnabled
		{
			// There is no backing field: the value lives in the shared telemetry collector, and
			// setting it raises no PropertyChanged here.
			get => TelemetryCollector.ForRalneRa.IsEnabled;
			set => TelemetryCollector.ForRalneRa.IsEnabled = value;
		}
		
		[Trackable]
		[Category("Updates")]
		[Editable, Description("If enabled, pre-release versions will show up as version updates. Enable this to get notified when a pre-release (under testing) version is available.")]
		public bool WatchPrereleaseUpdates
		{
			get => this.watchPrereleaseUpdates;
			set
			{
				this.watchPrereleaseUpdates = value;
				this.OnPropertyChanged("WatchPrereleaseUpdates");
			}
		}

		public string Name => "General settings";

		[Category("About sheet")]
		[Order(100)]
		[Editable, Description("If enabled, an About sheet is automatically injected into any workbooks that use RalneRa. This sheet informs end users of how to use the workbook and describes what RalneRa is. The sheet is injected when a workbook project is created and when a workbook that contains a project is saved. Disabling this option requires a paid license.")]
		public bool AutoGenerateAboutSheet
		{
			// While forced, this reads true whatever the user chose; the choice is kept and takes
			// effect once the license allows it.
			get => forceAboutSheet || WantToAutoGenerateAboutSheet;
			set
			{
				// The preference is only written after EnsureAccess returns for the
				// DisableAboutSheet feature.
				licenseManager.EnsureAccess(Features.DisableAboutSheet);
				WantToAutoGenerateAboutSheet = value;
			}
		}

		[Trackable]
		public bool WantToAutoGenerateAboutSheet { get; set; }

		/// <summary>
		/// Gets or sets the api key.
		/// </summary>
		/// <value>The API key.</value>
		[Trackable]
		[Category("GPT code completion")]
		[Order(100)]
		[Editable, Description("Enables using GPT for code generation in the code editor. Write a comment and invoke the \"GPT completion\" command using the keyboard shortcut. The default keyboard shortcut is Ctrl+Enter, but can be reconfigured in the keyboard shortcuts settings.")]
		public string GPT_API_Key
		{
			get => aPIKey;
			set
			{
				aPIKey = value;
				OnPropertyChanged(nameof(GPT_API_Key));
			}
		}
	}
}
