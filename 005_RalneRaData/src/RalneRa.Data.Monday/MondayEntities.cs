/*
 * Plain data classes that Newtonsoft.Json fills from API replies, each property bound to a
 * snake_case JSON key through JsonProperty, so a C# property can be renamed freely but changing
 * the string breaks the mapping. Board types build on each other by inheritance, BoardBasic, then
 * BoardWithMetadata, then BoardFull, so a reply with more fields maps onto the deeper type. Keys
 * missing from a reply leave a property at its default, null or zero, instead of failing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalneRa.Data.Monday
{
    public class Account
    {
        /// <summary>
        /// Declared long: Newtonsoft also converts a numeric JSON string such as "123" into it,
        /// while a non-numeric id makes the whole deserialization throw.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("show_timeline_weekends")]
        public bool ShowTimelineWeekends { get; set; }

        [JsonProperty("tier")]
        public string Tier { get; set; }

        [JsonProperty("slug")]
        public string Slug { get; set; }

        [JsonProperty("plan")]
        public Plan Plan { get; set; }
    }

    public class Plan
    {
        [JsonProperty("period")]
        public string Period { get; set; }
    }

    public class Asset
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "public_url")]
        public string Url { get; set; }
    }

    public class BoardBasic
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }

    public class BoardColumn
    {
        /// <summary>
        /// Column ids are strings, unlike the long board and item ids, so they are never converted
        /// to numbers.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        
        /// <summary>
        /// Kept as the raw settings text under a differently named property; any JSON structure
        /// inside it needs a second deserialization step.
        /// </summary>
        [JsonProperty(PropertyName = "settings_str")]
        public string Settings { get; set; }
        
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Inherits id and name from BoardBasic and columns, groups and workspace from
    /// BoardWithMetadata, adding only the item list.
    /// </summary>
    public class BoardFull : BoardWithMetadata
    { 
        [JsonProperty(PropertyName = "items")]
        public IList<Item> Items { get; set; }

    }

    public class BoardWithMetadata : BoardBasic
    {
        [JsonProperty(PropertyName = "columns")]
        public IList<BoardColumn> Columns { get; set; }

        [JsonProperty(PropertyName = "groups")]
        public IList<ItemGroup> Groups { get; set; }

        [JsonProperty("workspace")]
        public Workspace Workspace { get; set; }
    }

    public class MondayColor
    {
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("border")]
        public string Border { get; set; }
    }

    public class ColorsColumnSettings
    {
        [JsonProperty(PropertyName = "done_colors")]
        public IEnumerable<int> DoneColors { get; set; }


        [JsonProperty(PropertyName = "color_mapping")]
        public Dictionary<string, int> ColorMapping { get; set; }


        /// <summary>
        /// JSON object keys are always strings; Newtonsoft converts them to int here, so a key "1"
        /// becomes 1 and a non-numeric key makes deserialization throw.
        /// </summary>
        [JsonProperty(PropertyName = "labels")]
        public Dictionary<int, string> Labels { get; set; }


        [JsonProperty(PropertyName = "labels_positions_v2")]
        public Dictionary<string, int> LabelPositions { get; set; }

        [JsonProperty(PropertyName = "labels_colors")]
        public Dictionary<int, MondayColor> LabelColors { get; set; }
    }

    public class Item
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "group")]
        public ItemGroup Group { get; set; }

        [JsonProperty(PropertyName = "column_values")]
        public List<ItemColumnValue> ItemColumnValues { get; set; }

    }

    public class ItemColumnValue
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "value")]
        public object Value { get; set; }
    }

    /// <summary>
    /// Not derived from Item: it repeats Item's four properties and adds assets and updates, so
    /// code written against Item does not accept it.
    /// </summary>
    public class ItemFull
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "group")]
        public ItemGroup Group { get; set; }

        [JsonProperty(PropertyName = "column_values")]
        public List<ItemColumnValue> ItemColumnValues { get; set; }


        [JsonProperty(PropertyName = "assets")]
        public List<Asset> Assets { get; set; }


        [JsonProperty(PropertyName = "updates")]
        public List<Update> Updates { get; set; }

    }

    public class ItemGroup
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }

        /// <summary>
        /// Declared double, so a fractional position maps without loss, and a missing one reads as
        /// 0.
        /// </summary>
        [JsonProperty(PropertyName = "position")]
        public double Position { get; set; }
    }

    public class PersonOrTeamInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
