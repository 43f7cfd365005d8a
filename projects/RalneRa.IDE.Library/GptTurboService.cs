using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RalneRa.ProjectSystem;
using RalneRa.UI.Panes.CodeEditor;

namespace RalneRa.Services
{
    public interface IGptService
    {
        Task<string> GetCompletionAsync(IEnumerable<GPTMessage> messages);
    }

    /// <summary>Asks a chat-completion web service (gpt-3.5-turbo) for the answer to the prompt messages, with the API key of the settings.</summary>
    public class GptTurboService(GeneralSettings settings) : IGptService
    {
        public Uri BaseAddress { get; set; } = new Uri("https://api.openai.com/v1/");

        public async Task<string> GetCompletionAsync(IEnumerable<GPTMessage> messages)
        {
            var request = new JObject
            {
                ["model"] = "gpt-3.5-turbo",
                ["messages"] = new JArray(messages.Select(m => new JObject { ["role"] = m.Kind == GptMessageKinds.System ? "system" : "user", ["content"] = m.Text })),
            };
            using (var client = new HttpClient { BaseAddress = BaseAddress })
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", settings.GPT_API_Key);
                var response = await client.PostAsync("chat/completions", new StringContent(request.ToString(), Encoding.UTF8, "application/json"));
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException($"The GPT service refused the request ({(int)response.StatusCode}): {body}");
                return (string)JObject.Parse(body)["choices"][0]["message"]["content"];
            }
        }
    }
}
