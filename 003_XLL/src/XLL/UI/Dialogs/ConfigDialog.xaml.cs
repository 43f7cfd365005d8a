/*
 * Code-behind for the configuration window. The constructor reads the configs once, wraps them
 * read-only in a ConfigDialogVM that becomes the DataContext, and wires the close and
 * source-initialized events. Accept saves through the view model and then closes, and closing
 * disposes it. Once the native window exists, its style bits are edited through user32.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using RalneRa.XLL.Configuration;
using RalneRa.Tools;

namespace RalneRa.XLL.UI.Dialogs
{
	internal partial class ConfigDialog : Window
	{
		/// <summary>
		/// Kept as a field so the Closed handler can dispose the same instance that the accept
		/// button saved.
		/// </summary>
		private ConfigDialogVM vm;

		/* Code to remove minimize/maximize buttons from dialog
		*/
		const int GWL_STYLE = -16,
		WS_MAXIMIZEBOX = 0x10000,
		WS_MINIMIZEBOX = 0x20000;

		[DllImport("user32.dll")]
		static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		public ConfigDialog(IConfigsSource configSource)
		{
			InitializeComponent();
			// GetConfigs is called only here, so configs added later are not shown while the
			// dialog is open.
			DataContext = vm = new ConfigDialogVM(configSource.GetConfigs().AsReadonly());
			Closed += ConfigDialog_Closed;
			SourceInitialized += Window_SourceInitialized;
		}

		private void ConfigDialog_Closed(object sender, EventArgs e)
		{
			// Runs on every close, including after Accept, so disposal always follows any save.
			vm.Dispose();
		}

		private void btnAccept_Click(object sender, RoutedEventArgs e)
		{
			vm.Save();
			Close();
		}

		void Window_SourceInitialized(object sender, EventArgs e)
		{
			// Must run at SourceInitialized, because the interop handle is zero before the native
			// window is created.
			var window = (Window)sender;
			var hwnd = new WindowInteropHelper(window).Handle;
			var value = GetWindowLong(hwnd, GWL_STYLE);
			// Clears only the maximize and minimize bits and leaves every other style bit as it
			// was read.
			SetWindowLong(hwnd, GWL_STYLE, value & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
		}
	}
}
