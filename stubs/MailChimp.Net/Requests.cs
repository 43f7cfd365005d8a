// Stand-in for MailChimp.Net (not served): the query requests. A Limit of 0 asks for all items from Offset on.
namespace MailChimp.Net.Core
{
    public class QueryableBaseRequest
    {
        public int Limit { get; set; }
        public int Offset { get; set; }
        public string FieldsToInclude { get; set; }
    }

    public class CampaignRequest : QueryableBaseRequest
    {
    }

    public class ListRequest : QueryableBaseRequest
    {
    }

    public class MemberRequest : QueryableBaseRequest
    {
        public Models.Status Status { get; set; }
        public string SinceTimestamp { get; set; }
        public string BeforeTimestamp { get; set; }
        public string SinceLastChanged { get; set; }
        public string BeforeLastChanged { get; set; }
        public bool VipOnly { get; set; }
        public string InterestCategoryId { get; set; }
        public string InterestMatch { get; set; }
        public string InterestIds { get; set; }
        public bool? SinceLastCampaign { get; set; }
        public string UnsubscribedSince { get; set; }
    }
}
