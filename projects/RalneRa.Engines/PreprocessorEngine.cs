using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public class PreprocessorEngine : EngineWrapperBase
    {
        private readonly Func<ITabular, string, bool, Task> writeAsync;

        public PreprocessorEngine(IEngine innerEngine, Func<ITabular, string, bool, Task> writeAsync) : base(innerEngine)
        {
            this.writeAsync = writeAsync;
        }

        public override async Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken)
        {
            var parseResult = SQLPreprocessor.Parse(query);
            var error = parseResult.Errors.FirstOrDefault();
            if (error != null)
                throw new ArgumentException($"{error.Message} (position {error.Segment.Position})");

            var variables = Variables.ToDictionary(v => v.Name, v => v.Value);
            ITabular result = null, preferredResult = null;
            foreach (var block in parseResult.Blocks)
            {
                var sql = block.Resolve(variables);
                if (string.IsNullOrWhiteSpace(sql))
                    continue;

                result = await InnerEngine.ExecuteAsync(sql, cancellationToken);
                if (block.OutputName != null)
                    await writeAsync(result, block.OutputName, block.Overwrite);
                if (block.IsPreferred)
                    preferredResult = result;
            }
            return preferredResult ?? result;
        }
    }
}
