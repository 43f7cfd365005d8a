namespace RalneRa.Connectors.UI.VM
{
	using RalneRa.Data;
	using System.Collections.Generic;
	using Thingie.WPF.Controls.ObjectExplorer;

	/// <summary>
	/// Represents a query to a tabular data source in an object explorer tree structure.
	/// </summary>
	public abstract class QueryVM : NodeVM
	{
		/// <summary>
		/// A table name that is suggested when importing data to Excel as a new table. This name may not be
		/// acceptable as a table name because of collisions with existing table names or because the name contains
		/// invalid chars. The acceptable table name is determined later during import.
		/// </summary>
		public abstract string SuggestedLocalTableName { get; }

		/// <summary>
		/// Description of a query
		/// </summary>
		public virtual string Category { get; }

		/// <summary>
		/// Returns the underlying <seealso cref="IQuery"/> object.
		/// </summary>
		public abstract IQuery Query { get; }

		/// <summary>
		/// Performs secondary validation of the query. Call this when creating the <see cref="QueryVM"/> objec.
		/// </summary>
		public abstract void Validate();

		/// <summary>
		/// Subset of query tree that may be selected by the user in the query creation dialog, providing
		/// the basis of the selected <see cref="IQuery"/> . 
		/// </summary>
		public abstract IEnumerable<NodeVM> ColumnSelectNodes { get; }
		public abstract bool TryLoadMatch(IQuery query);

		public QueryVM(string name) : base(name)
		{
		}
	}
}
