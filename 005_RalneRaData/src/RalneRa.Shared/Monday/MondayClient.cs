/*
 * Declares the channel that sends a query string and returns the response text, synchronously or
 * async.
 */
#nullable enable
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data.Monday;

public interface IMondayClientChannel
{
    string Query(string query);
    Task<string> QueryAsync(string query, CancellationToken cancellationToken);
}
