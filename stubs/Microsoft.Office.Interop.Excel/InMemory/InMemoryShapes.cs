// Part of the in-memory Excel stand-in (Excel is not available here): a sheet's shapes and embedded controls. The
// in-memory sheets hold none, so these collections are empty.
using System.Collections;
using System.Linq;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryShapes : Shapes
    {
        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<Shape>().GetEnumerator();
        }
    }

    public class InMemoryOLEObjects : OLEObjects
    {
        public IEnumerator GetEnumerator()
        {
            return Enumerable.Empty<OLEObject>().GetEnumerator();
        }
    }
}
