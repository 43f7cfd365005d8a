/*
 * Runs the connector commands for the workbook's tables: pulling remote data as a new table,
 * pushing a local table, refreshing, syncing through a merge, and creating or editing the query
 * link between a local table and a remote source. Most commands pick or reuse a connection and
 * check licensing with VerifyAccess. They then run their work inside StartAsyncTask, which opens a
 * progress dialog and turns any exception into a logged error dialog. Remote work goes through
 * RunOnConnectionWithCredentialRetry, which loads stored credentials or prompts for them, and
 * prompts again when the connection reports an auth error. Changes to the selected table or the
 * query store are re-raised as UpdateRequired, and the legacy-migration description is computed at
 * construction and again after a migration.
 */
namespace RalneRa.Connectors.UI.VM
{
	using Microsoft.Office.Interop.Excel;
	using Newtonsoft.Json.Linq;
	using RalneRa.Apps.Contract;
	using RalneRa.Connectors.UI.Diff;
	using RalneRa.Data;
	using RalneRa.Apps;
	using RalneRa.FileSystem;
	using RalneRa.Tools;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Thingie.WPF;

	class ConnectorRootVM
	{
		private readonly WorkbookDataStoreGetter workbookDataStoreGetter;
		private readonly IWorkbookLinksRepository workbookLinksStore;
		private readonly INamedQueriesStore queryStore;
		private readonly LocalDataService localDataService;
		private readonly IConnectorDialogService ui;
		private readonly IDialogServiceExt dialogService;
		private readonly IRalneRaLogger logger;
		private readonly ICredentialsDataStore credentialsStore;
		private readonly IConnectionStore connectionDataStore;
		private readonly IMigrationService migrationService;
		private readonly RemotesList remotesList;
		private readonly ResourceReader resourceReader;
		private readonly IRemoteUIServiceLocator remoteUIServiceLocator;

		public ConnectorRootVM(
			IExcelAccessor excelAccessor,
			WorkbookDataStoreGetter workbookDataStoreGetter,
			IWorkbookLinksRepository workbookLinksStore,
			INamedQueriesStore queryStore,
			LocalDataService localDataService,
			IConnectorDialogService ui,
			IDialogServiceExt dialogService,
			IRalneRaLogger logger,
			ICredentialsDataStore credentialsStore,
			RemotesList remotesList,
			ResourceReader resourceReader,
			IRemoteUIServiceLocator remoteUIServiceLocator,
			IConnectionStore connectionDataStore,
			IMigrationService migrationService)
		{
			this.workbookDataStoreGetter = workbookDataStoreGetter;
			this.workbookLinksStore = workbookLinksStore;
			this.queryStore = queryStore;
			this.localDataService = localDataService;
			this.ui = ui;
			this.dialogService = dialogService;
			this.logger = logger;
			this.credentialsStore = credentialsStore;
			this.remotesList = remotesList;
			this.resourceReader = resourceReader;
			this.remoteUIServiceLocator = remoteUIServiceLocator;
			this.connectionDataStore = connectionDataStore;
			this.migrationService = migrationService;

			// Both sources go through Update_Required, so listeners subscribe to one event and
			// always receive this instance as the sender.
			this.localDataService.SelectedTabularChanged += Update_Required;
			this.queryStore.StoreChanged += Update_Required;

			// The migration check reads the workbook data store, so it is run through the Excel
			// accessor's queue; the lambda ignores its argument.
			excelAccessor.Enqueue(fly =>
			{
				UpdateMigrationInfo();
			}, sync: true);
		}

		/// <summary>
		/// A null DetectedLegacyDataDescription means nothing to migrate. "[not specified]" stands
		/// in when migration is available but the service returned no description. UpdateRequired
		/// is raised afterwards so listeners see the new value.
		/// </summary>
		private void UpdateMigrationInfo()
		{
			IDataStore ds = workbookDataStoreGetter.Get();

			if (migrationService.IsMigrationAvailable(ds, out string description))
				DetectedLegacyDataDescription = description ?? "[not specified]";
			else
				DetectedLegacyDataDescription = null;

			Update_Required(this, EventArgs.Empty);
		}

