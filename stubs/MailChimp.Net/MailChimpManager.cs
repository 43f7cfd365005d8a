// Stand-in for MailChimp.Net's MailChimpManager (not served): instead of calling the MailChimp API it keeps audiences,
// their members and tags, and campaigns in memory and does what each call asks: adds (a member's id is the MD5 hash of
// its lowercase e-mail address, as MailChimp's subscriber hash), partial updates, deletes (a deleted member is archived,
// as MailChimp does), paging by Offset and Limit, and the member filters on status, opt-in and change dates and VIP.
// No call creates segments, so segment members are never found. Every answer is a copy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MailChimp.Net.Core;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;
using Newtonsoft.Json;

namespace MailChimp.Net
{
    public class MailChimpManager : IMailChimpManager
    {
        public MailChimpManager(string apiKey)
        {
            var lists = new ListLogic();
            Lists = lists;
            Members = new MemberLogic(lists);
            Campaigns = new CampaignLogic();
            ListSegments = new ListSegmentLogic(lists);
        }

        public ICampaignLogic Campaigns { get; }
        public IListLogic Lists { get; }
        public IMemberLogic Members { get; }
        public IListSegmentLogic ListSegments { get; }

        internal static string Now() => DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) + "+00:00";

        internal static string NewId() => Guid.NewGuid().ToString("n").Substring(0, 10);

