// Part of the in-memory Excel stand-in (Excel is not available here): a workbook with its sheets, names and custom XML
// parts. SaveAs writes the whole state to an XML file that Workbooks.Open reads back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Core.InMemory;

namespace Microsoft.Office.Interop.Excel.InMemory
{
    public class InMemoryWorkbook : Workbook
    {
        private readonly InMemoryApplication application;
        private readonly InMemorySheets sheets;
        private readonly InMemoryNames names;
        private readonly InMemoryCustomXMLParts customXMLParts = new InMemoryCustomXMLParts();
        private InMemoryWorksheet activeSheet;
        private int tablesCreated;

        internal InMemoryWorkbook(InMemoryApplication application, string name)
        {
            this.application = application;
            sheets = new InMemorySheets(this);
            names = new InMemoryNames(this);
            Name = name;
            FullName = name;
        }

        internal InMemoryApplication InMemoryApplication => application;
        internal List<InMemoryWorksheet> SheetList { get; } = new List<InMemoryWorksheet>();
        internal InMemoryWorksheet ActiveWorksheet => activeSheet;
        internal IEnumerable<InMemoryName> NameList => names.List;

        public Application Application => application;
        public string Name { get; private set; }
        public string FullName { get; private set; }
        public Sheets Worksheets => sheets;
        public Sheets Sheets => sheets;
        public dynamic ActiveSheet => activeSheet;
        public Names Names => names;
        public CustomXMLParts CustomXMLParts => customXMLParts;

        internal void MakeActive()
        {
            ((InMemoryWorkbooks)application.Workbooks).Activate(this);
        }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null)
        {
            Write(System.IO.Path.GetFullPath((string)Filename));
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (application.OnWorkbookBeforeClose(this))
            {
                return;
            }
            if (SaveChanges is bool save && save)
            {
                var fileName = Filename as string ?? (FullName != Name ? FullName
                    : throw new System.Runtime.InteropServices.COMException($"'{Name}' has never been saved.", unchecked((int)0x800A03EC)));
                Write(System.IO.Path.GetFullPath(fileName));
            }
            ((InMemoryWorkbooks)application.Workbooks).Remove(this);
        }

        internal InMemoryWorksheet AddSheet(InMemoryWorksheet before)
        {
            var number = SheetList.Count + 1;
            while (SheetList.Any(s => string.Equals(s.Name, "Sheet" + number, StringComparison.OrdinalIgnoreCase)))
            {
                number++;
            }
            var sheet = new InMemoryWorksheet(this, "Sheet" + number);
            SheetList.Insert(before == null ? SheetList.Count : SheetList.IndexOf(before), sheet);
            if (activeSheet == null)
            {
                activeSheet = sheet;
            }
            return sheet;
        }

        internal void ActivateSheet(InMemoryWorksheet sheet)
        {
            if (activeSheet == sheet)
            {
                return;
            }
            var previous = activeSheet;
            activeSheet = sheet;
            if (previous != null)
            {
                previous.OnDeactivate();
            }
            sheet.OnActivate();
            Events.Raise(SheetActivate, h => h(sheet));
            application.OnSheetActivate(sheet);
        }

        internal string NextTableName()
        {
            string name;
            do
            {
                name = "Table" + ++tablesCreated;
            }
            while (Tables.Any(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)));
            return name;
        }

        internal IEnumerable<InMemoryListObject> Tables => SheetList.SelectMany(s => s.Tables);

        internal void OnSheetChange(InMemoryWorksheet sheet, Range target)
        {
            Events.Raise(SheetChange, h => h(sheet, target));
            application.OnSheetChange(sheet, target);
        }

        internal void OnSheetSelectionChange(InMemoryWorksheet sheet, Range target)
        {
            Events.Raise(SheetSelectionChange, h => h(sheet, target));
            application.OnSheetSelectionChange(sheet, target);
        }

        internal void OnActivate() => Events.Raise(Activate_, h => h());
        internal void OnDeactivate() => Events.Raise(Deactivate, h => h());

        private event WorkbookEvents_ActivateEventHandler Activate_;

        event WorkbookEvents_ActivateEventHandler WorkbookEvents_Event.Activate
        {
            add => Activate_ += value;
            remove => Activate_ -= value;
        }

        public event WorkbookEvents_DeactivateEventHandler Deactivate;
        public event WorkbookEvents_SheetActivateEventHandler SheetActivate;
        public event WorkbookEvents_SheetChangeEventHandler SheetChange;
        public event WorkbookEvents_SheetSelectionChangeEventHandler SheetSelectionChange;

        private void Write(string fullName)
        {
            if (application.OnWorkbookBeforeSave(this))
            {
                return;
            }
            new XElement("workbook",
                SheetList.Select(s => s.ToXml()),
                names.ToXml(),
                customXMLParts.OfType<CustomXMLPart>().Select(p => new XElement("customXmlPart", p.XML)))
                .Save(fullName);
            FullName = fullName;
            Name = System.IO.Path.GetFileName(fullName);
            application.OnWorkbookAfterSave(this, true);
        }

        internal static InMemoryWorkbook Load(InMemoryApplication application, string fullName)
        {
            if (!File.Exists(fullName))
            {
                throw new System.Runtime.InteropServices.COMException($"Sorry, we couldn't find {fullName}.", unchecked((int)0x800A03EC));
            }
            var xml = XElement.Load(fullName);
            var workbook = new InMemoryWorkbook(application, System.IO.Path.GetFileName(fullName)) { FullName = fullName };
            foreach (var sheetXml in xml.Elements("sheet"))
            {
                var sheet = new InMemoryWorksheet(workbook, (string)sheetXml.Attribute("name"));
                workbook.SheetList.Add(sheet);
                sheet.FromXml(sheetXml);
            }
            workbook.activeSheet = workbook.SheetList.First();
            workbook.names.FromXml(xml);
            foreach (var part in xml.Elements("customXmlPart"))
            {
                workbook.customXMLParts.Add(part.Value);
            }
            return workbook;
        }
    }

    public class InMemorySheets : Sheets
    {
        private readonly InMemoryWorkbook workbook;

        internal InMemorySheets(InMemoryWorkbook workbook)
        {
            this.workbook = workbook;
        }

        public dynamic this[object Index] => Index is string name
            ? workbook.SheetList.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw InMemoryWorkbooks.BadIndex()
            : Index is int i && i >= 1 && i <= workbook.SheetList.Count ? workbook.SheetList[i - 1] : throw InMemoryWorkbooks.BadIndex();

        public dynamic Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var after = After as InMemoryWorksheet;
            var before = Before as InMemoryWorksheet
                ?? (after != null ? workbook.SheetList.ElementAtOrDefault(workbook.SheetList.IndexOf(after) + 1) : workbook.ActiveWorksheet);
            InMemoryWorksheet sheet = null;
            for (int i = 0; i < (Count is int count ? count : 1); i++)
            {
                sheet = workbook.AddSheet(before);
                workbook.ActivateSheet(sheet);
            }
            return sheet;
        }

        public IEnumerator GetEnumerator()
        {
            return workbook.SheetList.ToList().GetEnumerator();
        }
    }
}
