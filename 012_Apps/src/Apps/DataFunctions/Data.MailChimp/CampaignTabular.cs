/*
 * Presents Mailchimp campaigns as a table by overriding hooks of MailChimpTabular<Campaign>, with
 * Id as the key column. Adding, updating and deleting a row are forwarded to Manager.Campaigns
 * along with the caller's field dictionary. Reading has two paths: GetData makes one request,
 * while GetDataAsync fetches pages of 100 through MailchimpPagingHelper and reports progress. Only
 * fields under campaigns.settings. are editable.
 */
using MailChimp.Net.Core;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;
using RalneRa.Apps.Contract;
using RalneRa.Data;
using RalneRa.Tools;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RalneRa.Data.MailChimp
{
    public class CampaignTabular : MailChimpTabular<Campaign>
    {
        public override string RootSegmentName => "campaigns";

        public override string Name => "Campaigns";

        public CampaignTabular(IMailChimpManager mailChimpManager)
            : base(mailChimpManager)
        {
        }

        protected override Campaign CreateNewItem(int index)
        {
            return new Campaign();
        }

        public override string IdColumnName => nameof(Campaign.Id);

        protected override Task<Campaign> DoUpdateItemAsync(string id, Dictionary<string, object> updateData, CancellationToken cancellationToken)
        {
            return Manager.Campaigns.UpdateAsync(id, updateData, cancellationToken);
        }

        protected override Task DoDeleteItemAsync(string id, CancellationToken cancellationToken)
        {
            return Manager.Campaigns.DeleteAsync(id, cancellationToken);
        }

        protected override Task<Campaign> DoAddItemAsync(Dictionary<string, object> updateData, CancellationToken cancellationToken)
        {
            return Manager.Campaigns.AddAsync(updateData, cancellationToken);
        }

        protected override IEnumerable<Campaign> GetData()
        {
            ICampaignLogic campaigns = Manager.Campaigns;
            CampaignRequest campaignRequest = new CampaignRequest();
            // Both read paths pass FieldsToInclude, so only the selected columns are requested.
            campaignRequest.FieldsToInclude = FieldsToInclude;
            // No Limit or Offset is set here, so this is a single GetAll call rather than the
            // paged loop used by GetDataAsync.
            return campaigns.GetAll(campaignRequest);
        }

        protected override bool IsReadonly(FieldMap field)
        {
            // For example, "campaigns.settings.title" is writable, while "campaigns.id" and
            // "campaigns.settings" (no trailing dot) stay read-only.
            if (field.NamePath.StartsWith("campaigns.settings."))
            {
                return false;
            }
            return true;
        }

        protected override Task<IEnumerable<Campaign>> GetDataAsync(IProgressObserver progressObserver)
        {
            CampaignRequest campaignRequest = new CampaignRequest();
            campaignRequest.FieldsToInclude = FieldsToInclude;
            // Limit is the page size, and the helper keeps paging while a full page comes back.
            // For example, pages of 100, 100 and 37 give 237 campaigns over three requests.
            campaignRequest.Limit = 100;
            // The lambda ignores its own observer argument and takes the cancellation token from
            // the captured progressObserver.
            return MailchimpPagingHelper.ReadAllPagesAsync(campaignRequest, (CampaignRequest r, IProgressObserver o) => Manager.Campaigns.GetAllAsync(r, progressObserver.CancellationToken), progressObserver);
        }
    }
}
