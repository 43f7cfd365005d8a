using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel.InMemory;
using RalneRa.Apps.Contract;
using RalneRa.FileSystem;
using RalneRa.Tools.Sync;
using Xunit;

namespace RalneRa.Tests.Excel
{
    public class WorkbookDataStoreTests
    {
        private static WorkbookDataStore StoreOf(Workbook workbook) => new WorkbookDataStore(new SimpleWorkbookAccessor(workbook, new PassthroughSyncRunner()));

        [Fact]
        public void WorkbookDataStore_SavesReadsListsMovesAndDeletesFiles()
        {
            var store = StoreOf(new InMemoryApplication().Workbooks.Add());
            var manifest = Path.Combine("app", "application.manifest");
            var library = Path.Combine("app", "bin", "app.dll");

            store.Save(manifest, "{ \"id\": 1 }");
            store.Save(library, new byte[] { 0, 1, 255 });
            store.Save(manifest, "{ \"id\": 2 }");

            Assert.Equal("{ \"id\": 2 }", store.ReadAsString(manifest));
            Assert.Equal(new byte[] { 0, 1, 255 }, store.ReadAsBytes(library));
            Assert.Equal(new[] { manifest }, store.FindFiles("application.manifest", ""));
            Assert.Equal(new[] { manifest }, store.GetFiles("app"));
            Assert.Equal(new[] { "app" }, store.GetFolders(""));
            Assert.Equal(new[] { Path.Combine("app", "bin") }, store.GetFolders("app"));
            Assert.Equal(new Rid("Workbook", "Book1", "app"), store.GetRid("app"), new RidComparer());

            store.MoveFolder("app", "moved");
            store.DeleteFile(Path.Combine("moved", "bin", "app.dll"));

            Assert.Equal(new[] { Path.Combine("moved", "application.manifest") }, store.GetFilesRecursive(""));
            Assert.Equal("{ \"id\": 2 }", store.Sub("moved").ReadAsString("application.manifest"));
            Assert.False(store.FolderExists("app"));
            store.DeleteFolder("moved");
            Assert.Empty(store.GetFilesRecursive(""));
        }

        [Fact]
        public void WorkbookDataStore_FilesTravelWithTheSavedWorkbook()
        {
            var excel = new InMemoryApplication();
            var workbook = excel.Workbooks.Add();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            StoreOf(workbook).Save("notes.txt", "kept");
            workbook.SaveAs(path);
            workbook.Close();

            var reopened = excel.Workbooks.Open(path);
            var store = StoreOf(reopened);

            Assert.NotSame(workbook, reopened);
            Assert.Equal(new[] { "notes.txt" }, store.GetFiles(""));
            Assert.Equal("kept", store.ReadAsString("notes.txt"));
            Assert.Equal(path, store.GetRid("notes.txt").StoreName);
            File.Delete(path);
        }

        private class RidComparer : System.Collections.Generic.IEqualityComparer<Rid>
        {
            public bool Equals(Rid x, Rid y) => (x.StoreKind, x.StoreName, x.Path) == (y.StoreKind, y.StoreName, y.Path);
            public int GetHashCode(Rid obj) => 0;
        }
    }
}