		public event EventHandler UpdateRequired;

		public string DetectedLegacyDataDescription { get; private set; }

		public void Migrate()
		{
			IDataStore ds = workbookDataStoreGetter.Get();

			if (dialogService.ShowDialogYN("This workbook contains legacy data links: " + DetectedLegacyDataDescription +
				". Do you wish to migrate these links to the new DataLinks format?", 
				"Migrate legacy links?"))
			{
				// After MigrateAsync finishes, UpdateMigrationInfo runs again so the description
				// is recomputed from the migrated store.
				StartAsyncTask(async (o) =>
				{
					await migrationService.MigrateAsync(ds, workbookLinksStore, o);
					UpdateMigrationInfo();

				}, "Migrating legacy link data");
			}
		}

		public void ShowManageUI()
		{
			// The set removes duplicate names. Because it is non-empty past the check below,
			// allBindings is non-empty and selected is never null.
			HashSet<string> tables = localDataService.GetTablesNames().ToHashSet();
			if (!tables.Any())
			{
				dialogService.ShowError("The current workbook does not contain any tables so there are no connections to manage",
					"No tables - nothing to manage");
				return;
			}

			var allBindings = new List<BindingVM>();
			foreach (string localTableName in tables)
			{
				// The bool result is ignored, so tables without a stored query still get a
				// BindingVM, built with whatever the out parameter holds on failure.
				queryStore.TryGetQuery(localTableName, out var query);
				allBindings.Add(new BindingVM(localTableName, query, resourceReader));
			}
			// Prefers the binding of the currently selected table; with no selection or no match,
			// the first table is preselected.
			BindingVM selected = allBindings.FirstOrDefault(b => b.LocalTableName == localDataService.SelectedTabular?.Name) ??
				allBindings.FirstOrDefault();

			var dialog = new ManageBindingsDialogViewModel(queryStore, allBindings, selected, this, localDataService, dialogService);

			ui.ShowManageBindingsDialog(dialog);
		}

		public bool CanGotoSelectedRemoteTable()
		{
			ILocalTabular localTabular = localDataService.SelectedTabular;

			// Comparing with true makes a null tabular, a null query or a null result all count as
			// false.
			return localTabular?.Query?.CanNavigateToSource() == true;
		}

		public virtual void GotoSelectedRemoteTable()
		{
			IQuery query = localDataService.SelectedTabular.Query;

			GoToRemote(query);
		}

		internal void GoToRemote(IQuery query)
		{
			// Queries that need credentials go through the retry wrapper; the others navigate with
			// null credentials and are never prompted.
			if (query.RequiresCredentialsToNavigate)
			{
				StartAsyncTask(obs => RunOnConnectionWithCredentialRetry(query.Connection, cred => query.NavigateToAsync(cred, obs)), "Navigating to remote data");
			}
			else
			{
				StartAsyncTask(obs => query.NavigateToAsync(null, obs), "Navigating to remote data");
			}
		}

		public bool CanPullCurrentTableData()
		{
			// Refresh is offered exactly when save is: the selected table must already have a
			// query.
			return CanPushCurrentTableData();
		}

		public void RefreshCurrentTableData()
		{
			ILocalTabular table = localDataService.SelectedTabular;
			if (table != null)
			{
				// This check runs outside StartAsyncTask, so if EnsureAccess throws, the exception
				// leaves this method instead of appearing in the error dialog. The code expects
				// CanPullCurrentTableData to be true, since table.Query is dereferenced.
				VerifyAccess(table.Query.Connection.Remote, ConnectorFeature.Read);

				if (dialogService.ShowDialogYN("Local table " + table.Name + " will be updated with data from the remote data store. Proceed?",
					"Refresh data", "Confirm refresh"))
				{
					StartAsyncTask(o => RunOnConnectionWithCredentialRetry(table.Query.Connection, cred => table.RefreshAsync(cred, o)),
						"Refreshing table " + table.Name);
				}
			}
		}

