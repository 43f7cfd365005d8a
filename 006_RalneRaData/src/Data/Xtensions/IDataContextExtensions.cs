using RalneRa.Tools;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data
{
    public static class IDataContextExtensions
    {
        public static Task WriteAsync(this IDataContext context, object data, string outputName, bool overwrite, CancellationToken cancellationToken)
        {
            return context.WriteAsync(data as ITabular ?? TabularBuilder.Instance.From(data), outputName, overwrite, cancellationToken);
        }

        /// <summary>
        /// Gets variable by name, or throws an exception if not found.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IVariable GetVariable(this IDataContext context, string name)
        {
            return context.TryGetVariable(name).Reduce(() => throw new ArgumentException($"Variable {name} not found in context!"));
        }

        public static Option<IVariable> TryGetVariable(this IDataContext context, string name)
        {
            return context.Variables.Where(v => v.Name == name).LastOptional();
        }

        public static Option<ITabular> GetTableOptional(this IDataContext context, string name)
        {
            return context.Tables.Where(t => t.Name == name).LastOptional();
        }

        /// <summary>
        /// Gets table by name, or throws an exception if not found.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ITabular GetTable(this IDataContext context, string name)
        {
            return context.GetTableOptional(name).Reduce(() => throw new ArgumentException($"Table {name} not found in context!"));
        }

        /// <summary>
        /// Iterates over all tables and variables in the context and saves changes for each one of them. 
        /// </summary>
        /// <param name="dataContext"></param>
        public static void SaveChanges(this IDataContext dataContext)
        {
            foreach (var table in dataContext.Tables.Where(t=>t.Diff.HasChanges()))
            {
                table.SaveChanges();
            }

            dataContext.Variables.ForEach(v => v.Save());
        }

        /// <summary>
        /// Iterates over all tables and variables in the context and saves changes for each one of them. 
        /// </summary>
        /// <param name="dataContext"></param>
        public static async Task SaveChangesAsync(this IDataContext dataContext, CancellationToken cancellationToken)
        {
            foreach (var table in dataContext.Tables.Where(t=>t.Diff.HasChanges()))
            {
                await table.SaveChangesAsync(new CancellationProgressObserver(cancellationToken));
            }

            dataContext.Variables.ForEach(v => v.Save());
        }
    }
}
