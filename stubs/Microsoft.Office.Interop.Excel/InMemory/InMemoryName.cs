// Part of the in-memory Excel stand-in (Excel is not available here): a workbook's defined names. A name refers to a
// formula such as "=Sheet1!$A$1:$B$2"; RefersToRange resolves it to the range (and fails, as in Excel, for a constant).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryNames : Names
    {
        private readonly InMemoryWorkbook workbook;

        internal InMemoryNames(InMemoryWorkbook workbook)
        {
            this.workbook = workbook;
        }

        internal List<InMemoryName> List { get; } = new List<InMemoryName>();

        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            return Index is string name
                ? List.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw InMemoryWorkbooks.BadIndex()
                : Index is int i && i >= 1 && i <= List.Count ? List[i - 1] : throw InMemoryWorkbooks.BadIndex();
        }

        public Name Add(object Name = null, object RefersTo = null)
        {
            var refersTo = RefersTo is InMemoryRange range
                ? "=" + Area.QuoteSheetName(range.Sheet.Name) + "!" + range.get_Address()
                : RefersTo is string text && text.StartsWith("=") ? text
                : RefersTo is string constant ? "=\"" + constant + "\""
                : "=" + Convert.ToString(RefersTo, System.Globalization.CultureInfo.InvariantCulture);
            var existing = List.FirstOrDefault(n => string.Equals(n.Name, (string)Name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                existing.RefersTo = refersTo;
                return existing;
            }
            var name = new InMemoryName(workbook, (string)Name) { RefersTo = refersTo };
            List.Add(name);
            return name;
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }

        internal IEnumerable<XElement> ToXml()
        {
            return List.Select(n => new XElement("name", new XAttribute("name", n.Name), new XAttribute("refersTo", (string)n.RefersTo)));
        }

        internal void FromXml(XElement workbookXml)
        {
            List.AddRange(workbookXml.Elements("name").Select(n => new InMemoryName(workbook, (string)n.Attribute("name")) { RefersTo = (string)n.Attribute("refersTo") }));
        }
    }

    public class InMemoryName : Name
    {
        private readonly InMemoryWorkbook workbook;

        internal InMemoryName(InMemoryWorkbook workbook, string name)
        {
            this.workbook = workbook;
            Name = name;
        }

        public Application Application => workbook.Application;
        public dynamic Parent => workbook;
        public string Name { get; set; }
        public dynamic RefersTo { get; internal set; }

        public Range RefersToRange
        {
            get
            {
                var formula = ((string)RefersTo).TrimStart('=');
                var bang = formula.LastIndexOf('!');
                var sheet = bang < 0 ? null : workbook.SheetList.FirstOrDefault(s =>
                    string.Equals(s.Name, formula.Substring(0, bang).Trim('\'').Replace("''", "'"), StringComparison.OrdinalIgnoreCase));
                if (sheet == null)
                {
                    throw new COMException("Application-defined or object-defined error", unchecked((int)0x800A03EC));
                }
                return sheet.get_Range(formula.Substring(bang + 1));
            }
        }

        public void Delete()
        {
            ((InMemoryNames)workbook.Names).List.Remove(this);
        }
    }
}