		/// <returns>Option that is <see cref="None"/>  if the user doesn't want to select an existing connection or doesn't want to create a new one</returns>
		public Option<IConnection> ChooseConnection()
			=> ChooseConnection(null);

		/// <param name="selectedConnection"></param>
		/// <returns>Option that is <see cref="None"/> if the user doesn't want to connect to a remote or cannot proceed without creating one</returns>
		public Option<IConnection> ChooseConnection(IConnection selectedConnection)
		{
			// With no stored connections there is nothing to choose from, so the user goes
			// straight to creating one.
			if (connectionDataStore.GetAll().Any())
			{
				var connectDialogVM = new ConnectDialogVM(connectionDataStore, credentialsStore, this, dialogService, selectedConnection, resourceReader);

				return ui.ShowChooseConnectionDialog(connectDialogVM);
			}
			else
			{
				// No remotes let's create a connection
				return AddNewConnection();
			}
		}

		public bool EditConnection(IConnection connection, out IConnectionCredentials connectionCredentials)
		{
			return remoteUIServiceLocator.Get(connection.Remote).EditConnection(connection, out connectionCredentials);
		}

		public Option<IConnection> AddNewConnection()
		{
			// Cancelling the remote chooser yields None without opening the connection editor.
			return ChooseRemote().MapOptional<IConnection>(AddNewConnection);
		}

		private Option<IConnection> AddNewConnection(Remote remote)
		{
			// The connection is added to the store only after the editor returns true. Only a
			// successful credential save yields Some; otherwise an error is shown and None is
			// returned.
			IConnection connection = remote.NewBlankConnection();

			if (EditConnection(connection, out IConnectionCredentials cred))
			{
				connectionDataStore.Add(connection);

				if (connection.SaveCredentials(credentialsStore, cred))
					return new Some<IConnection>(connection);
				else
					dialogService.ShowError("Failed to save credetnials to local credentials store", "Credential storage error");
			}
			return None.Value;
		}

		public bool CanPullDataAsNewTable()
		{
			// Pulling as a new table is offered only when no table is selected, in contrast to
			// refresh, which needs a linked table.
			return localDataService.SelectedTabular == null;
		}

		public void PullDataAsNewTable()
		{
			ChooseConnection().Do(conn =>
			{
				VerifyAccess(conn.Remote, ConnectorFeature.Pull);

				StartAsyncTask(async o =>
				{
					// This status covers a possible credentials prompt inside the retry wrapper.
					// GetCatalogQueriesVMsAsync replaces it once the catalog fetch starts.
					o.CurrentOperation = "Waiting for user input...";

					await RunOnConnectionWithCredentialRetry(conn, async cred =>
					{
						IEnumerable<QueryVM> queryMetas = await GetCatalogQueriesVMsAsync(conn, cred, o);

						var remoteService = remoteUIServiceLocator.Get(conn.Remote);
						// Every existing table name is passed as excluded so the new table's name
						// cannot collide; there is no local name yet and link naming is off.
						var dialog = new EditQueryVM(queryStore, queryMetas.ToList(), q: null,
							tableNamesToExclude: localDataService.GetTablesNames(), this.dialogService,
							remoteService.TableConceptName,
							"Pull a " + remoteService.TableConceptName + " into Excel as a new table", localTableName: null, useLinkNaming: false);

						// The write runs only when the dialog returns a result. Because it sits
						// inside the retry lambda, an auth error during the write re-prompts and
						// reruns the whole lambda, including the catalog fetch and the dialog.
						await ui.ShowEditQueryDialog(dialog).DoAsync(async res =>
						{
							await localDataService.WriteAsync(res.Query, cred, res.LocalTableName, o);
						});
					});

				}, "Pulling data");
			});
		}

