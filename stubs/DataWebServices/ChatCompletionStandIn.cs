// Stand-in for a chat-completion web service (POST v1/chat/completions), which can't be reached here and has no language
// model behind it: the answer to the request's messages comes from the function the caller hands in, returned in the
// service's response shape (choices[0].message.content).
using System;
using System.Collections.Specialized;
using System.Net;
using Newtonsoft.Json.Linq;

namespace DataWebServices
{
    public sealed class ChatCompletionStandIn(Func<JArray, string> answer) : LoopbackService
    {
        protected override (HttpStatusCode status, JToken body) Handle(string method, string path, NameValueCollection query, string body)
        {
            if (method != "POST" || path.TrimEnd('/') != "/v1/chat/completions")
                return (HttpStatusCode.NotFound, new JObject { ["error"] = new JObject { ["message"] = $"Unknown request {method} {path}" } });
            var request = JObject.Parse(body);
            var message = new JObject { ["role"] = "assistant", ["content"] = answer((JArray)request["messages"]) };
            return (HttpStatusCode.OK, new JObject
            {
                ["object"] = "chat.completion",
                ["model"] = request["model"],
                ["choices"] = new JArray(new JObject { ["index"] = 0, ["message"] = message, ["finish_reason"] = "stop" }),
            });
        }
    }
}
