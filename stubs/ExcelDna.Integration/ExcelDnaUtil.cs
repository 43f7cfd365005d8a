// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// the host application and the add-in's path, as set by ExcelDnaStandIn.Load.
namespace ExcelDna.Integration
{
    public static class ExcelDnaUtil
    {
        public static object Application { get; internal set; }

        public static string XllPath { get; internal set; }
    }
}
