using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Office.Core;
using RalneRa.Apps.Contract;

namespace RalneRa.FileSystem
{
    public class WorkbookDataStore : ICachedDataStore
    {
        private static readonly XNamespace ns = "urn:ralnera:workbook-data-store";
        private static readonly XName FileElement = ns + "file";
        private static readonly XName FolderElement = ns + "folder";

        private readonly IWorkbookAccessor workbookAccessor;

        public event EventHandler<PathEventArgs> FileWritten;
        public event EventHandler<PathEventArgs> FileDeleted;
        public event EventHandler<PathMovedEventArgs> FileMoved;
        public event EventHandler<PathEventArgs> FolderCreated;
        public event EventHandler<PathEventArgs> FolderDeleted;
        public event EventHandler<PathMovedEventArgs> FolderMoved;

        public WorkbookDataStore(IWorkbookAccessor workbookAccessor)
        {
            this.workbookAccessor = workbookAccessor;
        }

        public string Kind => "Workbook";

        public IPathResolver PathResolver { get; } = new StorePathResolver();

        public void Save(string filePath, string content) => Save(filePath, Encoding.UTF8.GetBytes(content));

        public void Save(string filePath, byte[] content)
        {
            filePath = Normalize(filePath);
            workbookAccessor.Run(wb =>
            {
                Find(wb, FileElement, filePath)?.Delete();
                Add(wb, FileElement, filePath, Convert.ToBase64String(content));
            });
            FileWritten?.Invoke(this, new PathEventArgs(filePath));
        }

        public string ReadAsString(string filePath) => Encoding.UTF8.GetString(ReadAsBytes(filePath));

        public byte[] ReadAsBytes(string filePath)
        {
            var content = workbookAccessor.Eval(wb => Find(wb, FileElement, Normalize(filePath))?.XML)
                ?? throw new FileNotFoundException($"File '{filePath}' not found in the workbook.", filePath);
            return Convert.FromBase64String(XElement.Parse(content).Value);
        }

        public bool FileExists(string path) => Entries(FileElement).Contains(Normalize(path), StringComparer.OrdinalIgnoreCase);

        public bool FolderExists(string path)
        {
            path = Normalize(path);
            var folders = Entries(FolderElement);
            return path == "" || folders.Contains(path, StringComparer.OrdinalIgnoreCase)
                || folders.Concat(Entries(FileElement)).Any(p => PathResolver.IsDescendantOf(p, path));
        }

        public IEnumerable<string> GetFiles(string folderPath)
        {
            folderPath = Normalize(folderPath);
            return Entries(FileElement).Where(p => PathResolver.IsChildOf(p, folderPath)).ToList();
        }

        public IEnumerable<string> GetFilesRecursive(string folderPath)
        {
            folderPath = Normalize(folderPath);
            return Entries(FileElement).Where(p => PathResolver.IsDescendantOf(p, folderPath)).ToList();
        }

