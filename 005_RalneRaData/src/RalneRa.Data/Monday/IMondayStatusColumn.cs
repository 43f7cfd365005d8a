/*
 * Exposes the color settings of a Monday status column.
 */
namespace RalneRa.Data.Monday;

public interface IMondayStatusColumn
{
    ColorsColumnSettings ColorSettings { get; }
}
