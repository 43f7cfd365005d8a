/*
 * Describes an application package: its id, main assembly, exported functions, context-menu
 * commands, DLL file hashes and version string. The object cannot be changed once built,
 * round-trips through indented JSON with Serialize and Deserialize, and GetSummary turns its
 * functions and commands into plain text shown to users.
 */
namespace RalneRa.Runtime.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using Newtonsoft.Json;
    using RalneRa.Tools;

    [Serializable]
    public class ApplicationManifest
    {
        public const string ManifestFileName = "application.manifest";

        public string ApplicationId { get; }
        public string MainAssembly { get; }
        public IEnumerable<FunctionManifestEntry> Functions { get; }
        public IEnumerable<string> ContextMenuCommands { get; }
        public FileRecordsCollection DllFilesCollection { get; }

        public string RalneraVersionNumber { get; }

        public ApplicationManifest(
            string applicationId,
            string mainAssembly,
            IEnumerable<FunctionManifestEntry> functions,
            IEnumerable<string> contextMenuCommands,
            FileRecordsCollection dllFilesCollection,
            string ralneraVersionNumber
        )
        {
            this.ApplicationId = applicationId;
            this.MainAssembly = mainAssembly;
            // Null function or command sequences become empty lists, and ToList copies the input
            // so later changes to the caller's sequence do not reach the manifest.
            this.Functions = (functions ?? Array.Empty<FunctionManifestEntry>()).ToList();
            this.ContextMenuCommands = (contextMenuCommands ?? Array.Empty<string>()).ToList();
            this.DllFilesCollection = dllFilesCollection;
            this.RalneraVersionNumber = ralneraVersionNumber;
        }

        /// <summary>
        /// TypeNameHandling.All makes Json.NET write $type entries, so the serialized text records
        /// concrete types such as the List behind each IEnumerable.
        /// </summary>
        private static JsonSerializerSettings settings = new()
        {
            TypeNameHandling = TypeNameHandling.All,
            Formatting = Newtonsoft.Json.Formatting.Indented
        };

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, settings);
        }

        /// <summary>
        /// The properties are get-only, so Json.NET builds the object through the public
        /// constructor, matching its parameter names to the JSON property names.
        /// </summary>
        public static ApplicationManifest Deserialize(string serialized)
        {
            return JsonConvert.DeserializeObject<ApplicationManifest>(serialized);
        }

        /// <summary>
        /// Can be displayed to users as a warning to inform what the application they are about to run does.
        /// </summary>
        public string GetSummary()
        {
            // Aggregate starts from the heading, so an empty list still yields it; e.g. one
            // function A with description x gives "Functions:\r\n - A: x".
            var description = this.Functions.Select(f => $"\r\n - {f.Name}: {f.Description.Coallesce("[No description]")}").Aggregate("Functions:", (agg, x) => agg + x);
            var jobs = this.ContextMenuCommands.Select(f => $"\r\n - {f}").Aggregate("ContextMenu commands:", (agg, x) => agg + x);
            return $"{description}\r\n\r\n{jobs}";
        }
    }
}
