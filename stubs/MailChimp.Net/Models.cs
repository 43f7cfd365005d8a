// Stand-in for MailChimp.Net (not served; the connector calls a variant of its API): the models of audiences (lists),
// their members, merge fields and tags, and campaigns, with the JSON names of the MailChimp v3 API.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MailChimp.Net.Models
{
    public enum Status
    {
        Undefined,
        Subscribed,
        Unsubscribed,
        Cleaned,
        Pending,
        Transactional,
        Archived
    }

    public class Member
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("email_address")] public string EmailAddress { get; set; }
        [JsonProperty("contact_id")] public string ContactId { get; set; }
        [JsonProperty("full_name")] public string FullName { get; set; }
        [JsonProperty("status")] public Status Status { get; set; }
        [JsonProperty("status_if_new")] public Status StatusIfNew { get; set; }
        [JsonProperty("merge_fields")] public Dictionary<string, object> MergeFields { get; set; } = new Dictionary<string, object>();
        [JsonProperty("vip")] public bool Vip { get; set; }
        [JsonProperty("list_id")] public string ListId { get; set; }
        [JsonProperty("timestamp_opt")] public string TimestampOpt { get; set; }
        [JsonProperty("last_changed")] public string LastChanged { get; set; }
        [JsonProperty("tags")] public List<MemberTag> Tags { get; set; } = new List<MemberTag>();
    }

    public class MemberTag
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonIgnore] public string Status { get; set; }
    }

    public class Tags
    {
        [JsonProperty("tags")] public List<Tag> MemberTags { get; set; } = new List<Tag>();
    }

    public class Tag
    {
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
    }

    public class MergeField
    {
        [JsonProperty("tag")] public string Tag { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("options")] public MergeFieldOptions Options { get; set; } = new MergeFieldOptions();
    }

    public class MergeFieldOptions
    {
        [JsonProperty("choices")] public string[] Choices { get; set; } = new string[0];
    }

    public class List
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("permission_reminder")] public string PermissionReminder { get; set; }
        [JsonProperty("date_created")] public string DateCreated { get; set; }
        [JsonProperty("stats")] public Stats Stats { get; set; } = new Stats();
    }

    public class Stats
    {
        [JsonProperty("member_count")] public int MemberCount { get; set; }
    }

    public class Campaign
    {
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("type")] public string Type { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
        [JsonProperty("create_time")] public string CreateTime { get; set; }
        [JsonProperty("settings")] public Setting Settings { get; set; } = new Setting();
    }

    public class Setting
    {
        [JsonProperty("subject_line")] public string SubjectLine { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("from_name")] public string FromName { get; set; }
        [JsonProperty("reply_to")] public string ReplyTo { get; set; }
    }
}
