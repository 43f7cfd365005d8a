// Stand-in for Excel-DNA's ExcelDna.Integration assembly (Excel-DNA loads add-ins into Excel; neither is available here):
// Excel-DNA's COM server registers the add-ins' COM-visible classes in the Windows registry for VBA; there is no registry
// and no VBA here, so there is nothing to register.
namespace ExcelDna.ComInterop
{
    public static class ComServer
    {
        public static void DllRegisterServer()
        {
        }

        public static void DllUnregisterServer()
        {
        }
    }
}
