/*
 * Carries an account id and account name together; the constructor sets both, but their public
 * setters let callers change them later.
 */
namespace RalneRa.Connectors.UI.VM
{
    public class ApiKeyResult
    {
        public ApiKeyResult(string accountId, string accountName)
        {
            AccountId = accountId;
            AccountName = accountName;
        }

        public string AccountId { get; set; }
        public string AccountName { get; set; }
    }
}
