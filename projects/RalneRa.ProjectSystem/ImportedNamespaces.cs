// Namespaces the first commit's files import that hold none of the types they use.
namespace RalneRa.Data.Tools { }
namespace RalneRa.Data.Workbook { }
namespace RalneRa.Lang.CodeGeneration { }
namespace RalneRa.Lang.Mergeability { }
namespace RalneRa.Lang.Metadata { }
namespace RalneRa.Lang.Parsing.Common { }
namespace RalneRa.Lang.Parsing.TreeNodes.Terminals { }
namespace RalneRa.Lang.Transpiler { }
namespace RalneRa.ProjectSystem.ProjectServices.Notifications { }
namespace RalneRa.ProjectSystem.Scripting.SQLite { }
namespace RalneRa.ProjectSystem.UI { }
namespace RalneRa.Tools.SlaveRunner { }
namespace RalneRa.UI { }
namespace RalneRa.ProjectSystem.Tools.Excel { }
namespace RalneRa.Engines.Snowflake { }

namespace RalneRa.ProjectSystem.ProjectServices
{
    static class ColumnUtils
    {
    }
}
