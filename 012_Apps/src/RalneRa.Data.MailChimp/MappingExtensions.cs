/*
 * Builds flat field maps for MailChimp.Net model types by reflection. Each map pairs a dotted JSON
 * name path, starting with a root segment, with the chain of CLR properties that reaches the
 * value. Maps are cached per type, and the maps for members, campaigns and lists are built when
 * FieldMap is first used. The extension methods narrow a map by JSON name prefixes or by exact
 * property paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MailChimp.Net.Models;
using Newtonsoft.Json;

namespace RalneRa.Data.MailChimp
{
	public static class MappingExtensions
	{
		public static IEnumerable<FieldMap> FilterByExpression(this IEnumerable<FieldMap> mappings, string filterExpr)
		{
			if (string.IsNullOrEmpty(filterExpr))
				return mappings;

			// Entries are trimmed, and each one matches its own path or anything beneath it, so
			// "campaigns.settings" takes "campaigns.settings.title" but not
			// "campaigns.settings_x"; Distinct drops maps picked by overlapping entries.
			return filterExpr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(x => x.Trim())
				.SelectMany(e => mappings.Where(m => m.NamePath == e || m.NamePath.StartsWith(e + ".")))
				.Distinct();
		}

		public static IEnumerable<FieldMap> FilterByColumnNames(this IEnumerable<FieldMap> mappings, string[] columnNames)
		{
			// Output follows the column order, unknown names are dropped, and SingleOrDefault
			// throws if two maps share a path.
			return columnNames.Select(e => mappings.SingleOrDefault(m => m.PropertyPath == e)).Where(x => x != null);
		}

	}

	public class FieldMap
	{
		/// <summary>
		/// Declared before the map properties so that it exists when their static initializers run
		/// in textual order.
		/// </summary>
		private static Dictionary<Type, IEnumerable<FieldMap>> dict = new Dictionary<Type, IEnumerable<FieldMap>>();

		public static IEnumerable<FieldMap> MemberMap { get; } = Map("members", typeof(Member));
		public static IEnumerable<FieldMap> CampaignMap { get; } = Map("campaigns", typeof(Campaign));
		public static IEnumerable<FieldMap> AudienceMap { get; } = Map("lists", typeof(List));

		public static IEnumerable<FieldMap> Map(string rootSegmentName, Type type)
		{
			// The cache is keyed by type alone, so a later call with another root name returns the
			// paths built with the first one.
			if (dict.TryGetValue(type, out var fieldMaps))
				return fieldMaps;

			var mapBuilder = new List<FieldMap>();
			AddProperties(mapBuilder, type, new[] { rootSegmentName }, new List<PropertyInfo>());
			dict[type] = mapBuilder;
			return mapBuilder;
		}

		private static void AddProperties(List<FieldMap> map, Type type, IEnumerable<string> path, IEnumerable<PropertyInfo> propertyInfos)
		{
			var propInfos = type.GetProperties().Where(pi => pi.IsDefined(typeof(JsonPropertyAttribute)));
			foreach (var pi in propInfos)
			{
				var jsonPropAttr = pi.GetCustomAttribute<JsonPropertyAttribute>();
				var propName = jsonPropAttr.PropertyName;

				// Model types from the library's namespace, except enums, are walked into, so only
				// leaf values become entries.
				if (pi.PropertyType.Namespace == typeof(Campaign).Namespace && !pi.PropertyType.IsEnum)
				{
					AddProperties(map, pi.PropertyType, path.Append(propName), propertyInfos.Append(pi));
				}
				else
					map.Add(new FieldMap(path.Append(propName), propertyInfos.Append(pi)));
			}
		}

		public FieldMap(IEnumerable<string> nameSemgnets, IEnumerable<PropertyInfo> propertyPath)
		{
			NameSemgnets = nameSemgnets;
			PropertySegments = propertyPath;
		}

		public IEnumerable<string> NameSemgnets { get; }

		public string NamePath => string.Join(".", NameSemgnets);
		public IEnumerable<PropertyInfo> PropertySegments { get; }
		public string PropertyPath => string.Join(".", PropertySegments.Select(p => p.Name));

		public override string ToString()
		{
			return NamePath + " => " + PropertyPath;
		}
	}

}
