using System.IO;

namespace RalneRa.NuGet
{
    public class NugetConfig
    {
        public string TransformText()
        {
            using (var reader = new StreamReader(typeof(NugetConfig).Assembly.GetManifestResourceStream("RalneRa.NuGet.NugetConfig.xml")))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
