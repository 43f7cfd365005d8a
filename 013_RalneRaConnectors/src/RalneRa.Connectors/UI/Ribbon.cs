/*
 * Builds an Excel ribbon tab for a sync connector and sends its button clicks to commands held by
 * a SyncController<T>. GetRibbonUI returns the customUI XML, whose getLabel, getVisible and
 * onAction attributes name public members of this class by string. The visibility of each Sync and
 * Selection button reads the Enabled flag of one controller command. The constructor turns that
 * command's Changed event into a property-change notification with the matching property name. The
 * Manage and Help buttons have no visibility callback, and Help opens the configured project URL.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json.Linq;
using RalneRa.Apps;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using RalneRa.Tools;
using RalneRa.Tools.Excel;
using System.Linq;
using Application = Microsoft.Office.Interop.Excel.Application;

namespace RalneRa.Connectors.UI
{
    /// <summary>
    /// T is only passed through to SyncController&lt;T&gt;, and this class calls nothing on
    /// IQueryDefinition itself.
    /// </summary>
    class Ribbon<T> : RibbonBase where T : IQueryDefinition
    {
        /// <summary>
        /// Holds every command the buttons run, and their Enabled flags decide which buttons show.
        /// </summary>
        private readonly SyncController<T> syncController;
        /// <summary>
        /// Supplies the tab caption through Name and the help link through ProjectUrl.
        /// </summary>
        private readonly ProjectConfiguration configuration;

        public Ribbon(SyncController<T> syncController, IDialogServiceExt dialogService, ProjectConfiguration configuration)
        {
            this.syncController = syncController;
            this.configuration = configuration;

            // Each string must match a property below and a getVisible attribute in the XML, or
            // that button's visibility won't be refreshed when its command changes. ManageCommand
            // isn't subscribed because its button has no getVisible.
            syncController.GotoCommand.Changed += (s, e) => OnPropertyChanged("CanGotoRemoteTable");
            syncController.PullCommand.Changed += (s, e) => OnPropertyChanged("CanPull");
            syncController.PushCommand.Changed += (s, e) => OnPropertyChanged("CanPush");
            syncController.RefreshMultipleCommand.Changed += (s, e) => OnPropertyChanged("CanRefresh");
            syncController.SaveMultipleCommand.Changed += (s, e) => OnPropertyChanged("CanSave");
        }

        public override string GetRibbonUI()
        {
            // Callback names in this XML are matched to members of this class by name, so renaming
            // a method or property means editing the matching attribute here too.
            return
"<customUI xmlns='http://schemas.microsoft.com/office/2006/01/customui'>\r\n" +
"<ribbon>\r\n" +
"    <tabs>\r\n" +
"    <tab id='tab_e9a27f6b3c1446cb80942a531a10cdd1' getLabel='ConnectorName'>\r\n" +
"    \t<group id='group0' label='Manage'>\r\n" +
"            <button id='btn_manage' label='Manage connections' size='large' onAction='Manage_Click' imageMso='BibliographyManageSources' screentip='Manage workbook connections' supertip='Manages the connections between the workbook tables and remote data source tables.'/>\r\n" +
"        </group> \r\n" +
"        <group id='group1' label='Sync operations'>\r\n" +
"            <button id='btn_save' getVisible='CanSave' label='Save' size='large' onAction='Save_Click' imageMso='UploadAttachmentToOneDrive' screentip='Save table' supertip='Saves data from one or more linked workbook tables to the remote data source.'/>\r\n" +
"            <button id='btn_refresh' getVisible='CanRefresh' label='Refresh' size='large' onAction='Refresh_Click' imageMso='RefreshWebView' screentip='Refresh table' supertip='Refreshes data in one or more linked workbook tables from the remote data source.'/>\r\n" +
"        </group> \r\n" +
"        <group id='group2' label='Selection'>\r\n" +
"            <button id='btn_pull' getVisible='CanPull' label='Pull a table' size='large' onAction='Pull_Click' imageMso='GetPowerQueryExcelDataFromTable' screentip='Pull a table' supertip='Pulls a table from the remote data source into the current workbook. A link between the local and remote tables will be created in the current workbook to to enable saving and refreshing data.'/>\r\n" +
"            <button id='btn_push' getVisible='CanPush' label='Push table' size='large' onAction='Push_Click' imageMso='QueryShowTable' screentip='Push selected table' supertip='Pushes the selected table into the remote data store as a new table. A link between the local and remote tables will be created in the current workbook to to enable saving and refreshing data.'/>\r\n" +
"            <button id='btn_gotoRemoteTable' getVisible='CanGotoRemoteTable' label='Go to source' size='large' onAction='GotoRemoteTable_Click' imageMso='GoTo' screentip='Go to remote table' supertip='Opens a browser and navigates to the remote table that is linked to the currently selected workbook table.'/>\r\n" +
"        </group>\r\n" +
"        <group id='helpGroup' label='Help'>\r\n" +
"            <button id='btn_howToUse' label='Guide' size='large' onAction='Help_Click' imageMso='Help' screentip='User guide' supertip='Get help on using this connector'/>\r\n" +
"        </group>\r\n" +
"    </tab>\r\n" +
"    </tabs>\r\n" +
"</ribbon>\r\n" +
"</customUI>";
        }

        /// <summary>
        /// Bound through getLabel, so the tab caption is the configuration's Name.
        /// </summary>
        public string ConnectorName
        {
            get
            {
                return configuration.Name;
            }
        }

        /// <summary>
        /// Bound through getVisible, so a disabled command hides its button instead of greying it
        /// out.
        /// </summary>
        public bool CanGotoRemoteTable
        {
            get
            {
                return syncController.GotoCommand.Enabled;
            }
        }
        public void GotoRemoteTable_Click()
        {
            syncController.GotoCommand.Execute();
        }

        /// <summary>
        /// Runs the command directly, since this button has no Enabled-based visibility.
        /// </summary>
        public void Manage_Click(string controlId)
        {
            syncController.ManageCommand.Execute();
        }

        public bool CanPull
        {
            get
            {
                return syncController.PullCommand.Enabled;
            }
        }
        public void Pull_Click(string controlId)
        {
            syncController.PullCommand.Execute();
        }

        /// <summary>
        /// Reads SaveMultipleCommand, the same command that Save_Click runs, so the button's
        /// visibility and its action follow one state.
        /// </summary>
        public bool CanSave
        {
            get
            {
                return syncController.SaveMultipleCommand.Enabled;
            }
        }
        public void Save_Click(string controlId)
        {
            syncController.SaveMultipleCommand.Execute();
        }
        
        /// <summary>
        /// Like CanSave, this pairs with Refresh_Click through the shared RefreshMultipleCommand.
        /// </summary>
        public bool CanRefresh
        {
            get
            {
                return syncController.RefreshMultipleCommand.Enabled;
            }
        }
        public void Refresh_Click(string controlId)
        {
            syncController.RefreshMultipleCommand.Execute();
        }

        public bool CanPush
        {
            get
            {
                return syncController.PushCommand.Enabled;
            }
        }
        public void Push_Click(string controlId)
        {
            syncController.PushCommand.Execute();
        }

        public void Help_Click(string controlId)
        {
            // ProjectUrl is turned into a string and passed to Process.Start, and any exception
            // from that call isn't caught here.
            System.Diagnostics.Process.Start(configuration.ProjectUrl.ToString());
        }
    }
}
