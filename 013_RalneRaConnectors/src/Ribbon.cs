/*
 * Supplies an Office ribbon tab as Ribbon XML and answers its callbacks by forwarding them to the
 * commands of a shared SyncController. Each button's getVisible attribute names a Can* member that
 * reads a command's Enabled flag. Each onAction attribute names a *_Click method that runs that
 * command. The constructor subscribes to every command's Changed event and to the local data
 * service's selection change, and signals a property change under the matching callback name so
 * visibility or the last-sync label can be re-read. The project configuration supplies the tab
 * caption and the help URL.
 */
using RalneRa.Apps;
using RalneRa.Connectors.UI;
using System;
using System.Diagnostics;
using System.Windows.Controls;
using ColorConverter = System.Windows.Media.ColorConverter;
using UserControl = System.Windows.Controls.UserControl;

namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// The callback names written in GetRibbonUI are plain strings that must match these member
    /// names. Renaming a member needs the same change in the XML.
    /// </summary>
    class Ribbon : RibbonBase
    {
        /// <summary>
        /// Source of every command the ribbon shows or runs; its commands' Changed events drive the
        /// property notifications raised here.
        /// </summary>
        private readonly SyncController syncController;
        private readonly ProjectConfiguration configuration;
        /// <summary>
        /// Provides the selected table whose last sync time fills the label.
        /// </summary>
        private readonly LocalDataService localDataService;

        public Ribbon(SyncController syncController, ProjectConfiguration configuration, LocalDataService localDataService)
        {
            this.syncController = syncController;
            this.configuration = configuration;
            this.localDataService = localDataService;
            // Selecting a different table changes only the last-sync text, so this handler
            // notifies only LastSyncLabel.
            this.localDataService.SelectedTabularChanged += LocalDataService_SelectedTabularChanged;

            // Each subscription maps one command to the Can* member used as that button's
            // getVisible callback. ManageCommand and the help button have no such mapping because
            // their buttons have no getVisible attribute.
            syncController.GotoCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanGotoRemoteTable));
            syncController.PullCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanPull));
            syncController.PushCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanPush));
            syncController.MigrateCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanMigrate));
            syncController.EditLinkCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanEditLink));
            syncController.RefreshMultipleCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanRefresh));
            syncController.SaveMultipleCommand.Changed += (s, e) => OnPropertyChanged(nameof(CanSave));
        }

        private void LocalDataService_SelectedTabularChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(LastSyncLabel));
        }

        /// <summary>
        /// The selected tabular and its last sync time may each be null, and either case yields
        /// "Synced: never". Otherwise the time is converted to local time and formatted with the
        /// current culture's general "G" pattern: short date followed by long time.
        /// </summary>
        public string LastSyncLabel => $"Synced: {localDataService.SelectedTabular?.GetLastSyncTime()?.ToLocalTime().ToString("G") ?? "never"}";

        /// <summary>
        /// Returns the Ribbon XML. Each getVisible, getLabel and onAction value is the name of a
        /// member of this class. The label control reuses CanEditLink for visibility, so the sync
        /// time shows only while the edit-link command is enabled.
        /// </summary>
        public override string GetRibbonUI()
        {
            return @"<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui'>
<ribbon>
    <tabs>
    <tab id='tab_e9a27f6b3c1446cb80942a531a10cdd1' getLabel='ConnectorName'>
    	<group id='group0' label='Manage'>
            <button id='btn_manage' label='Manage data links' size='large' onAction='Manage_Click' imageMso='BibliographyManageSources' screentip='Manage workbook connections' supertip='Manages the connections between the workbook tables and remote data source tables.'/>
            <button id='btn_migrate' label='Update legacy links' size='large' getVisible='CanMigrate' onAction='Migrate_Click' imageMso='ControlWizards' screentip='Update legacy links' supertip='Legacy data has been detected in the current workbook. Click to update them.'/>
        </group> 
        <group id='group1' label='Sync operations'>
            <button id='btn_save' getVisible='CanSave' label='Sync changes' size='large' onAction='Save_Click' imageMso='UploadAttachmentToOneDrive' screentip='Save table' supertip='Saves data from one or more linked workbook tables to the remote data source.'/>
            <button id='btn_refresh' getVisible='CanRefresh' label='Refresh' size='large' onAction='Refresh_Click' imageMso='RefreshWebView' screentip='Refresh table' supertip='Refreshes data in one or more linked workbook tables from the remote data source.'/>
        </group> 
        <group id='group2' label='Selection'>
            <button id='btn_pull' getVisible='CanPull' label='Pull a table' size='large' onAction='Pull_Click' imageMso='GetPowerQueryExcelDataFromTable' screentip='Pull a table' supertip='Pulls a table from the remote data source into the current workbook. A link between the local and remote tables will be created in the current workbook to to enable saving and refreshing data.'/>
            <button id='btn_push' getVisible='CanPush' label='Push table' size='large' onAction='Push_Click' imageMso='QueryShowTable' screentip='Push selected table' supertip='Pushes the selected table into the remote data store as a new table. A link between the local and remote tables will be created in the current workbook to to enable saving and refreshing data.'/>
            <button id='btn_gotoRemoteTable' getVisible='CanGotoRemoteTable' label='Go to source' onAction='GotoRemoteTable_Click' imageMso='GoTo' screentip='Go to remote table' supertip='Opens a browser and navigates to the remote table that is linked to the currently selected workbook table.'/>
            <button id='btn_editLink' getVisible='CanEditLink' label='Edit link' onAction='EditLink_Click' imageMso='RelationshipsEditRelationships' screentip='Edit link' supertip='Opens a dialog for editing the link associated with the currently selected workbook table.'/>
            <labelControl id='lastSyncLabel' getLabel='LastSyncLabel' getVisible='CanEditLink' screentip='Last sync time' supertip='Shows the date and time when the selected table was last synced with its remote counterpart. Displays the timestamp using the local date/time format and time zone.'/>
        </group>
        <group id='helpGroup' label='Help'>
            <button id='btn_howToUse' label='Guide' size='large' onAction='Help_Click' imageMso='Help' screentip='User guide' supertip='Get help on using this connector'/>
        </group>
    </tab>
    </tabs>
</ribbon>
</customUI>";
        }

        /// <summary>
        /// Unlike the other Can* members this is a method rather than a property; it decides
        /// whether the legacy-link update button is shown.
        /// </summary>
        public bool CanMigrate()
        {
            return syncController.MigrateCommand.Enabled;
        }

        public void Migrate_Click()
        {
            syncController.MigrateCommand.Execute();
        }

        /// <summary>
        /// Bound through getLabel as the caption of the whole tab.
        /// </summary>
        public string ConnectorName => configuration.Name;
        public bool CanGotoRemoteTable => syncController.GotoCommand.Enabled;

        public void GotoRemoteTable_Click()
        {
            syncController.GotoCommand.Execute();
        }

        /// <summary>
        /// The controlId argument is ignored; the same command runs whichever control fired.
        /// </summary>
        public void Manage_Click(string controlId)
        {
            syncController.ManageCommand.Execute();
        }

        public bool CanPull => syncController.PullCommand.Enabled;

        public void Pull_Click(string controlId)
        {
            syncController.PullCommand.Execute();
        }

        public bool CanEditLink => syncController.EditLinkCommand.Enabled;

        public void EditLink_Click(string controlId)
        {
            syncController.EditLinkCommand.Execute();
        }

        public bool CanSave => syncController.SaveMultipleCommand.Enabled;

        public void Save_Click(string controlId)
        {
            syncController.SaveMultipleCommand.Execute();
        }

        public bool CanRefresh => syncController.RefreshMultipleCommand.Enabled;

        public void Refresh_Click(string controlId)
        {
            syncController.RefreshMultipleCommand.Execute();
        }

        public bool CanPush => syncController.PushCommand.Enabled;

        public void Push_Click(string controlId)
        {
            syncController.PushCommand.Execute();
        }

        /// <summary>
        /// Opens the project page by passing the string form of the configured URL to
        /// Process.Start.
        /// </summary>
        public void Help_Click(string controlId)
        {
            Process.Start(configuration.ProjectUrl.ToString());
        }
    }
}
