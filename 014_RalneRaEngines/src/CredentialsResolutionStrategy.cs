/*
 * Fills the credentials placeholder in a connection string before handing it to an engine factory.
 * The blocking and async paths follow the same flow. First they try credentials stored in the
 * vault under the template's credentials name. Then they keep prompting through the dialog service
 * until the factory returns without throwing. Strings without a placeholder reach the factory
 * unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RalneRa.Apps.Contract;
using RalneRa.Authentication;

namespace RalneRa.Engines
{
    public class CredentialsResolutionStrategy : ICredentialsResolutionStrategy
    {
        private readonly IDialogService dialogService;
        private readonly CredentialsVault vault;

        public CredentialsResolutionStrategy(IDialogService dialogService, CredentialsVault vault)
        {
            this.dialogService = dialogService;
            this.vault = vault;
        }

        public TEngine Resolve<TEngine>(Func<string, TEngine> engineFactory, string connectionString)
        {
            var template = new ConnectionStringTemplate(connectionString);

            // Each attempt writes into the one shared template before reading its connection
            // string, so every try overwrites the previous username and password.
            TEngine AttemptConnect(Credentials credentials)
            {
                template.SetCredentials(credentials.Username, credentials.Password);
                var engine = engineFactory(template.ConnectionString);
                return engine;
            }

            if (template.IsTemplated)
            {
                Exception error = null;
                // Stored credentials get one try; if the factory throws, the exception is kept so
                // the first prompt can show why.
                if (vault.TryGetCredentials(template.CredentialsName, out var credentials))
                {
                    try
                    {
                        return AttemptConnect(credentials);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                else
                    credentials = new Credentials();

                // The loop exits only by returning an engine; each failure feeds its message into
                // the next prompt, e.g. "Please enter your credentials for: X (message)",
                // prefilled with the last username.
                while (true)
                {
                    credentials = dialogService.PromptForCredentials(
                        $"Please enter your credentials for: {template.CredentialsName}" + (error == null ? "" : $" ({error.Message})"), credentials.Username);

                    try
                    {
                        var engine = AttemptConnect(credentials);
                        // Saving follows a successful factory call, so credentials that failed
                        // never reach the vault, and vault credentials that worked are not
                        // rewritten.
                        vault.SetCredentials(credentials, template.CredentialsName);
                        return engine;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
            }
            
            // Without a placeholder there is no lookup or prompt, and factory exceptions go
            // straight to the caller.
            return engineFactory(connectionString);
        }

        /// <summary>
        /// Mirrors Resolve, with each factory call awaited inside the try blocks so asynchronous
        /// failures are caught the same way; the prompt itself stays synchronous.
        /// </summary>
        public async Task<TEngine> ResolveAsync<TEngine>(Func<string, Task<TEngine>> engineFactory, string connectionString, CancellationToken cancellationToken)
        {
            var template = new ConnectionStringTemplate(connectionString);

            async Task<TEngine> AttemptConnect(Credentials credentials)
            {
                template.SetCredentials(credentials.Username, credentials.Password);
                var engine = await engineFactory(template.ConnectionString);
                return engine;
            }

            if (template.IsTemplated)
            {
                Exception error = null;
                if (vault.TryGetCredentials(template.CredentialsName, out var credentials))
                {
                    try
                    {
                        return await AttemptConnect(credentials);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
                else
                    credentials = new Credentials();

                while (true)
                {
                    credentials = dialogService.PromptForCredentials(
                        $"Please enter your credentials for: {template.CredentialsName}" + (error == null ? "" : $" ({error.Message})"), credentials.Username);

                    try
                    {
                        var engine = await AttemptConnect(credentials);
                        vault.SetCredentials(credentials, template.CredentialsName);
                        return engine;
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                }
            }

            return await engineFactory(connectionString);
        }
    }
}
