using System.Collections.Generic;
using RalneRa.Apps;

namespace RalneRa.ProjectSystem.Items.Templating
{
    /// <summary>
    /// The project.config of a new project: its name, the references its templates need and its data context types.
    /// </summary>
    public class ProjectConfigTemplate
    {
        private static readonly string[] references =
        {
            "mscorlib.dll", "System.dll", "System.Core.dll", "System.Data.dll", "System.Xml.dll", "System.Xml.Linq.dll", "Microsoft.CSharp.dll",
            "WindowsBase.dll", "netstandard.dll", "RalneRa.Apps.Contract.dll", "RalneRa.Apps.dll", "RalneRa.Tools.dll", "RalneRa.Data.dll",
            "RalneRa.Engines.dll", "Unity.Abstractions.dll"
        };

        private readonly string name;
        private readonly string[] dataContextTypes;
        private readonly Language language;

        public ProjectConfigTemplate(string name, string[] dataContextTypes, Language language)
        {
            this.name = name;
            this.dataContextTypes = dataContextTypes;
            this.language = language;
        }

        public string TransformText()
        {
            var configuration = new ProjectConfiguration
            {
                Name = name,
                Version = "1.0.0",
                References = new HashSet<string>(references),
                NativeReferences = new HashSet<string>(),
                Dependencies = new HashSet<string>(),
                DataContextTypes = new HashSet<string>(dataContextTypes),
                Language = language
            };
            return configuration.ToJsonString();
        }
    }
}