		/// <summary>
		/// With exactly one remote it is returned without a dialog. Otherwise the remote named
		/// selectedProviderName is preselected, falling back to the first. The only caller here
		/// passes nothing, so the first remote is preselected unless a remote's Name is null.
		/// </summary>
		private Option<Remote> ChooseRemote(string selectedProviderName = null)
		{
			var remotes = remotesList.Remotes.ToList();

			if (remotes.Count == 1)
			{
				return remotes.Single();
			}
			else
			{
				var vm = new ChooseRemoteVM(
					remotes.SingleOrDefault(r => r.Name == selectedProviderName) ?? remotes.First(),
					remotes, resourceReader);
				return ui.ShowChooseRemoteDialog(vm);
			}
		}

		private async Task<IEnumerable<QueryVM>> GetCatalogQueriesVMsAsync(IConnection connection, IConnectionCredentials credentials, IProgressObserver progressObserver)
		{
			progressObserver.CurrentOperation = "Fetching list of remote tables...";

			// ToList forces the catalog enumeration to complete inside this await, while the
			// credentials and progress observer are in scope.
			return (await remoteUIServiceLocator.Get(connection.Remote).GetQueryCatalogAsync(connection, credentials, progressObserver)).ToList();
		}

		public bool CanPushCurrentTableData()
		{
			// Save, refresh and edit-link all require the selected table to be linked to a query.
			return localDataService.SelectedTabular?.Query != null;
		}

		/// <summary>
		/// Saves changes to the current table - the underlying table must have been pulled in before.
		/// </summary>
		public void SaveCurrentTableData()
		{
			// The table is captured before the task starts, so changing the selection while it
			// runs does not change which table is saved.
			ILocalTabular t = localDataService.SelectedTabular;
			if (t != null)
			{
				StartAsyncTask(async o =>
				{
					await SaveTableDataAsync(t, skipDiffDialogIfNoMergeConflicts: false, ConnectorFeature.Save, o);
				}, "Saving table " + t.Name);
			}
		}

		public bool CanPushTableAsNewData()
		{
			ILocalTabular t = localDataService.SelectedTabular;
			// The complement of CanPushCurrentTableData for a selected table: only unlinked tables
			// can be pushed as new data.
			return t != null && t.Query == null;
		}

		/// <summary>
		/// Pushes data from the current Excel table to a remote provider, saving connection information
		/// so that subsequent changes can be saved by SaveCurrentTableData().
		/// </summary>
		public void PushTableAsNewData()
		{
			ILocalTabular t = localDataService.SelectedTabular;
			if (t != null)
			{
				ChooseConnection().Do(conn =>
				{
					// Licensing is checked after a connection is chosen, because the remote is
					// only known then, and before any progress dialog opens.
					VerifyAccess(conn.Remote, ConnectorFeature.Push);

					StartAsyncTask(async o =>
					{
						await RunOnConnectionWithCredentialRetry(conn, cred => t.PushAsNewAsync(conn, cred, o));
					}, "Pushing table " + t.Name);
				});
			}
		}

		public bool HasLinks()
		{
			var queryNames = queryStore.GetQueryNames();
			if (queryNames == null)
				return false;
			// True when at least one stored query name matches an existing table name. A null list
			// of names counts as no links.
			return queryNames.Any(n => localDataService.GetTablesNames().Contains(n));
		}

		/// <summary>
		/// Prompt the user to select existing tables (those that are linked to queries) and then 
		/// save them all.
		/// </summary>
		public void SaveMultipleLinkedTables()
		{
			// A null result means the selection dialog was cancelled and nothing happens.
			IEnumerable<string> tableNames = PromptToSelectTables("Select tables to sync");
			if (tableNames != null)
			{
				var resultOrCancel = dialogService.ShowDialogYNC(
					"Do you wish to inspect changes in each table before synchronization? If you click 'No' changes will be " +
					"detected and applied automatically (unless a merge conflict is detected).",
					$"Sync {tableNames.Count()} tables - Inspect changes?");
				// The nullable answer maps to three cases: null cancels; Yes (true) gives
				// skip=false, so every table shows its diff; No (false) gives skip=true, so only
				// tables with merge conflicts show the merge dialog.
				if (resultOrCancel != null)
				{
					StartAsyncTask(o => SaveTablesAsync(tableNames, skipDiffDialogIfNoMergeConflicts: !resultOrCancel.Value, o),
						$"Saving {tableNames.Count()} tables");
				}
			}
		}

