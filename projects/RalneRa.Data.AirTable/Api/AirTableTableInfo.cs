using System.Collections.Generic;

namespace RalneRa.Data.AirTable.Api
{
    /// <summary>A table of an AirTable base as the meta API describes it.</summary>
    public class AirTableTableInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string PrimaryFieldId { get; set; }
        public IList<FieldInfo> Fields { get; set; }
    }

    public class FieldInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public Options Options { get; set; }
    }

    /// <summary>The type-specific options of a field: number precision, linked table, formula or lookup result, select choices.</summary>
    public class Options
    {
        public int? Precision { get; set; }
        public string LinkedTableId { get; set; }
        public FieldInfo Result { get; set; }
        public IList<Choice> Choices { get; set; }
    }

    public class Choice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
    }
}
