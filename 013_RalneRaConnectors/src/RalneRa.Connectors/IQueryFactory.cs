/*
 * Defines a query that carries a catalog id and can copy itself.
 */
namespace RalneRa.Connectors
{
    public interface IQueryDefinition
    {
        string CatalogId { get; }
        IQueryDefinition Clone();
    }
}