		private IEnumerable<string> PromptToSelectTables(string title)
		{
			HashSet<string> localTables = localDataService.GetTablesNames().ToHashSet();
			// Only stored queries whose names match current tables are offered, and the selected
			// table's name is passed for preselection.
			Dictionary<string, IQuery> queryDict = queryStore.GetQueryNames()
				.Where(localTables.Contains)
				.ToDictionary(t => t, t => queryStore.GetQuery(t));

			var vm = new RootTablesSelectionNodeVM(title, "Tables", queryDict, localDataService.SelectedTabular?.Name);
			return ui.ShowChooseTablesDialog(vm);
		}

		public async Task SaveTablesAsync(IEnumerable<string> toSave, bool skipDiffDialogIfNoMergeConflicts, IProgressObserver o)
		{
			// Tables are saved one after another. The first exception stops the loop and leaves
			// the remaining tables unsaved.
			foreach (string localTableName in toSave)
			{
				ILocalTabular localTable = localDataService.GetLocalTable(localTableName);
				await SaveTableDataAsync(localTable, skipDiffDialogIfNoMergeConflicts, ConnectorFeature.Save, o);
			}
		}

		/// <summary>
		/// Prompt the user to select existing tables (those that are linked to queries) and then 
		/// refresh them all from their remote data sources.
		/// </summary>
		public void RefreshMultipleLinkedTables()
		{
			IEnumerable<string> tableNames = PromptToSelectTables("Select tables to refresh");
			if (tableNames != null)
			{
				if (dialogService.ShowDialogYN("Local tables will be refreshed with data from their remote data sources. Do you wish to proceeed?",
					$"Confirm refresh for {tableNames.Count()} tables"))
				{
					// The table names are captured by the lambda and enumerated again when the
					// task runs.
					StartAsyncTask(o => RefreshTablesAsync(tableNames, o), $"Refreshing {tableNames.Count()} tables");
				}
			}
		}

		private void Update_Required(object sender, EventArgs e)
		{
			this.UpdateRequired?.Invoke(this, e);
		}


		internal async Task RunOnConnectionWithCredentialRetry(IConnection conn, Func<IConnectionCredentials, Task> connAction)
		{
			// Stored credentials are tried first; when none are stored, the fallback prompts the
			// user. Cancelling that prompt returns without running the action and without any
			// error.
			Option<IConnectionCredentials> credOption = (await conn.LoadCredentialsAsync(credentialsStore))
				.ReduceOptional(() =>
				{
					return PromptForCredentials(conn);
				});

			if (!credOption.HasValue)
			{
				return;
			}

			// credOption holds a value at this point, so the throwing fallback is never reached.
			IConnectionCredentials credentials = credOption.Reduce(() => throw new Exception("Should never happen"));

			while (true)
			{
				try
				{
					// Success ends the loop. There is no retry limit: the action reruns from the
					// start for as long as auth errors occur and the user keeps supplying
					// credentials.
					await connAction(credentials);
					break;
				}
				catch (Exception e)
				{
					// Only failures the connection itself classifies as auth errors lead to a new
					// prompt. Cancelling that prompt ends silently, and any other exception is
					// rethrown with its stack intact.
					if (conn.IsAuthError(e))
					{
						credOption = PromptForCredentials(conn);
						if (credOption.HasValue)
						{
							credOption.Do(c => credentials = c);
							continue;
						}
						else
						{
							break;
						}
					}
					throw;
				}
			}
		}

