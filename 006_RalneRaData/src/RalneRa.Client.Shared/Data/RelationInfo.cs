/*
 * Immutable link from a column of one table to a column of another, with a To value and a property
 * name, all fixed by the constructor.
 */
namespace RalneRa.Data
{
	public class RelationInfo
	{
		public string FromTable { get; }

		public string FromColumn { get; }

		public To To { get; }

		public string ToTable { get; }

		public string ToColumn { get; }

		public string PropertyName { get; }

		public RelationInfo(string fromTable, string fromColumn, To to, string toTable, string toColumn, string propertyName)
		{
			FromTable = fromTable;
			FromColumn = fromColumn;
			To = to;
			ToTable = toTable;
			ToColumn = toColumn;
			PropertyName = propertyName;
		}
	}
}
