/*
 * Base data context that builds its tables, variables and relationships once, on first use, and
 * then reports later schema edits in batches. EnsureInitializedAsync runs the setup hooks in a
 * fixed order and passes each created table through WrapTable. It stores the outcome in a
 * TaskCompletionSource, so later calls await the same result or the same exception. Protected
 * helpers change the lists and record the affected names in four pending sets. SubmitSchemaChanges
 * turns those sets into one SchemaChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data
{
	public abstract class DataContext : IDataContext, IDisposable
	{
		private List<ITabular> tables = null;

		private List<RelationInfo> relationships = null;

		private List<IVariable> variables = null;

		/// <summary>
		/// Holds the single initialization outcome. A failed initialization is not retried: every
		/// later call rethrows the stored exception.
		/// </summary>
		private TaskCompletionSource<bool> tcs = null;

		public event EventHandler<SchemaChangedEventArgs> SchemaChanged = (a, b) => { };

		public event EventHandler Disconnected = (a, b) => { };

		/// <summary>
		/// Pending names since the last submit or initialization. Because these are sets, recording
		/// the same name twice reports it once.
		/// </summary>
		private HashSet<string> addedTables = new HashSet<string>();

		private HashSet<string> removedTables = new HashSet<string>();

		private HashSet<string> addedVariables = new HashSet<string>();

		private HashSet<string> removedVariables = new HashSet<string>();

		protected abstract Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken);

		public virtual string Name { get; }

		public IEnumerable<RelationInfo> Relations => relationships;

		public IEnumerable<ITabular> Tables => tables;

		public IEnumerable<IVariable> Variables => variables;

		public virtual Task<ITransaction> BeginTransactionAsync(CancellationToken cancellationToken)
		{
			return Task.FromResult((ITransaction)new NonTransaction());
		}

		public virtual Task<IEventNotifier2> GetNotifierAsync(string eventName, CancellationToken cancellationToken)
		{
			return null;
		}

		/// <summary>
		/// Identity hook applied to every table from CreateTablesAsync and from AddTable.
		/// </summary>
		protected virtual ITabular WrapTable(ITabular t)
		{
			return t;
		}

		public async Task EnsureInitializedAsync(CancellationToken cancellationToken)
		{
			if (tcs == null)
			{
				// Assigned before the first await, so a call made while initialization is still
				// pending awaits this task instead of starting setup again.
				tcs = new TaskCompletionSource<bool>();
				try
				{
					await InitializeAsync(cancellationToken);
					IReadOnlyCollection<ITabular> tbl = await CreateTablesAsync(cancellationToken);
					// Copied into a List so AddTable and RemoveTable can change it later.
					tables = tbl.Select(WrapTable).ToList();
					IReadOnlyCollection<IVariable> variables = await CreateVariablesAsync(cancellationToken);
					this.variables = variables.ToList();
					relationships = CreateRelationships().ToList();
					// Discards anything recorded during setup, so the first SchemaChanged event
					// covers only edits made after initialization.
					ClearSchemaChanges();
					tcs.SetResult(true);
				}
				catch (Exception exception)
				{
					// The await below rethrows this to the current caller and to every later one.
					tcs.SetException(exception);
				}
			}
			await tcs.Task;
		}

		protected virtual Task InitializeAsync(CancellationToken cancellationToken)
		{
			return Task.CompletedTask;
		}

		protected virtual IEnumerable<RelationInfo> CreateRelationships()
		{
			return Array.Empty<RelationInfo>();
		}

		protected virtual Task<IReadOnlyCollection<IVariable>> CreateVariablesAsync(CancellationToken cancellationToken)
		{
			return Task.FromResult((IReadOnlyCollection<IVariable>)Array.Empty<IVariable>());
		}

		protected virtual void SubmitSchemaChanges()
		{
			// No event is raised when nothing is pending.
			if (addedTables.Count() > 0 || removedTables.Count() > 0 || addedVariables.Count() > 0 || removedVariables.Count() > 0)
			{
				SchemaChangedEventArgs args = new SchemaChangedEventArgs();
				addedTables.ForEach(delegate(string tn)
				{
					args.AddedTables.Add(tn);
				});
				removedTables.ForEach(delegate(string tn)
				{
					args.DeletedTables.Add(tn);
				});
				addedVariables.ForEach(delegate(string tn)
				{
					args.AddedVariables.Add(tn);
				});
				removedVariables.ForEach(delegate(string tn)
				{
					args.DeletedVariables.Add(tn);
				});
				// Cleared before raising, so these names are not reported again by the next
				// submit.
				ClearSchemaChanges();
				SchemaChanged?.Invoke(this, args);
			}
		}

		private void ClearSchemaChanges()
		{
			addedTables.Clear();
			removedTables.Clear();
			addedVariables.Clear();
			removedVariables.Clear();
		}

		/// <summary>
		/// A rename is reported as removal plus addition, e.g. renaming "A" to "B" gives
		/// DeletedTables {A} and AddedTables {B}.
		/// </summary>
		protected void OnTableRenamed(string originalName, string newName)
		{
			removedTables.Add(originalName);
			addedTables.Add(newName);
		}

		protected void AddTable(ITabular table)
		{
			// Wrapped first, so the stored table and the recorded name are those of the wrapped
			// table.
			table = WrapTable(table);
			tables.Add(table);
			addedTables.Add(table.Name);
		}

		protected void RemoveTable(ITabular table)
		{
			removedTables.Add(table.Name);
			tables.Remove(table);
		}

		/// <summary>
		/// The list is left unchanged; the name lands in both the deleted and the added sets.
		/// </summary>
		protected void ReloadTable(ITabular table)
		{
			removedTables.Add(table.Name);
			addedTables.Add(table.Name);
		}

		protected void AddVariable(IVariable variable)
		{
			addedVariables.Add(variable.Name);
			variables.Add(variable);
		}

		/// <summary>
		/// The context also disposes the removed variable when it implements IDisposable.
		/// </summary>
		protected void RemoveVariable(IVariable variable)
		{
			removedVariables.Add(variable.Name);
			variables.Remove(variable);
			(variable as IDisposable)?.Dispose();
		}

		public virtual Task RefreshAsync(CancellationToken cancellationToken)
		{
			return Task.CompletedTask;
		}

		public virtual Task WriteAsync(ITabular data, string outputName, bool overwrite, CancellationToken cancellationToken)
		{
			throw new NotSupportedException();
		}

		#region IDisposable Support

		private bool disposedValue = false;

		/// <summary>
		/// Disconnected is raised only on an explicit Dispose, and at most once because of
		/// disposedValue.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					Disconnected?.Invoke(this, EventArgs.Empty);
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