		private Option<IConnectionCredentials> PromptForCredentials(IConnection conn)
		{
			// Entered credentials are written to the store before they are returned, so later
			// calls load them instead of prompting. The save result is ignored here.
			if (remoteUIServiceLocator.Get(conn.Remote).PromptForCredentials(conn, out IConnectionCredentials cred))
			{
				conn.SaveCredentials(credentialsStore, cred);
				return new Some<IConnectionCredentials>(cred);
			}
			else
			{
				return None.Value;
			}
		}

		public async Task RefreshTablesAsync(IEnumerable<string> tablesToRefresh, IProgressObserver o)
		{
			foreach (string localTableName in tablesToRefresh)
			{
				// The access check is inside the try, so licensing failures are also wrapped with
				// the table name. The first failing table stops the refresh of the remaining ones.
				try
				{
					ILocalTabular localTable = localDataService.GetLocalTable(localTableName);
					VerifyAccess(localTable.Query.Connection.Remote, ConnectorFeature.Read);
					o.Title = "Refreshing table " + localTableName;
					await RunOnConnectionWithCredentialRetry(localTable.Query.Connection, cred => localTable.RefreshAsync(cred, o));
				}
				catch (Exception ex)
				{
					throw new Exception("An error occurred while refreshing table " + localTableName, ex);
				}
			}
		}

		private async Task SaveTableDataAsync(ILocalTabular localTabular, bool skipDiffDialogIfNoMergeConflicts, ConnectorFeature feature, IProgressObserver o)
		{
			// The callback passed to MergeAsync decides what is handed back. It returns None when
			// nothing changed or the merge dialog was closed, and Some with the merged tabular
			// otherwise.
			VerifyAccess(localTabular.Query.Connection.Remote, feature);
			o.Title = "Syncing table " + localTabular.Name;
			await RunOnConnectionWithCredentialRetry(localTabular.Query.Connection, cred => localTabular.MergeAsync(cred, mergeData =>
			{
				// If neither side has changes, None is returned. The info message appears only in
				// interactive mode, not in silent multi-table syncs.
				if (!mergeData.RemoteDiff.HasChanges() && !mergeData.LocalDiff.HasChanges())
				{
					if (!skipDiffDialogIfNoMergeConflicts)
						// Dont show this when synching multiple tables and skipping merge dialogs: if user decides to sync multiple tables that's a clear indicator
						// that they weren't expecting an outstanding diff
						dialogService.ShowInfo("No changes were detected in table '" + localTabular.Name + "' either locally or remotely since last sync.", "No changes detected");
					return None.Value;
				}

				// Silent mode accepts the automatically merged tabular only when there is no
				// conflict; conflicts still open the merge dialog.
				if (skipDiffDialogIfNoMergeConflicts && !mergeData.HasMergeConflict)
				{
					logger.Debug("There are no merge conflicts and skipDiffDialogIfNoMergeConflicts=true, continuing silently.");
					return new Some<ITabular>(mergeData.GetTabular());
				}

				if (ui.ShowMergeDialog("Sync changes for table " + localTabular.Name, mergeData, out ITabular res))
				{
					return new Some<ITabular>(res);
				}
				else
				{
					logger.Debug("Merge cancelled (by closing merge dialog).");
					return None.Value;
				}
			}, o));
		}

		private void VerifyAccess(Remote remote, ConnectorFeature feature)
		{
			// Remotes without a licensing service skip the check entirely.
			remote.LicensingService?.EnsureAccess(feature.Flag, feature.Name);
		}

		/// <summary>
		/// The method is async void, so callers continue immediately. All exceptions are caught and
		/// shown here, and the progress dialog is disposed only after the task ends or the error
		/// dialog has been shown.
		/// </summary>
		async private void StartAsyncTask(Func<IProgressObserver, Task> runAsync, string operationTitle)
		{
			using (IProgressObserver progressObserver = dialogService.OpenProgressDialog(ProgressDialogMode.NonblockingModal))
			{
				try
				{
					progressObserver.Title = operationTitle;
					await runAsync(progressObserver);
				}
				catch (Exception ex)
				{
					logger.Error("Operation failed", ex);
					dialogService.ShowError(ex.Message, "Error");
				}
			}
		}

