using System;
using System.Collections.Generic;
using System.IO;
using RalneRa.FileSystem;
using Xunit;

namespace RalneRa.Tests.FileSystem
{
    public class FileDataStoreTests
    {
        [Fact]
        public void FileDataStore_SavesReadsListsMovesDeletes_WithEvents_AndRelativeStoreSeesOnlyItsFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var store = new FileDataStore(root);
            var sub = store.Sub("sub");
            var events = new List<string>();
            var subEvents = new List<string>();
            store.FileWritten += (s, e) => events.Add("written " + e.Path);
            store.FileDeleted += (s, e) => events.Add("deleted " + e.Path);
            store.FileMoved += (s, e) => events.Add("moved " + e.OriginalPath + ">" + e.NewPath);
            store.FolderCreated += (s, e) => events.Add("folder created " + e.Path);
            store.FolderMoved += (s, e) => events.Add("folder moved " + e.OriginalPath + ">" + e.NewPath);
            store.FolderDeleted += (s, e) => events.Add("folder deleted " + e.Path);
            sub.FileWritten += (s, e) => subEvents.Add("written " + e.Path);
            sub.FileDeleted += (s, e) => subEvents.Add("deleted " + e.Path);
            var inSub = Path.Combine("sub", "b.bin");
            var movedIntoSub = Path.Combine("sub", "a.txt");

            store.Save("a.txt", "hello");
            store.Save(inSub, new byte[] { 1, 2 });

            Assert.Equal("hello", store.ReadAsString("a.txt"));
            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Path.Combine(root, "sub", "b.bin")));
            Assert.Equal(new[] { "a.txt" }, store.GetFiles(""));
            Assert.Equal(new[] { "sub" }, store.GetFolders(""));
            Assert.Equal(new[] { "b.bin" }, sub.GetFiles(""));

            store.MoveFile("a.txt", movedIntoSub);
            Assert.Equal(new[] { "a.txt", "b.bin" }, new SortedSet<string>(sub.GetFiles("")));
            Assert.Equal("hello", sub.ReadAsString("a.txt"));
            sub.DeleteFile("b.bin");
            store.MoveFolder("sub", "other");
            Assert.Equal(new[] { "other" }, store.GetFolders(""));
            store.DeleteFolder("other");

            Assert.Empty(store.GetFolders(""));
            Assert.False(Directory.Exists(Path.Combine(root, "other")));
            Assert.Equal(new[]
            {
                "written a.txt", "folder created sub", "written " + inSub, "moved a.txt>" + movedIntoSub,
                "deleted " + inSub, "folder moved sub>other", "folder deleted other"
            }, events);
            Assert.Equal(new[] { "written b.bin", "written a.txt", "deleted b.bin" }, subEvents);
        }
    }
}
