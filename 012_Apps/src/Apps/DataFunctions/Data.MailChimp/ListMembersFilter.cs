/*
 * Holds the criteria for querying the members of one list. ListId is set once through the
 * constructor, and every other criterion can be set afterwards. Status is not nullable, so it
 * always carries a value.
 */
using MailChimp.Net.Models;
using System;

namespace RalneRa.Data.MailChimp
{
    public class ListMembersFilter
    {
        public string ListId { get; }

        public int? SegmentId { get; set; }

        public Status Status { get; set; }

        public DateTime? SinceOpt { get; set; }

        public DateTime? BeforeOpt { get; set; }

        public DateTime? SinceChanged { get; set; }

        public DateTime? BeforeChanged { get; set; }

        public string InterestCategoryId { get; set; }

        public string[] InterestIds { get; set; }

        public InterestMatch? InterestMatch { get; set; }

        public bool VipOnly { get; set; }

        public bool SinceLastCampaign { get; set; }

        public DateTime? UnsubscribedSince { get; set; }

        public ListMembersFilter(string listId)
        {
            ListId = listId;
        }
    }
}
