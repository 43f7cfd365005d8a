/*
 * Builds a TabularMonday over a given board, passing the service and qualifyName through with null
 * as the last argument.
 */
#nullable disable
using RalneRa.Data.Monday.Filter;

namespace RalneRa.Data.Monday;

public static class MondayTabularBuilderExtensions
{
    public static TabularMonday FromMondayDotCom(MondayService service,
        BoardFull board, bool qualifyName)
    {
        return new TabularMonday(service, board, qualifyName, null);
    }

}
