/*
 * Base for fluent builders that produce an engine of type T. A caller sets a connection string
 * either directly or by name. A name is looked up in the ConnectionStringsDictionary under the
 * subclass's ConnectionStringGroup. The caller may set the hidden-columns flag, then calls
 * BuildAsync, which hands the string to the credentials resolution strategy with TryConnectAsync
 * as the factory. The explicit IEngineBuilder members forward to the typed ones, so both surfaces
 * change the same state.
 */
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;

namespace RalneRa.Engines
{
    public abstract class EngineBuilderBase<T> : IEngineBuilder where T : IEngine
    {
        private readonly ConnectionStringsDictionary connectionStrings;
        private readonly ICredentialsResolutionStrategy credentialsResolutionStrategy;

        protected bool IncludeHiddenColumns { get; private set; }

        private string connectionString;

        protected abstract string ConnectionStringGroup { get; }

        /// <summary>
        /// Throwing here tells the strategy that an attempt failed; for a templated string this
        /// leads to a credentials prompt.
        /// </summary>
        protected abstract Task<T> TryConnectAsync(string connectionString, CancellationToken cancellationToken);

        public EngineBuilderBase(ConnectionStringsDictionary connectionStrings, ICredentialsResolutionStrategy credentialsResolutionStrategy)
        {
            this.connectionStrings = connectionStrings;
            this.credentialsResolutionStrategy = credentialsResolutionStrategy;
        }

        /// <summary>
        /// WithConnectionString and WithConnectionStringName write the same field, so whichever is
        /// called last wins.
        /// </summary>
        public virtual EngineBuilderBase<T> WithConnectionString(string connectionString)
        {
            this.connectionString = connectionString;
            return this;
        }

        public virtual EngineBuilderBase<T> WithConnectionStringName(string connectionStringName)
        {
            // An unknown name throws ArgumentException here rather than at build time, because
            // returnNullIfNotFound keeps its default of false.
            this.connectionString = connectionStrings.GetConnectionString(ConnectionStringGroup, connectionStringName);
            return this;
        }

        public EngineBuilderBase<T> WithIncludeHiddenColumns(bool include)
        {
            this.IncludeHiddenColumns = include;
            return this;
        }

        public Task<T> BuildAsync(CancellationToken cancellationToken = default)
        {
            // A null or empty string is rejected before any credentials lookup or prompt.
            if (string.IsNullOrEmpty(connectionString))
                throw new System.ArgumentException("Connection string is not set");

            // The lambda captures cancellationToken so that each connection attempt made by the
            // strategy receives it.
            return credentialsResolutionStrategy.ResolveAsync(cs => TryConnectAsync(cs, cancellationToken), connectionString, cancellationToken);
        }

        IEngineBuilder IEngineBuilder.WithConnectionString(string connectionString)
        {
            return this.WithConnectionString(connectionString);
        }

        IEngineBuilder IEngineBuilder.WithConnectionStringName(string connectionString)
        {
            return this.WithConnectionStringName(connectionString);
        }

        IEngineBuilder IEngineBuilder.WithIncludeHiddenColumns(bool include)
        {
            return this.WithIncludeHiddenColumns(include);
        }

        async Task<IEngine> IEngineBuilder.BuildAsync(CancellationToken cancellationToken)
        {
            // Awaiting turns Task<T> into Task<IEngine>, since Task<T> cannot be returned as
            // Task<IEngine> directly.
            return await this.BuildAsync(cancellationToken);
        }
    }
}
