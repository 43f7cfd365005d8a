/*
 * Presents Mailchimp audiences and the members of one audience as editable tables built on
 * MailChimpTabular. ListMembersTabular reads members page by page, from the whole audience or from
 * one segment, with request parameters taken from its ListMembersFilter. It maps the top-level
 * Tags, Status and MergeFields properties to custom columns. Edits to those columns are first
 * written into the Member payload, then moved into the upload dictionary or, for tags, into an
 * action run after the member is uploaded. ListsTabular does the same for audiences, with
 * prefix-based read-only fields and no custom columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MailChimp.Net.Core;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;
using RalneRa.Data.MailChimp;

namespace RalneRa.Data.MailChimp
{
	/// <summary>
	/// Every read, add, update and delete is scoped to Filter.ListId.
	/// </summary>
	public class ListMembersTabular : MailChimpTabular<Member>
	{
		/// <summary>
		/// Prepended to each merge-field column name; for example, prefix "MF_" and a field named
		/// "City" give the column "MF_City". TryCreateColumn reads it, so it must be set before
		/// columns are built.
		/// </summary>
		public string MergeFieldsPrefix { get; set; } = string.Empty;
		public IEnumerable<MergeField> MergeFieldColumns { get; }

		public ListMembersFilter Filter { get; private set; }

		private string name;
		public override string RootSegmentName => "members";
		public override string Name => "Members of audience " + name;

		public ListMembersTabular(IMailChimpManager manager, ListMembersFilter filter, string name = null, IEnumerable<MergeField> mergeFieldColumns = null)
			: base(manager)
		{
			this.Filter = filter;
			this.name = name;
			this.MergeFieldColumns = mergeFieldColumns ?? Array.Empty<MergeField>();
		}

		/// <summary>
		/// These are exact name paths; IsReadonly also treats every path under "members.stats." as
		/// read-only.
		/// </summary>
		private static HashSet<string> readonlyFields = new HashSet<string>() {
			"members.id", "members.contact_id", "members.full_name", "members.list_id",
			"members.timestamp_signup", "members.timestamp_opt", "members.ip_signup", "members.ip_opt",
			"members.member_rating", "members.email_client", "members.last_changed", "members.unique_email_id" };

		protected override bool IsReadonly(FieldMap field)
		{
			return readonlyFields.Contains(field.NamePath) || field.NamePath.StartsWith("members.stats.");
		}

		/// <summary>
		/// A single PropertyInfo means a top-level property of Member, and only those three names
		/// get custom columns. For MergeFields with no configured merge-field columns it returns
		/// false without falling back to the base implementation.
		/// </summary>
		protected override bool TryCreateColumn(IEnumerable<PropertyInfo> propertyInfos, bool isReadonly, List<MailChimpTabular<Member>.IMailChimpColumn> columns)
		{
			var lastPI = propertyInfos.Last();

			if (propertyInfos.Count() == 1 && lastPI.Name == "Tags")
			{
				var tagsColumn = new TagsColumn(this, Filter.ListId);
				columns.Add(tagsColumn);
				return true;
			}
			else if (propertyInfos.Count() == 1 && lastPI.Name == "Status")
			{
				var statusColumn = new StatusColumn(this);
				columns.Add(statusColumn);
				return true;
			}
			else if (propertyInfos.Count() == 1 && lastPI.Name == "MergeFields")
			{
				if (MergeFieldColumns?.Count() > 0)
				{
					// Adds one column per configured merge field, in MergeFieldColumns order.
					MergeFieldColumns.Select(f => new MergeFieldColumn(this, MergeFieldsPrefix, f)).ForEach(columns.Add);
					return true;
				}

				return false;
			}

			return base.TryCreateColumn(propertyInfos, isReadonly, columns);
		}

		/// <summary>
		/// Shows active tags as one comma-separated string. Writing it deactivates omitted tags
		/// instead of removing them, so the later AddTagsAsync call sends both active and inactive
		/// tags.
		/// </summary>
		private class TagsColumn : PayloadColumnBase, IMailChimpColumn
		{
			public static string ColumnName = "Tags";
			private readonly string listId;

			public TagsColumn(TabularBase<Member> tabular, string listId)
				: base(tabular, ColumnName, typeof(string), false)
			{
				this.listId = listId;
			}

			/// <summary>
			/// Converts between a comma-separated string and a case-insensitive set; for example,
			/// "a, B,,b" becomes {"a","B"} because "b" matches "B".
			/// </summary>
			private class CollectionToStringConverter : ITabularColumnTypeConverter
			{
				public object From(object value)
				{
					return ((string)value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToHashSet(StringComparer.OrdinalIgnoreCase);
				}

				public object Back(object value)
				{
					return string.Join(", ", (HashSet<string>)value);
				}
			}

			protected override object ReadPayloadValue(Member payload)
			{
				// Inactive tags are hidden and the rest are ordered by tag Id; for example, tags
				// (1,"x",active), (3,"z",inactive), (2,"y",active) read as "x, y".
				return string.Join(", ", payload.Tags.Where(t => t.Status != "inactive").OrderBy(x => x.Id).Select(t => t.Name));
			}

			public bool ShouldSetForNewItems(object value)
			{
				return !string.IsNullOrEmpty(value?.ToString());
			}

			/// <summary>
			/// Tags are not put in the upload dictionary; a deferred action sends them once the
			/// member exists. It uses the local payload's tags and copies them onto the returned
			/// member. A member with no tag entries at all is skipped. The member is addressed by
			/// email, then contact id, then id, whichever is first non-null.
			/// </summary>
			public Task WriteToUpdateDictAsync(Dictionary<string, object> dict, Member member, List<Func<IMailChimpManager, Member, Task>> postUploadAction, Apps.Contract.IProgressObserver progress)
			{
				postUploadAction.Add(async (manager, memberUpdated) =>
				{
					if (member.Tags.Count > 0)
					{
						progress.CurrentOperation = "Updating tags for member " + member.EmailAddress;
						await manager.Members.AddTagsAsync(listId, member.EmailAddress ?? member.ContactId ?? member.Id,
						new Tags() { MemberTags = member.Tags.Select(t => new Tag() { Name = t.Name, Status = t.Status }).ToList() },
							cancellationToken: progress.CancellationToken);
						memberUpdated.Tags = member.Tags;
					}
				});
				return Task.CompletedTask;
			}

			protected override void WritePayloadValue(Member payload, object value)
			{
				// Deactivating every tag first makes tags missing from the new value end up
				// inactive.
				payload.Tags.ForEach(t => t.Status = "inactive");

				// This set compares case-sensitively, unlike the converter. For existing tags
				// {A,B} and the value "B, C": A stays inactive, B is reactivated and C is added as
				// active.
				var tagsToApply = (value?.ToString() ?? "").ToString().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToHashSet();

				foreach (var tag in payload.Tags.Where(t => tagsToApply.Contains(t.Name)).ToList())
				{
					tag.Status = "active";
					tagsToApply.Remove(tag.Name);
				}

				tagsToApply.ToList().ForEach(t => payload.Tags.Add(new MemberTag() { Name = t, Status = "active" }));
			}
		}

		private class MergeFieldColumn : PayloadColumnBase, IMailChimpColumn
		{
			private readonly MergeField mf;

			public MergeFieldColumn(TabularBase<Member> tabular, string prefix, MergeField mf)
				: base(tabular, prefix + mf.Name, GetMergeColumnType(mf), false)
			{
				this.mf = mf;
			}

			private static Type GetMergeColumnType(MergeField mf)
			{
				// Type names are compared in lower case; a null or unknown type maps to string.
				switch (mf.Type?.ToLower())
				{
					case "number":
						return typeof(double);
					case "date":
					case "birthday":
						return typeof(DateTime);
					default:
						return typeof(string);
				}
			}

			/// <summary>
			/// Looks up by merge tag, not display name; a missing tag reads as null.
			/// </summary>
			protected override object ReadPayloadValue(Member payload)
			{
				if (payload.MergeFields.TryGetValue(mf.Tag, out var value))
					return value;
				return null;
			}

			public bool ShouldSetForNewItems(object value)
			{
				return !string.IsNullOrEmpty(value?.ToString());
			}

			public Task WriteToUpdateDictAsync(Dictionary<string, object> dict, Member member, List<Func<IMailChimpManager, Member, Task>> postUploadAction, Apps.Contract.IProgressObserver progress)
			{
				// Every merge-field column stores the whole dictionary under the same key, so the
				// columns overwrite it with identical content.
				dict["merge_fields"] = member.MergeFields;
				return Task.CompletedTask;
			}

			protected override void WritePayloadValue(Member payload, object value)
			{
				payload.MergeFields[mf.Tag] = value;
			}

			public override IEnumerable<object> GetSuggestedValues()
			{
				// Offers the choices defined in the merge field's options.
				return mf.Options.Choices;
			}
		}

		private class StatusColumn : PayloadColumnBase, IMailChimpColumn
		{
			public static string ColumnName = "Status";

			public StatusColumn(TabularBase<Member> tabular)
				: base(tabular, ColumnName, typeof(Status), false)
			{
			}

			protected override object ReadPayloadValue(Member payload)
			{
				return payload.Status;
			}

			public bool ShouldSetForNewItems(object value)
			{
				return true;
			}

			/// <summary>
			/// An unset (default) status is sent as "subscribed"; any other value is sent as its
			/// lower-cased enum name, for example Status.Subscribed becomes "subscribed".
			/// </summary>
			public Task WriteToUpdateDictAsync(Dictionary<string, object> dict, Member member, List<Func<IMailChimpManager, Member, Task>> postUploadAction, Apps.Contract.IProgressObserver progress)
			{
				if (member.Status == default(Status))
				{
					dict["status"] = Status.Subscribed.ToString().ToLower();
				}
				else
				{
					dict["status"] = member.Status.ToString().ToLower();
				}

				return Task.CompletedTask;
			}

			protected override void WritePayloadValue(Member payload, object value)
			{
				// A null value becomes the default Status, which WriteToUpdateDictAsync then
				// uploads as subscribed.
				var status = (Status)(value ?? default(Status));
				payload.Status = status;
			}

			public override IEnumerable<object> GetSuggestedValues()
			{
				// Suggests every Status value except the default one.
				return ((Status[])Enum.GetValues(typeof(Status))).Except(new[] { default(Status) }).OfType<object>();
			}
		}

		/// <summary>
		/// Row ids come from ContactId and are passed as the id to update and delete.
		/// </summary>
		public override string IdColumnName => "ContactId";

		protected override Task<Member> DoUpdateItemAsync(string id, Dictionary<string, object> updateData, CancellationToken cancellationToken)
		{
			return Manager.Members.UpdateAsync(Filter.ListId, id, updateData, cancellationToken: cancellationToken);
		}

		protected override Task<Member> DoAddItemAsync(Dictionary<string, object> data, CancellationToken cancellationToken)
		{
			return Manager.Members.AddAsync(Filter.ListId, data, cancellationToken: cancellationToken);
		}

		protected override Task DoDeleteItemAsync(string id, CancellationToken cancellationToken)
		{
			return Manager.Members.DeleteAsync(Filter.ListId, id);
		}

		protected override Member CreateNewItem(int index)
		{
			// New rows start subscribed, both as the status and as the status to use if the member
			// is new.
			return new Member() { Status = Status.Subscribed, StatusIfNew = Status.Subscribed };
		}

		protected override IEnumerable<Member> GetData()
		{
			// A set SegmentId switches reads to the segment-members endpoint; otherwise the whole
			// audience is read.
			Func<MemberRequest, IEnumerable<Member>> listFunc = Filter.SegmentId != null ?
					(r => Manager.ListSegments.GetAllMembers(Filter.ListId, Filter.SegmentId.ToString(), r)) :
					(r => Manager.Members.GetAll(Filter.ListId, r));

			// Requests pages of 250; date filters are sent as ISO 8601 round-trip strings, and
			// null dates stay null.
			var request = new MemberRequest() { Limit = 250, Status = Filter.Status, FieldsToInclude = FieldsToInclude,
				SinceTimestamp = DTStr(Filter.SinceOpt), BeforeTimestamp = DTStr(Filter.BeforeOpt), SinceLastChanged = DTStr(Filter.SinceChanged), BeforeLastChanged = DTStr(Filter.BeforeChanged),
				VipOnly = Filter.VipOnly, InterestCategoryId = Filter.InterestCategoryId, InterestMatch = Filter.InterestMatch.ToString().ToLower(), InterestIds = IEStr(Filter.InterestIds),
				SinceLastCampaign = Filter.SinceLastCampaign, UnsubscribedSince = DTStr(Filter.UnsubscribedSince) };

			return MailchimpPagingHelper.ReadAllPages(request, listFunc);
		}

		/// <summary>
		/// Joins values with commas, for example {1,2,3} becomes "1,2,3"; a null sequence gives
		/// null.
		/// </summary>
		private static string IEStr<T>(IEnumerable<T> values) => values != null ? string.Join(",", values.ToArray()) : null;
		private static string DTStr(DateTime? dt) => dt.HasValue ? dt.Value.ToString("o") : null;

		protected override async Task<IEnumerable<Member>> GetDataAsync(Apps.Contract.IProgressObserver progressObserver)
		{
			Func<MemberRequest, Apps.Contract.IProgressObserver, Task<IEnumerable<Member>>> listFunc = Filter.SegmentId != null ?
					((r, o) => Manager.ListSegments.GetAllMembersAsync(Filter.ListId, Filter.SegmentId.ToString(), r, o.CancellationToken)) :
					((r, o) => Manager.Members.GetAllAsync(Filter.ListId, r, o.CancellationToken));

			// Unlike GetData, InterestMatch is read null-conditionally, and a false
			// SinceLastCampaign is sent as null rather than false.
			var request = new MemberRequest() { Limit = 250, FieldsToInclude = FieldsToInclude, Status = Filter.Status, 
				SinceTimestamp = DTStr(Filter.SinceOpt), BeforeTimestamp = DTStr(Filter.BeforeOpt), SinceLastChanged = DTStr(Filter.SinceChanged), BeforeLastChanged = DTStr(Filter.BeforeChanged),
				VipOnly = Filter.VipOnly, InterestCategoryId = Filter.InterestCategoryId, InterestMatch = Filter.InterestMatch?.ToString().ToLower(), InterestIds = IEStr(Filter.InterestIds),
				SinceLastCampaign = Filter.SinceLastCampaign ? true : (bool?)null, UnsubscribedSince = DTStr(Filter.UnsubscribedSince) };

			// Paging runs through progressObserver, which also provides the cancellation token for
			// every page request.
			return await MailchimpPagingHelper.ReadAllPagesAsync(request, listFunc, progressObserver);
		}

	}

	/// <summary>
	/// Audiences, addressed by their Id column.
	/// </summary>
	public class ListsTabular : MailChimpTabular<List>
	{
		public ListsTabular(IMailChimpManager mailChimpManager)
			: base(mailChimpManager)
		{
		}

		private static HashSet<string> readonlyFields = new HashSet<string>() {
			"lists.id", "lists.web_id", "lists.link", "lists.list_rating", "lists.modules",
			"lists.date_created", "lists.subscribe_url_short", "lists.use_archive_bar", "lists.has_welcome",
			"lists.stats" }
		;

		protected override bool IsReadonly(FieldMap field)
		{
			// Besides exact matches, any path under a listed entry is read-only; for example,
			// "lists.stats.member_count" matches "lists.stats.".
			return readonlyFields.Contains(field.NamePath) || readonlyFields.Any(f => field.NamePath.StartsWith(f + "."));
		}

		public override string RootSegmentName => "lists";
		public override string Name => "Audiences";

		protected override List CreateNewItem(int index)
		{
			return new List() { };
		}

		public override string IdColumnName => "Id";

		protected override Task<List> DoAddItemAsync(Dictionary<string, object> data, CancellationToken cancellationToken)
		{
			return Manager.Lists.AddAsync(data, cancellationToken);
		}

		protected override Task DoDeleteItemAsync(string id, CancellationToken cancellationToken)
		{
			return Manager.Lists.DeleteAsync(id, cancellationToken);
		}

		protected override Task<List> DoUpdateItemAsync(string id, Dictionary<string, object> updateData, CancellationToken cancellationToken)
		{
			return Manager.Lists.UpdateAsync(id, updateData, cancellationToken);
		}

		protected override IEnumerable<List> GetData()
		{
			Func<ListRequest, IEnumerable<List>> listFunc = r => Manager.Lists.GetAll(r);
			// Reads every audience in pages of 250, requesting only FieldsToInclude.
			return MailchimpPagingHelper.ReadAllPages(new ListRequest() { Limit = 250, FieldsToInclude = FieldsToInclude }, listFunc);
		}

		protected override async Task<IEnumerable<List>> GetDataAsync(Apps.Contract.IProgressObserver progressObserver)
		{
			Func<ListRequest, Apps.Contract.IProgressObserver, Task<IEnumerable<List>>> listFunc = (r, o) => Manager.Lists.GetAllAsync(r, o.CancellationToken);
			return await MailchimpPagingHelper.ReadAllPagesAsync(new ListRequest() { Limit = 250, FieldsToInclude = FieldsToInclude }, listFunc, progressObserver);
		}
	}
}
