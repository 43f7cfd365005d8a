/*
 * Holds a project's settings, which round-trip through indented JSON with enums written as names.
 * FromJsonString replaces every collection that is missing or null in the JSON with an empty one,
 * so callers need no null checks. ToJsonString writes the object back with the same shared
 * settings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RalneRa.Apps
{
	public class ProjectConfiguration
	{
		#region Static Members

		public const string ConfigFileName = "project.config";
		static JsonSerializerSettings serializerSettings;

		/// <summary>
		/// Builds the shared serializer settings once, before either conversion method first runs.
		/// </summary>
		static ProjectConfiguration() {
			serializerSettings = new JsonSerializerSettings()
			{
				Formatting = Formatting.Indented,
			};
			serializerSettings.Converters.Add(new StringEnumConverter());
		}


		public static ProjectConfiguration FromJsonString(string jsonString)
		{
			var result = JsonConvert.DeserializeObject<ProjectConfiguration>(jsonString, serializerSettings);
			// Without this step an explicit null in the JSON would replace the initialized
			// dictionary.
			result.ConnectionStrings = result.ConnectionStrings ?? new Engines.ConnectionStringsDictionary();
			result.Dependencies = result.Dependencies ?? new HashSet<string>();
			result.NativeReferences = result.NativeReferences ?? new HashSet<string>();
			result.References = result.References ?? new HashSet<string>();
			result.DataContextTypes = result.DataContextTypes ?? new HashSet<string>();
			return result;
		}

		public string ToJsonString() => JsonConvert.SerializeObject(this, serializerSettings);
		#endregion

		public string Name { get; set; }
		public string Version { get; set; }
		public string Tags { get; set; }
		public Uri IconUrl { get; set; }
		public string Description { get; set; }
		public string Summary { get; set; }
		public string Authors { get; set; }
		public Uri ProjectUrl { get; set; }

		/// <summary>
		/// Reads and writes the version as a dotted string such as "1.2.3", not as an object.
		/// </summary>
		[JsonConverter(typeof(VersionConverter))]
		public Version MinRuntimeVersion { get; set; }

		public HashSet<string> Dependencies { get; set; }
		public HashSet<string> References { get; set; }
		public HashSet<string> NativeReferences { get; set; }

		public Engines.ConnectionStringsDictionary ConnectionStrings { get; set; } = new Engines.ConnectionStringsDictionary();

		[JsonConverter(typeof(StringEnumConverter))]
		public Language Language { get; set; } = Language.CSharp;
		public AppLicensingInfo LicensingInfo { get; set; }

		public HashSet<string> DataContextTypes { get; set; }
	}
}