        internal static T Copy<T>(T item) => JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item));

        internal static void Populate(object item, Dictionary<string, object> data) => JsonConvert.PopulateObject(JsonConvert.SerializeObject(data), item);

        internal static IEnumerable<T> Page<T>(IEnumerable<T> items, QueryableBaseRequest request) =>
            items.Skip(request?.Offset ?? 0).Take(request?.Limit > 0 ? request.Limit : int.MaxValue).Select(Copy).ToList();
    }

    internal class EntityLogic<T, TRequest> : IEntityLogic<T, TRequest> where TRequest : QueryableBaseRequest
    {
        private readonly Func<T> create;
        private readonly Func<T, string> getId;

        public EntityLogic(Func<T> create, Func<T, string> getId)
        {
            this.create = create;
            this.getId = getId;
        }

        public List<T> Items { get; } = new List<T>();

        public T Find(string id) => Items.FirstOrDefault(i => getId(i) == id) ?? throw new KeyNotFoundException($"Resource Not Found: {typeof(T).Name} {id}");

        public IEnumerable<T> GetAll(TRequest request) => MailChimpManager.Page(Items, request);

        public Task<IEnumerable<T>> GetAllAsync(TRequest request, CancellationToken cancellationToken = default) => Task.FromResult(GetAll(request));

        public Task<T> AddAsync(Dictionary<string, object> data, CancellationToken cancellationToken = default)
        {
            var item = create();
            MailChimpManager.Populate(item, data);
            Items.Add(item);
            return Task.FromResult(MailChimpManager.Copy(item));
        }

        public Task<T> UpdateAsync(string id, Dictionary<string, object> data, CancellationToken cancellationToken = default)
        {
            var item = Find(id);
            MailChimpManager.Populate(item, data);
            return Task.FromResult(MailChimpManager.Copy(item));
        }

        public virtual Task DeleteAsync(string id, CancellationToken cancellationToken = default)
        {
            Items.Remove(Find(id));
            return Task.CompletedTask;
        }
    }

    internal class CampaignLogic : EntityLogic<Campaign, CampaignRequest>, ICampaignLogic
    {
        public CampaignLogic() : base(() => new Campaign { Id = MailChimpManager.NewId(), Status = "save", CreateTime = MailChimpManager.Now() }, c => c.Id)
        {
        }
    }

    internal class ListLogic : EntityLogic<List, ListRequest>, IListLogic
    {
        public ListLogic() : base(() => new List { Id = MailChimpManager.NewId(), DateCreated = MailChimpManager.Now() }, l => l.Id)
        {
        }

        public Dictionary<string, List<Member>> Members { get; } = new Dictionary<string, List<Member>>();

        public List<Member> MembersOf(string listId)
        {
            Find(listId);
            return Members.TryGetValue(listId, out var members) ? members : Members[listId] = new List<Member>();
        }

        public override Task DeleteAsync(string id, CancellationToken cancellationToken = default)
        {
            Members.Remove(id);
            return base.DeleteAsync(id, cancellationToken);
        }
    }

    internal class MemberLogic : IMemberLogic
    {
        private readonly ListLogic lists;
        private readonly Dictionary<string, int> tagIds = new Dictionary<string, int>();

        public MemberLogic(ListLogic lists)
        {
            this.lists = lists;
        }

        private static string Hash(string email)
        {
            using var md5 = MD5.Create();
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(email.ToLowerInvariant())).Select(b => b.ToString("x2")));
        }

        private Member Find(string listId, string emailOrId) =>
            lists.MembersOf(listId).FirstOrDefault(m => m.Id == emailOrId || m.ContactId == emailOrId || m.Id == Hash(emailOrId))
            ?? throw new KeyNotFoundException($"Resource Not Found: member {emailOrId} of list {listId}");

        private static bool InRange(string value, string since, string before)
        {
            DateTime Parse(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            return (since == null || Parse(value) >= Parse(since)) && (before == null || Parse(value) < Parse(before));
        }

        public IEnumerable<Member> GetAll(string listId, MemberRequest request)
        {
            if (request.InterestCategoryId != null || request.InterestIds != null || request.SinceLastCampaign == true || request.UnsubscribedSince != null)
                throw new NotSupportedException("The MailChimp stand-in filters members by status, opt-in and change dates and VIP only");
            return MailChimpManager.Page(lists.MembersOf(listId)
                .Where(m => request.Status == Status.Undefined ? m.Status != Status.Archived : m.Status == request.Status)
                .Where(m => InRange(m.TimestampOpt, request.SinceTimestamp, request.BeforeTimestamp))
                .Where(m => InRange(m.LastChanged, request.SinceLastChanged, request.BeforeLastChanged))
                .Where(m => !request.VipOnly || m.Vip), request);
        }

        public Task<IEnumerable<Member>> GetAllAsync(string listId, MemberRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(GetAll(listId, request));

        public Task<Member> AddAsync(string listId, Dictionary<string, object> data, CancellationToken cancellationToken = default)
        {
            var members = lists.MembersOf(listId);
            var member = new Member();
            MailChimpManager.Populate(member, data);
            if (string.IsNullOrEmpty(member.EmailAddress) || member.Status == Status.Undefined)
                throw new ArgumentException("Invalid Resource: email_address and status are required");
            member.Id = Hash(member.EmailAddress);
            if (members.Any(m => m.Id == member.Id))
                throw new InvalidOperationException($"Member Exists: {member.EmailAddress} is already a list member");
            member.ContactId = Guid.NewGuid().ToString("n");
            member.ListId = listId;
            member.TimestampOpt = member.LastChanged = MailChimpManager.Now();
            member.Tags.Clear();
            members.Add(member);
            return Task.FromResult(MailChimpManager.Copy(member));
        }

        public Task<Member> UpdateAsync(string listId, string emailOrId, Dictionary<string, object> data, CancellationToken cancellationToken = default)
        {
            var member = Find(listId, emailOrId);
            MailChimpManager.Populate(member, data);
            member.Id = Hash(member.EmailAddress);
            member.LastChanged = MailChimpManager.Now();
            return Task.FromResult(MailChimpManager.Copy(member));
        }

        public Task DeleteAsync(string listId, string emailOrId, CancellationToken cancellationToken = default)
        {
            var member = Find(listId, emailOrId);
            member.Status = Status.Archived;
            member.LastChanged = MailChimpManager.Now();
            return Task.CompletedTask;
        }

        public Task AddTagsAsync(string listId, string emailOrId, Tags tags, CancellationToken cancellationToken = default)
        {
            var member = Find(listId, emailOrId);
            foreach (var tag in tags.MemberTags)
            {
                member.Tags.RemoveAll(t => t.Name == tag.Name);
                if (tag.Status == "active")
                {
                    var key = listId + "/" + tag.Name;
                    if (!tagIds.TryGetValue(key, out var id))
                        tagIds[key] = id = tagIds.Count + 1;
                    member.Tags.Add(new MemberTag { Id = id, Name = tag.Name });
                }
            }
            return Task.CompletedTask;
        }
    }

    internal class ListSegmentLogic : IListSegmentLogic
    {
        private readonly ListLogic lists;

        public ListSegmentLogic(ListLogic lists)
        {
            this.lists = lists;
        }

        public IEnumerable<Member> GetAllMembers(string listId, string segmentId, MemberRequest request)
        {
            lists.Find(listId);
            throw new KeyNotFoundException($"Resource Not Found: segment {segmentId} of list {listId}");
        }

        public Task<IEnumerable<Member>> GetAllMembersAsync(string listId, string segmentId, MemberRequest request, CancellationToken cancellationToken = default) =>
            Task.FromResult(GetAllMembers(listId, segmentId, request));
    }
}
