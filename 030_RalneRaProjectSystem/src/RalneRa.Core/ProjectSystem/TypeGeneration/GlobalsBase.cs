/*
 * Base for globals objects: it holds a data context and a Unity container from its constructor and
 * exposes them through Resolve for services and WriteAsync for output.
 */
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;
using Unity;

namespace RalneRa.ProjectSystem.TypeGeneration
{
    public abstract class GlobalsBase
    {
        private readonly IUnityContainer container;
        private readonly IDataContext dataContext;

        public GlobalsBase(IDataContext context, IUnityContainer container)
        {
            this.dataContext = context;
            this.container = container;
        }

        public T Resolve<T>()
        {
            return container.Resolve<T>();
        }

        /// <summary>
        /// Each argument goes unchanged to the data context, and overwrite stays false unless
        /// asked.
        /// </summary>
        public Task WriteAsync(object value, string outputName, bool overwrite = false, CancellationToken cancellationToken = default)
        {
            return dataContext.WriteAsync(value, outputName, overwrite, cancellationToken);
        }
    }
}
