/*
 * Defines board kinds with fixed numeric values and the Monday client contract, where each
 * operation has an async form taking a cancellation token and a synchronous twin, and typed forms
 * take a subKey.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data.Monday;

public enum BoardKind
{
    Public = 0,
    Private = 1,
    Share = 2
}

public interface IMondayClient
{
    Task<string> QueryAsync(string query, CancellationToken cancellationToken);
    Task<T> QueryAsync<T>(string query, string subKey, CancellationToken cancellationToken);
    Task<IEnumerable<T>> QueryMultipleAsync<T>(string query, string subKey, CancellationToken cancellationToken);
    Task RunAsync(string command, CancellationToken cancellationToken);

    string Query(string query);
    T Query<T>(string query, string subKey);
    IEnumerable<T> QueryMultiple<T>(string query, string subKey);
    void Run(string command);
}