		public async Task<Option<IQuery>> NewLinkAsync(string localTableName)
		{
			// Unlike the StartAsyncTask commands, this opens its own progress dialog and reports
			// errors itself, returning None instead of throwing.
			return await ChooseConnection().MapOptionalAsync(async conn =>
			{
				var progress = dialogService.OpenProgressDialog(ProgressDialogMode.NonblockingModal);
				try
				{
					Option<IQuery> res = None.Value;
					// The retry wrapper returns only a Task, so the dialog result is passed out
					// through the captured res. A cancelled credentials prompt leaves it as None.
					await RunOnConnectionWithCredentialRetry(conn, async cred =>
					{
						IEnumerable<QueryVM> queryMetas = await GetCatalogQueriesVMsAsync(conn, cred, progress);
						var remoteService = remoteUIServiceLocator.Get(conn.Remote);
						// This table's own name is removed from the exclusions, so the link may
						// keep the current table name while still avoiding the other tables'
						// names.
						var dialog = new EditQueryVM(queryStore, queryMetas.ToList(), q: null,
							localDataService.GetTablesNames().Except(new[] { localTableName }), dialogService, remoteService.TableConceptName,
							"Link Excel table '" + localTableName + "' to an existing " + remoteService.TableConceptName,
							localTableName, useLinkNaming: true);

						res = ui.ShowEditQueryDialog(dialog).Map(qi => qi.Query);
					});
					return res;
				}
				catch (Exception ex)
				{
					dialogService.ShowError(ex.Message, "Error editing query");
					return None.Value;
				}
				finally
				{
					progress.Dispose();
				}
			});
		}

		public bool CanEditCurrentTableLink()
		{
			// Same condition as CanPushCurrentTableData.
			return localDataService.SelectedTabular != null && localDataService.SelectedTabular.Query != null;
		}

		public void EditCurrentTableLink()
		{
			var t = localDataService.SelectedTabular;
			if (t != null)
			{
				// EditLinkAsync opens a second progress dialog inside this one. The table's query
				// is replaced only when the edit dialog returns a query.
				StartAsyncTask(async o =>
				{
					(await EditLinkAsync(t.Name, t.Query, useCurrentConnection: true)).Do(q => t.Query = q);
				}, "Loading query information for table " + t.Name);
			}
		}

		public async Task<Option<IQuery>> EditLinkAsync(string localTableName, IQuery query, bool useCurrentConnection)
		{
			// With useCurrentConnection the connection chooser is skipped and the query's own
			// connection is used; otherwise the chooser preselects it.
			return await (useCurrentConnection ? new Some<IConnection>(query.Connection) : ChooseConnection(query.Connection))
				.MapOptionalAsync(async conn =>
				{
					var progress = dialogService.OpenProgressDialog(ProgressDialogMode.NonblockingModal);
					try
					{
						Option<IQuery> res = None.Value;
						await RunOnConnectionWithCredentialRetry(conn, async cred =>
						{
							IEnumerable<QueryVM> queryMetas = await GetCatalogQueriesVMsAsync(conn, cred, progress);

							var remoteService = remoteUIServiceLocator.Get(conn.Remote);

							// Seeding the dialog with the existing query lets it show the current
							// link for editing rather than starting blank.
							var dialog = new EditQueryVM(queryStore, queryMetas.ToList(), q: query,
								tableNamesToExclude: localDataService.GetTablesNames().Except(new[] { localTableName }), dialogService, remoteService.TableConceptName,
								"Edit link for Excel table '" + localTableName + "'",
								localTableName, useLinkNaming: true);

							res = ui.ShowEditQueryDialog(dialog).Map(qi => qi.Query);
						});
						return res;
					}
					catch (Exception ex)
					{
						dialogService.ShowError(ex.Message, "Error editing query");
						return None.Value;
					}
					finally
					{
						progress.Dispose();
					}
				});
		}
	}
}
