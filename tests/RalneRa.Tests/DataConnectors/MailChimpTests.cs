using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MailChimp.Net;
using MailChimp.Net.Models;
using RalneRa.Data;
using RalneRa.Data.MailChimp;
using Xunit;

namespace RalneRa.Tests.DataConnectors
{
    public class MailChimpTests
    {
        private readonly MailChimpManager manager = new MailChimpManager("key-us1");
        private readonly MergeField[] mergeFields = { new MergeField { Tag = "FNAME", Name = "First name", Type = "text" } };

        private async Task<string> Audience(params (string email, string status)[] members)
        {
            var list = await manager.Lists.AddAsync(new Dictionary<string, object> { ["name"] = "Newsletter" });
            foreach (var (email, status) in members)
                await manager.Members.AddAsync(list.Id, new Dictionary<string, object>
                {
                    ["email_address"] = email, ["status"] = status, ["merge_fields"] = new Dictionary<string, object> { ["FNAME"] = email.Split('@')[0] },
                });
            return list.Id;
        }

        private ListMembersTabular Members(string listId) =>
            new ListMembersTabular(manager, new ListMembersFilter(listId) { Status = Status.Subscribed }, "Newsletter", mergeFields);

        private static IEnumerable<string> Emails(ITabular table) => table.Rows.Select(r => (string)r.Get("EmailAddress")).OrderBy(e => e);

        [Fact]
        public async Task Members_OfAudienceWithStatusFilter_AllPages()
        {
            var listId = await Audience(Enumerable.Range(0, 250).Select(i => ($"m{i:000}@example.com", "subscribed"))
                .Concat(new[] { ("ann@example.com", "subscribed"), ("bob@example.com", "pending"), ("cid@example.com", "unsubscribed") }).ToArray());

            var table = Members(listId);

            Assert.Equal("Members of audience Newsletter", table.Name);
            Assert.Equal(251, table.Rows.Count);
            Assert.DoesNotContain(table.Rows, r => (string)r.Get("EmailAddress") == "bob@example.com");
            var ann = table.Rows.Single(r => (string)r.Get("EmailAddress") == "ann@example.com");
            Assert.Equal(new object[] { "ann", "Subscribed" }, new[] { "First name", "Status" }.Select(c => ann.Get(c)?.ToString()));
            Assert.True(table.Columns["ContactId"].IsReadOnly);
        }

        [Fact]
        public async Task SaveChanges_AddsUpdatesMergeFieldAndTagsAndDeletes()
        {
            var listId = await Audience(("ann@example.com", "subscribed"), ("eve@example.com", "subscribed"));
            var table = Members(listId);
            var progress = new CancellationProgressObserver(CancellationToken.None);
            await table.EnsureLoadedAsync(TabularLoadScope.Full, progress);

            var dan = table.AddRow();
            dan.Set("EmailAddress", "dan@example.com");
            dan.Set("First name", "Dan");
            dan.Set("Tags", "vip, new");
            var ann = table.Rows.Single(r => (string)r.Get("EmailAddress") == "ann@example.com");
            ann.Set("First name", "Anna");
            ann.Set("Tags", "new");
            table.Delete(table.Rows.Single(r => (string)r.Get("EmailAddress") == "eve@example.com"));
            await table.SaveChangesAsync(progress);

            var reloaded = Members(listId);
            Assert.Equal(new[] { "ann@example.com", "dan@example.com" }, Emails(reloaded));
            Assert.Equal(new[] { ("Anna", "new"), ("Dan", "vip, new") },
                reloaded.Rows.OrderBy(r => r.Get("EmailAddress")).Select(r => ((string)r.Get("First name"), (string)r.Get("Tags"))));
        }

        [Fact]
        public async Task SaveChanges_WithoutTheIdColumn_IsRefused()
        {
            var table = Members(await Audience(("ann@example.com", "subscribed")));
            table.FieldsToInclude = "members.email_address, members.vip";
            var progress = new CancellationProgressObserver(CancellationToken.None);
            await table.EnsureLoadedAsync(TabularLoadScope.Full, progress);
            table.Rows[0].Set("Vip", true);

            Assert.Equal(new[] { "EmailAddress", "Vip" }, table.Columns.Select(c => c.Name));
            var error = await Assert.ThrowsAsync<System.InvalidOperationException>(() => table.SaveChangesAsync(progress));
            Assert.Contains("ContactId", error.Message);
        }
    }
}
