/*
 * Adds a workbook schema template to the template provider, and a flag for generating an about
 * sheet automatically.
 */
using RalneRa.Data;

namespace RalneRa.ProjectSystem.Excel
{
    public interface ITemplateProviderWB : ITemplateProvider
    {
        string TemplateWorkbookSchemaFile(string classNamespace, string className, IDataContext dataContext);
    }

    public interface IAboutSheetConfig
    {
        bool AutoGenerateAboutSheet { get; }
    }
}
