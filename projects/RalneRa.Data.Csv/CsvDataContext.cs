using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;

namespace RalneRa.Data.CSV
{
    /// <summary>
    /// The CSV files of a folder as a data context: one table for each file, named after it, whose header row names the columns.
    /// A column is typed by its values: whole numbers, numbers, booleans or dates where all its non-empty cells read as such, else text.
    /// </summary>
    public class CsvDataContext : DynamicDataContext
    {
        private static readonly (Type type, Func<string, object> parse)[] ColumnTypes =
        {
            (typeof(long?), s => long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : (object)null),
            (typeof(double?), s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : (object)null),
            (typeof(bool?), s => bool.TryParse(s, out var v) ? v : (object)null),
            (typeof(DateTime?), s => DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var v) ? v : (object)null),
            (typeof(string), s => s),
        };

        private readonly string folderPath;

        public CsvDataContext(string folderPath)
        {
            this.folderPath = folderPath;
        }

        public override string Name => Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

        protected override Task<IReadOnlyCollection<ITabular>> CreateTablesAsync(CancellationToken cancellationToken) =>
            Task.FromResult<IReadOnlyCollection<ITabular>>(Directory.GetFiles(folderPath, "*.csv").OrderBy(f => f).Select(ReadTable).ToList());

        private static ITabular ReadTable(string path)
        {
            using var reader = new StreamReader(path);
            using var csv = new CsvReader(reader, CultureInfo.InvariantCulture);
            csv.Read();
            csv.ReadHeader();
            var header = csv.HeaderRecord;
            var rows = new List<string[]>();
            while (csv.Read())
                rows.Add(header.Select((_, i) => csv.TryGetField<string>(i, out var cell) ? cell : null).ToArray());

            var types = header.Select((_, c) => ColumnTypes.First(t => rows.All(r => string.IsNullOrEmpty(r[c]) || t.parse(r[c]) != null))).ToArray();
            var data = new object[rows.Count, header.Length];
            for (var r = 0; r < rows.Count; r++)
                for (var c = 0; c < header.Length; c++)
                    data[r, c] = string.IsNullOrEmpty(rows[r][c]) ? null : types[c].parse(rows[r][c]);
            return TabularBuilder.Instance.From2dArray(data, header.Select((h, c) => (h, types[c].type)).ToDictionary(x => x.h, x => x.type),
                Path.GetFileNameWithoutExtension(path));
        }
    }
}
