// Image URIs of the IDE. The art is missing: every URI names the same blank placeholder image.
using System;

namespace RalneRa.IDE.Library.Resources
{
    public static class ResourcesHelperIDE
    {
        private static Uri Blank => new Uri("pack://application:,,,/RalneRa.IDE.Library;component/Resources/Blank16.png");

        public static Uri AddClassFileUri => Blank;
        public static Uri AddFileUri => Blank;
        public static Uri AddFolderUri => Blank;
        public static Uri AddFunctionFileUri => Blank;
        public static Uri AddLibraryReferenceUri => Blank;
        public static Uri AsteriskUri => Blank;
        public static Uri BreakpointUri => Blank;
        public static Uri Build16Uri => Blank;
        public static Uri BuildUri => Blank;
        public static Uri BulbUri => Blank;
        public static Uri ClosedFolderIconUri => Blank;
        public static Uri ClosedModuleFolderUri => Blank;
        public static Uri ClosedWorkbookModuleFolderUri => Blank;
        public static Uri CommandUri => Blank;
        public static Uri CommonAboutUri => Blank;
        public static Uri CommonFeedbackUri => Blank;
        public static Uri CommonSettingsUri => Blank;
        public static Uri ComputerUri => Blank;
        public static Uri CteUri => Blank;
        public static Uri DebugContinueUri => Blank;
        public static Uri DebugPauseUri => Blank;
        public static Uri DebugStepInUri => Blank;
        public static Uri DebugStepOutUri => Blank;
        public static Uri DebugStepOverUri => Blank;
        public static Uri DebugStopOnAllExceptionsUri => Blank;
        public static Uri DebugStopOnNoExceptionsUri => Blank;
        public static Uri DebugStopOnUnhandledExceptionsUri => Blank;
        public static Uri DebugStopUri => Blank;
        public static Uri DisplayedColumnsUri => Blank;
        public static Uri ExportProjectToFolderUri => Blank;
        public static Uri FunctionUri => Blank;
        public static Uri HiddenColumnsUri => Blank;
        public static Uri ImportProjectFromFolderUri => Blank;
        public static Uri LightningUri => Blank;
        public static Uri ManagePackagesUri => Blank;
        public static Uri MySqlScriptIconUri => Blank;
        public static Uri NewModuleUri => Blank;
        public static Uri OpenFolderIconUri => Blank;
        public static Uri OpenFolderInFileExplorerUri => Blank;
        public static Uri OpenModuleFolderUri => Blank;
        public static Uri OpenWorkbookModuleFolderUri => Blank;
        public static Uri OracleScriptIconUri => Blank;
        public static Uri ParameterUri => Blank;
        public static Uri PencilUri => Blank;
        public static Uri PostgreScriptIconUri => Blank;
        public static Uri PreprocessorVariableUri => Blank;
        public static Uri PublishUri => Blank;
        public static Uri ReloadUri => Blank;
        public static Uri RestoreUri => Blank;
        public static Uri RibbonCSharpUri => Blank;
        public static Uri RibbonConnectedUri => Blank;
        public static Uri RibbonDisconnectedUri => Blank;
        public static Uri RibbonDuplicateUri => Blank;
        public static Uri RibbonLicenseUri => Blank;
        public static Uri RibbonLogoUri => Blank;
        public static Uri RibbonMySqlUri => Blank;
        public static Uri RibbonOdbcUri => Blank;
        public static Uri RibbonPostgreUri => Blank;
        public static Uri RibbonResetLayoutHorizontalUri => Blank;
        public static Uri RibbonResetLayoutUri => Blank;
        public static Uri RibbonResetLayoutVerticalUri => Blank;
        public static Uri RibbonRunUri => Blank;
        public static Uri RibbonSaveUri => Blank;
        public static Uri RibbonSqlServerUri => Blank;
        public static Uri RibbonSqlUri => Blank;
        public static Uri RibbonStopUri => Blank;
        public static Uri RibbonUpdateUri => Blank;
        public static Uri RibbonWindowModeUndockUri => Blank;
        public static Uri RibbonWriteResultsUri => Blank;
        public static Uri SchemaUri => Blank;
        public static Uri ScriptConfigureIconUri => Blank;
        public static Uri SnowflakeScriptIconUri => Blank;
        public static Uri SqlKeywordUri => Blank;
        public static Uri SqlSelectUri => Blank;
        public static Uri SqliteScriptIconUri => Blank;
        public static Uri StoredProcedureUri => Blank;
        public static Uri TableIconUri => Blank;
        public static Uri ValueUri => Blank;
        public static Uri VariableIconUri => Blank;
        public static Uri VariableUri => Blank;
        public static Uri ViewUri => Blank;
        public static Uri YellowArrow => Blank;
    }
}