        public IEnumerable<string> GetFolders(string path)
        {
            path = Normalize(path);
            var depth = PathResolver.GetPathSegments(path).Count() + 1;
            return Entries(FolderElement).Concat(Entries(FileElement).Select(PathResolver.GetParent))
                .Where(p => PathResolver.IsDescendantOf(p, path))
                .Select(p => string.Join(Path.DirectorySeparatorChar.ToString(), PathResolver.GetPathSegments(p).Take(depth)))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        public DateTime GetLastChangedTime(string filePath)
        {
            var content = workbookAccessor.Eval(wb => Find(wb, FileElement, Normalize(filePath))?.XML)
                ?? throw new FileNotFoundException($"File '{filePath}' not found in the workbook.", filePath);
            return (DateTime)XElement.Parse(content).Attribute("changed");
        }

        public Rid GetRid(string path) => new Rid(Kind, workbookAccessor.Eval(wb => wb.FullName), Normalize(path));

        public void CreateFolder(string path)
        {
            path = Normalize(path);
            workbookAccessor.Run(wb =>
            {
                if (Find(wb, FolderElement, path) == null)
                {
                    Add(wb, FolderElement, path, null);
                }
            });
            FolderCreated?.Invoke(this, new PathEventArgs(path));
        }

        public void MoveFile(string path, string newPath)
        {
            path = Normalize(path);
            newPath = Normalize(newPath);
            workbookAccessor.Run(wb => Move(wb, FileElement, path, newPath));
            FileMoved?.Invoke(this, new PathMovedEventArgs(path, newPath));
        }

        public void MoveFolder(string originalPath, string newPath)
        {
            originalPath = Normalize(originalPath);
            newPath = Normalize(newPath);
            workbookAccessor.Run(wb =>
            {
                foreach (var element in new[] { FileElement, FolderElement })
                {
                    foreach (var path in Entries(wb, element).Where(p => string.Equals(p, originalPath, StringComparison.OrdinalIgnoreCase) || PathResolver.IsDescendantOf(p, originalPath)).ToList())
                    {
                        Move(wb, element, path, PathResolver.CombinePath(newPath, PathResolver.GetRelativePath(path, originalPath)));
                    }
                }
            });
            FolderMoved?.Invoke(this, new PathMovedEventArgs(originalPath, newPath));
        }

        public void DeleteFile(string path)
        {
            path = Normalize(path);
            workbookAccessor.Run(wb => Find(wb, FileElement, path)?.Delete());
            FileDeleted?.Invoke(this, new PathEventArgs(path));
        }

        public void DeleteFolder(string path)
        {
            if (!FolderExists(path)) return;
            path = Normalize(path);
            workbookAccessor.Run(wb =>
            {
                foreach (var part in Parts(wb).Where(p => string.Equals(PathOf(p), path, StringComparison.OrdinalIgnoreCase) || PathResolver.IsDescendantOf(PathOf(p), path)).ToList())
                {
                    part.Delete();
                }
            });
            FolderDeleted?.Invoke(this, new PathEventArgs(path));
        }

        public IDataStore Sub(string childFolderPath) => new RelativeDataStore(this, childFolderPath);

        public void OnFileWrittenExternally(string path) => FileWritten?.Invoke(this, new PathEventArgs(Normalize(path)));

        public void OnFileDeletedExternally(string path) => FileDeleted?.Invoke(this, new PathEventArgs(Normalize(path)));

        public void OnFileMovedExternally(string originalPath, string newPath) => FileMoved?.Invoke(this, new PathMovedEventArgs(Normalize(originalPath), Normalize(newPath)));

        public void OnFolderCreatedExternally(string path) => FolderCreated?.Invoke(this, new PathEventArgs(Normalize(path)));

        public void OnFolderDeletedExternally(string path) => FolderDeleted?.Invoke(this, new PathEventArgs(Normalize(path)));

        public void OnFolderMovedExtenally(string originalPath, string newPath) => FolderMoved?.Invoke(this, new PathMovedEventArgs(Normalize(originalPath), Normalize(newPath)));

        private static string Normalize(string path)
        {
            return (path ?? "").Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
        }

        private List<string> Entries(XName element) => workbookAccessor.Eval(wb => Entries(wb, element).ToList());

        private static IEnumerable<string> Entries(Microsoft.Office.Interop.Excel.Workbook wb, XName element)
        {
            return Parts(wb).Select(p => XElement.Parse(p.XML)).Where(x => x.Name == element).Select(x => (string)x.Attribute("path"));
        }

        private static IEnumerable<CustomXMLPart> Parts(Microsoft.Office.Interop.Excel.Workbook wb)
        {
            return wb.CustomXMLParts.SelectByNamespace(ns.NamespaceName).OfType<CustomXMLPart>();
        }

        private static string PathOf(CustomXMLPart part) => (string)XElement.Parse(part.XML).Attribute("path");

        private static CustomXMLPart Find(Microsoft.Office.Interop.Excel.Workbook wb, XName element, string path)
        {
            return Parts(wb).FirstOrDefault(p =>
            {
                var x = XElement.Parse(p.XML);
                return x.Name == element && string.Equals((string)x.Attribute("path"), path, StringComparison.OrdinalIgnoreCase);
            });
        }

        private static void Add(Microsoft.Office.Interop.Excel.Workbook wb, XName element, string path, string content)
        {
            wb.CustomXMLParts.Add(new XElement(element, new XAttribute("path", path), new XAttribute("changed", DateTime.Now), content).ToString(SaveOptions.DisableFormatting));
        }

        private static void Move(Microsoft.Office.Interop.Excel.Workbook wb, XName element, string path, string newPath)
        {
            var part = Find(wb, element, path) ?? throw new FileNotFoundException($"'{path}' not found in the workbook.", path);
            var x = XElement.Parse(part.XML);
            part.Delete();
            Find(wb, element, newPath)?.Delete();
            Add(wb, element, newPath, element == FileElement ? x.Value : null);
        }
    }
}
