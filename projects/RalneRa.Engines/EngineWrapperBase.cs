using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    public abstract class EngineWrapperBase : IEngineWrapper
    {
        protected EngineWrapperBase(IEngine innerEngine)
        {
            InnerEngine = innerEngine;
        }

        public IEngine InnerEngine { get; }

        public string DisplayName => InnerEngine.DisplayName;

        public DbConnection Connection => InnerEngine.Connection;

        public bool IsConnected => InnerEngine.IsConnected;

        public event EventHandler Disconnected
        {
            add => InnerEngine.Disconnected += value;
            remove => InnerEngine.Disconnected -= value;
        }

        public bool IncludeHiddenColumns
        {
            get => InnerEngine.IncludeHiddenColumns;
            set => InnerEngine.IncludeHiddenColumns = value;
        }

        public Dictionary<string, ITabular> Tables => InnerEngine.Tables;

        public IReadOnlyCollection<IVariable> Variables => InnerEngine.Variables;

        public virtual Task ConnectAsync(CancellationToken cancellationToken) => InnerEngine.ConnectAsync(cancellationToken);

        public virtual void Disconnect() => InnerEngine.Disconnect();

        public virtual Task AddTableAsync(ITabular data, CancellationToken cancellationToken) => InnerEngine.AddTableAsync(data, cancellationToken);

        public virtual Task RemoveTableAsync(string name, CancellationToken cancellationToken) => InnerEngine.RemoveTableAsync(name, cancellationToken);

        public IVariable GetVariable(string name) => InnerEngine.GetVariable(name);

        public void SetVariable(IVariable variable) => InnerEngine.SetVariable(variable);

        public void RemoveVariable(string variableName) => InnerEngine.RemoveVariable(variableName);

        public virtual Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken) => InnerEngine.ExecuteAsync(query, cancellationToken);

        public virtual void Dispose() => InnerEngine.Dispose();
    }
}
