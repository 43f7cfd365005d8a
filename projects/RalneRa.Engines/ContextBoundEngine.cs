using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public class ContextBoundEngine : EngineWrapperBase
    {
        private readonly IDataContext context;

        public ContextBoundEngine(IEngine innerEngine, IDataContext context) : base(innerEngine)
        {
            this.context = context;
        }

        public async Task BindAsync(CancellationToken cancellationToken)
        {
            await context.EnsureInitializedAsync(cancellationToken);
            foreach (var table in context.Tables)
                await AddTableAsync(table, cancellationToken);
            foreach (var variable in context.Variables)
                SetVariable(variable);
        }
    }
}
