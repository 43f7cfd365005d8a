/*
 * Holds JSON-mapped shapes for updates and workspaces, an immutable latitude/longitude pair, and
 * string constants for column type names and reserved column names. SuggestLikelyTypeName maps a
 * CLR type to one of the type-name constants, which callers can check against
 * MondayColumnTypes.All. The reserved names are exposed the same way through
 * ReservedMondayColumnNames.All.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalneRa.Tools;


namespace RalneRa.Data.Monday
{
    public class Update
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "text_body")]
        public string Body { get; set; }

        [JsonProperty(PropertyName = "assets")]
        public List<Asset> Assets { get; set; }

        /// <summary>
        /// Because this is a non-nullable DateTime, a JSON object without created_at leaves it at
        /// default(DateTime) rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public DateTime CreatedAt { get; set; }
    }

    public class Workspace
    {
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "kind")]
        public string Kind { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }
    
    public class GeoCoordinates
    {
        /// <summary>
        /// The coordinates are stored exactly as given, with no range check, and the get-only
        /// properties keep the pair fixed after construction.
        /// </summary>
        public GeoCoordinates(double lat, double lon)
        {
            this.Lat = lat;
            this.Lon = lon;
        }

        public double Lat { get; }
        public double Lon { get; }
    }

    public class MondayColumnTypes
    {
        /// <summary>
        /// DateTime and bool, each with its nullable form, are tested before IsNumeric, so they map
        /// to Date or Checkbox first; for example, typeof(bool?) returns "checkbox", while a type
        /// that no test matches returns "text".
        /// </summary>
        public static string SuggestLikelyTypeName(Type t)
        {

            if(t == typeof(DateTime) || t == typeof(DateTime?))
            {
                return Date;
            }
            if (t == typeof(bool) || t == typeof(bool?))
            {
                return Checkbox;
            }
            if(t.IsNumeric())
            {
                return Numeric;
            }

            return Text;
        }

        public const string Text = "text";
        public const string Dropdown = "dropdown";
        public const string Tags = "tags";
        public const string LongText = "long_text";
        public const string Numeric = "numbers";
        public const string Rating = "rating";
        public const string Status = "status";
        public const string Phone = "phone";
        public const string People = "people";
        public const string Email = "email";
        public const string Link = "link";
        public const string Hour = "hour";
        public const string Location = "location";
        public const string Date = "date";
        public const string Checkbox = "checkbox";

        /// <summary>
        /// Each access builds a new array of thirteen names; Tags and People are not among them.
        /// </summary>
        public static IEnumerable<string> All => new[]
        {
            Text,
            Dropdown,
            LongText,
            Numeric,
            Rating,
            Status,
            Phone,
            Email,
            Date,
            Checkbox,
            Hour,
            Link,
            Location
        };
    }

    public class ReservedMondayColumnNames
    { 
        public const string IdColName = "_id";
        public const string GroupColName = "_group"; 
        public const string NameColName = "_name";

        /// <summary>
        /// Each access builds a new array of the three names, all of which begin with an
        /// underscore.
        /// </summary>
        public static IEnumerable<string> All => new[] { IdColName, GroupColName, NameColName };
    }
}
