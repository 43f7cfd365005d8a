using System.Collections.Generic;

using Torbenex;

namespace RalneRa.Tools
{
    public class Features
    {
        public static readonly Feature IDEFeatures = new Feature(0, "IDE features");
        public static readonly Feature SQLiteQuerying = new Feature(1, "SQLite querying");
        public static readonly Feature CSScripting = new Feature(2, "C# scripting");
        public static readonly Feature DotNetDevelopment = new Feature(3, ".NET development features");
        public static readonly Feature NuGetSupport = new Feature(4, "NuGet support");
        public static readonly Feature ExternalDBConnectivity = new Feature(5, "External DB connectivity");
        public static readonly Feature SQLDevelopment = new Feature(6, "SQL development features");
        public static readonly Feature PackagePublishing = new Feature(7, "Package publishing");

        public static readonly Feature DisableAboutSheet = new Feature(10, "Disable \"About\" sheet");
        public static readonly Feature GptCopilot = new Feature(11, "GPT copilot");

        public static IEnumerable<Feature> GetAllFeatures()
        {
            yield return SQLiteQuerying;
            yield return CSScripting;
            yield return IDEFeatures;
            yield return DotNetDevelopment;
            yield return NuGetSupport;
            yield return ExternalDBConnectivity;
            yield return SQLDevelopment;
            yield return PackagePublishing;
        }
    }
}
