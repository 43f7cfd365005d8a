/*
 * Declares a connection that signs in by API key or OAuth login and carries an account identity
 * set through Initialize.
 */
#nullable enable

using RalneRa.Data;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Connectors.UI.VM;

public interface IApiKeyConnection : IConnection
{
	string AccountId { get; }
	string AccountName { get; }


	void Initialize(string accountId, string accountName);

	IConnectionCredentials ApiKeyToCredentials(string apiKey);
	/// <summary>
	/// Checks the credentials asynchronously, observing the cancellation token, and reports the
	/// outcome as an ApiKeyResult.
	/// </summary>
	Task<ApiKeyResult> EvalCredentialsAsync(IConnectionCredentials credentials, CancellationToken cancellationToken);
	Task<IConnectionCredentials> OAuthLoginAsync(CancellationToken token);
}
