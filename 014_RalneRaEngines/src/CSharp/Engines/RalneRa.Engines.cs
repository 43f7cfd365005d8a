using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Data;

namespace RalneRa.Engines
{
    /// <summary>
    /// An object that wraps on another object that implements <see cref="IEngine"/>.
    /// Meant to extend the functionality of the wrapped engine.
    /// </summary>
    public interface IEngineWrapper : IEngine, IDisposable
    {
        /// <summary>
        /// Returns the wrapped inner engine. Used to get at the more database specific features of the inner engine.
        /// </summary>
        IEngine InnerEngine { get; }
    }
    public interface IEngine : IDisposable
    {
        /// <summary>
        /// The name of the connection as displayed in the UI.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the DbConnection that engine is using, can be used to manage the connection with RalneRa.Data.ITabular.
        /// You should avoid executing queries on the connection directly. External changes to the connection might breaks RalneRa (Unforeseen runtime errors).
        /// </summary>
        DbConnection Connection { get; }

        /// <summary>
        /// Gets value that indicates whether the connection proccess was successful and it's ready (connection is open) to get queries.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Dispatched after the connection is disconnected.
        /// </summary>
        event EventHandler Disconnected;

        Task ConnectAsync(CancellationToken cancellationToken);

        void Disconnect();

        /// <summary>
        /// Determines if system columns should be included in table data. <seealso cref="ITabular.IncludesHiddenColumns"/>  
        /// </summary>
        bool IncludeHiddenColumns { get; set; }

        /// <summary>
        /// A dictionary that maps temp tables that were created for this engine with <see cref="AddTableAsync(ITabular, CancellationToken)"/> to their respective names.
        /// </summary>
        Dictionary<string, ITabular> Tables { get; }

        /// <summary>
        /// Registers given data in this engine's Tables collection so that it can be used as a parameter to queries executed with <see cref="ExecuteAsync(string, CancellationToken)"/>.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task AddTableAsync(ITabular data, CancellationToken cancellationToken);

        Task RemoveTableAsync(string name, CancellationToken cancellationToken);

        /// <summary>
        /// Database specific named parameters e.g. @P1
        /// </summary>
        IReadOnlyCollection<IVariable> Variables { get; }

        IVariable GetVariable(string name);

        void SetVariable(IVariable variable);

        void RemoveVariable(string variableName);

        /// <summary>
        /// Executes the given query
        /// </summary>
        /// <param name="query">The query to execute</param>
        /// <param name="cancellationToken"></param>
        /// <returns>The results, see <see cref="ITabular"/></returns>
        Task<ITabular> ExecuteAsync(string query, CancellationToken cancellationToken);
    }

    public interface IEngineBuilder
    {
        /// <summary>
        /// Creates a new instance of the engine, that's connected and ready to get queries.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>An <see cref="IEngine"/></returns>
        Task<IEngine> BuildAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Sets a connection string to connect to a specific database. 
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        IEngineBuilder WithConnectionString(string connectionString);

        /// <summary>
        /// Sets the name of a connection string to connect to a specific database. It must be a valid connection string name.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        IEngineBuilder WithConnectionStringName(string connectionString);

        /// <summary>
        /// Determines if system columns should be included in table data. <seealso cref="ITabular.IncludesHiddenColumns"/>
        /// </summary>
        /// <param name="include"></param>
        /// <returns></returns>
        IEngineBuilder WithIncludeHiddenColumns(bool include);
    }
    public enum RoutineKind
    {
        None,
        /// <summary>
        ///  A function which is a defined code module that performs actions, returns results, and can be called in queries. For example MySQL functions and PostgreSQL routines.
        /// </summary>
        Function,
        /// <summary>
        /// A stored procedure in MSSQL and a subprogram in Oracle. In PostgreSQL both stored procedures and functions are called PL/pgSQL. In MySQL both stored procedures and functions are called routines.
        /// </summary>
        Command,
        Trigger = Command,
        /// <summary>
        /// Declared using view definition objects. They can be called by name in queries using the same syntax used for tables.
        /// </summary>
        Query
    }
    [Flags]
    public enum QuoteMethod
    {
        None = 0b00000000,
        Backticks = 0b00000001,
        DoubleQuotes = 0b00000010,
        Brackets = 0b00000100,
        Square = Brackets,
        Parenthesees = 0b00001000,
    }
}
