/*
 * Holds one release for the updater's version list and downloads its Markdown release notes only
 * when first asked for. It then wraps them as an HTML page whose width and image sizes are capped
 * for the embedded browser.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Markdig;

namespace RalneRa.UI.Dialogs
{
    internal class VersionVM
    {
        private Task<string> releaseNotes;

        public string Version { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public string WhatsNew { get; set; }
        public string ReleaseNotesUrl { get; set; }

        public Task<string> ReleaseNotes
        {
            // The first read starts the download and caches the task, so later reads and repeated
            // selections share one request and its result, including a failed one.
            get { return releaseNotes ?? (releaseNotes = GetReleaseNotes());}
        }

        private async Task<string> GetReleaseNotes()
        {
            // An empty string tells the window to leave its browser page unchanged.
            if (string.IsNullOrEmpty(ReleaseNotesUrl))
                return "";

            var http = new HttpClient();
            var response = await http.GetAsync(new Uri(ReleaseNotesUrl));

            var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
            var markdown = Markdown.ToHtml(await response.Content.ReadAsStringAsync(), pipeline);

            int windowWidth = 1000;

            var fix = @"
<style>
    pre {{
        background-color:#f2f2f2;
        padding:5px;
        border: 1px solid LightGray;
    }}
</style>
<div style='width:{0}px;font-family:Cambria,Candara,Tahoma,Arial;' id='root'>
    {1}
</div>
<script src='http://code.jquery.com/jquery-latest.min.js' type ='text/javascript'></script>
<script>
    var windowWidth = {2};
    adjustImgSizes(windowWidth);

    function adjustImgSizes(maxWidth) {{
        $('img').each(function(){{
            this.width = this.width > maxWidth ? maxWidth : this.width;
        }});
    }}
</script>";
            // Placeholders 0 and 2 both receive 1000, the div width and the image width limit; the
            // doubled braces in the template come out as single literal CSS and JavaScript braces.
            markdown = String.Format(fix, windowWidth, markdown, windowWidth);

            return markdown;
        }

        public string DownloadUrl { get; set; }
        public VersionStatus Status { get; set; }

        public string ReleaseNotesUrlHtml { get; internal set; }
    }
}
