using System.Collections;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Vbe.Interop.Forms;

namespace RalneRa.Data
{
    public partial class WorkbookDataContext
    {
        private CommandButton GetButton(Workbook workbook, string name)
        {
            return workbook.Worksheets.OfType<Worksheet>()
                .SelectMany(sh => (sh.OLEObjects() as IEnumerable)?.Cast<OLEObject>() ?? Enumerable.Empty<OLEObject>())
                .Where(o => o.Name == name)
                .Select(o => o.Object as CommandButton)
                .FirstOrDefault(b => b != null);
        }
    }
}
