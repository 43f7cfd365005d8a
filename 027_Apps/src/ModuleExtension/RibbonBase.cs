using RalneRa.Apps.Contract;
using System.ComponentModel;

namespace RalneRa.Apps
{
	/// <summary>
	/// To be implemented by modules.
	/// </summary>
	public abstract class RibbonBase : IRibbon, INotifyPropertyChanged
	{
		/// <summary>
		/// Get the XML which describes the ribbon UI.
		/// </summary>
		/// <returns>An XML string describing the ribbon UI.</returns>
		public abstract string GetRibbonUI();

		protected virtual void InvalidateControl(string controlId) => ControlUpdateRequired?.Invoke(this, new RibbonControlChangeRequiredArgs(controlId));


		protected virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public event System.EventHandler<RibbonControlChangeRequiredArgs> ControlUpdateRequired;
		public event PropertyChangedEventHandler PropertyChanged;

		public event System.EventHandler<ActivateTabRequestArgs> ActivateTabRequested;
		public virtual void ActivateTab(string tabControlId) => ActivateTabRequested?.Invoke(this, new ActivateTabRequestArgs(tabControlId));
	}
}
