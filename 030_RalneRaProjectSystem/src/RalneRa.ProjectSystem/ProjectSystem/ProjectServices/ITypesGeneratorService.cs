/*
 * Asynchronously produces the strong types for a data context, and can be cancelled through the
 * token.
 */
using RalneRa.ProjectSystem.TypeGeneration;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.ProjectSystem.ProjectServices
{
    public interface ITypesGeneratorService
    {
        Task<ContextStrongTypes> GetContextStrongTypesAsync(CancellationToken cancellationToken);
    }
}
