using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;
using RalneRa.Data.Context;
using Unity;

namespace RalneRa.ProjectSystem.ProjectServices
{
    /// <summary>
    /// The project's data context in the IDE: the data context types named in project.config, created through the project's container.
    /// </summary>
    public class DataContextService : IDataContextService
    {
        private readonly IUnityContainer container;
        private readonly IProject project;
        private readonly IProjectAssemblyLoader assemblyLoader;
        private Task<IDataContext> contextTask;
        private string[] contextTypes;

        public DataContextService(IUnityContainer container, IProject project, IProjectAssemblyLoader assemblyLoader)
        {
            this.container = container;
            this.project = project;
            this.assemblyLoader = assemblyLoader;
        }

        public event EventHandler DataContextChanged;

        public event EventHandler SchemaChanged;

        public void Initialize()
        {
            contextTypes = project.Configuration.DataContextTypes.ToArray();
            project.ConfigurationChanged += Project_ConfigurationChanged;
        }

        private void Project_ConfigurationChanged(object sender, EventArgs e)
        {
            var newTypes = project.Configuration.DataContextTypes.ToArray();
            if (newTypes.SequenceEqual(contextTypes))
                return;
            contextTypes = newTypes;
            DisposeContext();
            DataContextChanged?.Invoke(this, EventArgs.Empty);
        }

        public Task<IDataContext> GetDataContextAsync(CancellationToken cancellationToken)
        {
            if (contextTask == null || contextTask.IsFaulted || contextTask.IsCanceled)
                contextTask = CreateDataContextAsync(contextTypes ?? project.Configuration.DataContextTypes.ToArray(), cancellationToken);
            return contextTask;
        }

        private async Task<IDataContext> CreateDataContextAsync(string[] types, CancellationToken cancellationToken)
        {
            var context = new ProjectDataContext(types, assemblyLoader, t => (IDataContext)container.Resolve(t));
            await context.EnsureInitializedAsync(cancellationToken);
            context.SchemaChanged += (s, e) => SchemaChanged?.Invoke(this, e);
            return context;
        }

        private void DisposeContext()
        {
            var task = contextTask;
            contextTask = null;
            task?.ContinueWith(t => (t.Result as IDisposable)?.Dispose(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public void Dispose()
        {
            project.ConfigurationChanged -= Project_ConfigurationChanged;
            DisposeContext();
        }
    }
}
