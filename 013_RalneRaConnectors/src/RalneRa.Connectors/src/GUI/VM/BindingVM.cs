/*
 * Pairs a local table name with a query and keeps a RemoteVM built from that query's connection
 * remote. The RemoteVM is rebuilt on each Query assignment and cleared when the query is null.
 */
using RalneRa.Apps;
using RalneRa.Data;
using Thingie.WPF;

namespace RalneRa.Connectors.UI.VM
{
	/// <summary>
	/// Name binding between an Excel table and a remote query.
	/// </summary>
	class BindingVM : ChangeNotifierBase
	{
		private readonly ResourceReader resourceReader;
		private IQuery query;

		public string LocalTableName { get; }
		public RemoteVM RemoteVM { get; private set; }

		public IQuery Query
		{
			get { return query; }
			set
			{
				query = value;
				if (value == null)
				{
					this.RemoteVM = null;
				}
				else
				{
					this.RemoteVM = new RemoteVM(this.query.Connection.Remote, this.resourceReader);
				}
				OnPropertyChanged(nameof(this.Query));
				OnPropertyChanged(nameof(this.RemoteVM));
			}
		}

		public BindingVM(string localTableName, IQuery query, ResourceReader resourceReader)
		{
			LocalTableName = localTableName;
			this.resourceReader = resourceReader;
			// Assigning through the setter builds RemoteVM at construction, so resourceReader has
			// to be stored first.
			this.Query = query;
		}


	}
}
