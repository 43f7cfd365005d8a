using RalneRa.Apps.Contract;
using RalneRa.Engines;
using RalneRa.ProjectSystem;
using RalneRa.ProjectSystem.Excel;
using RalneRa.Runtime.Client;
using RalneRa.Tools;
using Torbenex.Client;
using Unity;

namespace RalneRa.Services
{
    /// <summary>The workbook projects as the stand-alone IDE sees them: those of every workbook open in the Excel it is bound to.</summary>
    sealed class WorkbookProjectsManagerExternalIDE(EventAggregator eventAggregator, IExcelAccessor excelAccessor, IRuntimeClientAPI runtimeApi,
        ICredentialsResolutionStrategy credentialsResolutionStrategy, IUnityContainer unityContainer, ILicenseManager licenseManager,
        TrustedAppsCollection trustedAppsCollection, ISQLCodeSettings sqlCodeSettings, IAboutSheetConfig aboutSheetConfig, ISyncRunner syncRunner)
        : WorkbookProjectsContainer(excelAccessor, runtimeApi, credentialsResolutionStrategy, unityContainer, licenseManager, trustedAppsCollection, sqlCodeSettings, aboutSheetConfig, syncRunner)
    {
    }
}
