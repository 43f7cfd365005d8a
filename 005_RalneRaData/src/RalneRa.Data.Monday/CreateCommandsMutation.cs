/*
 * Describes one remote write operation per class, for creating, deleting or moving items and
 * groups and for changing column values. Each class keeps its arguments and renders them in
 * GetMutationString as a call fragment that also names the fields to return. ParseResponse takes
 * the response object for that call and hands the returned id, or a whole Item, to a callback
 * given at construction. The backslash-escaped quotes produce \" in the text, so these fragments
 * are meant to sit inside an already quoted string.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RalneRa.Data.Monday
{
    public class CreateItemMutation : IMutationRequest
    {
        /// <summary>
        /// Optional callback that receives the new item's id; when it is null, ParseResponse
        /// returns without reading the response.
        /// </summary>
        private readonly Action<string> onCompleted;

        public CreateItemMutation(long boardId, string groupId, string itemName,
            Dictionary<string, object> column_values, Action<string> onCompeleted = null)
        {
            this.BoardId = boardId;
            this.GroupId = groupId;
            this.ItemName = itemName;
            this.Column_Values = column_values;
            this.onCompleted = onCompeleted;
        }

        public long BoardId { get; }
        public string GroupId { get; }
        public string ItemName { get; }
        public Dictionary<string, object> Column_Values { get; }

        public string GetMutationString()
        {
            // A null or empty GroupId drops the group_id argument entirely. Otherwise the trailing
            // ", " separates it from item_name; for a group id of topics this gives
            // group_id:"topics" followed by a comma and a space, with the value rendered by
            // ToJson.
            var groupPart = string.IsNullOrEmpty(this.GroupId) ? "" : $"group_id:{MondayService.ToJson(this.GroupId)}, ";
            // The column values go through ToJson2 and are wrapped in escaped quotes, so the
            // server receives them as one string value. create_labels_if_missing is always sent as
            // true.
            return $"create_item (board_id: {MondayService.ToJson(this.BoardId)}, {groupPart}" +
                   $"item_name: {MondayService.ToJson(ItemName)}, create_labels_if_missing: true, " +
                   $"column_values: \\\"{MondayService.ToJson2(this.Column_Values)}\\\") {{ id }}";
        }

        public void ParseResponse(JObject response)
        {
            if (onCompleted == null)
                return;

            // Only the id field is read; the selection set { id } asks for nothing else.
            var objectId = response.Value<string>("id");
            onCompleted.Invoke(objectId);
        }
    }

    public class DeleteItemMutation : IMutationRequest
    {
        private readonly Action<string> onCompleted;

        public DeleteItemMutation(long itemId, Action<string> onCompleted = null)
        {
            this.ItemId = itemId;
            this.onCompleted = onCompleted;
        }

        public long ItemId { get; }
        public string GetMutationString()
        {
            // ItemId is a long and is interpolated as a bare number without quotes, so no escaping
            // is needed.
            return $"delete_item (item_id: {ItemId}) {{ id }}";
        }

        public void ParseResponse(JObject response)
        {
            if (onCompleted == null)
                return;

            var objectId = response.Value<string>("id");
            onCompleted.Invoke(objectId);
        }
    }

    public class DeleteGroupRequest : IMutationRequest
    {
        private readonly Action<string> onCompleted;

        public DeleteGroupRequest(long boardId, string groupId, Action<string> onCompleted = null)
        {
            this.BoardId = boardId;
            this.GroupId = groupId;
            this.onCompleted = onCompleted;
        }

        public long BoardId { get; }
        public string GroupId { get; }

        public string Id { get; private set; }

        public string GetMutationString()
        {
            // GroupId is placed verbatim between escaped quotes, without passing through ToJson as
            // CreateItemMutation does.
            return $"delete_group (board_id: {BoardId}, group_id:\\\"{GroupId}\\\" ) {{ id }}";
        }

        public void ParseResponse(JObject response)
        {
            if (onCompleted == null)
                return;

            var objectId = response.Value<string>("id");
            onCompleted.Invoke(objectId);
        }
    }

    public class CreateGroupMutation : IMutationRequest
    {
        private readonly Action<string> onCompleted;

        /// <summary>
        /// The callback has no default value here, but ParseResponse still skips a null callback.
        /// </summary>
        public CreateGroupMutation(long boardId, string groupName, Action<string> onCompleted)
        {
            this.BoardId = boardId;
            this.GroupName = groupName;
            this.onCompleted = onCompleted;
        }

        public long BoardId { get; }
        public string GroupName { get; }
        public string Id { get; private set; }
        public string GetMutationString()
        {
            // The group name is rendered by ToJson, so quoting of the name comes from that helper.
            return $"create_group (board_id: {BoardId}, group_name:{MondayService.ToJson(this.GroupName)} ) {{ id }}";
        }

        public void ParseResponse(JObject response)
        {
            if (onCompleted == null)
                return;

            var objectId = response.Value<string>("id");
            onCompleted.Invoke(objectId);
        }
    }

    /// <summary>
    /// Carries no callback, so the response to the move is not used.
    /// </summary>
    public class ItemGroupChangeRequest : IMutationRequest
    {
        public ItemGroupChangeRequest(long itemId, string groupId)
        {
            this.ItemId = itemId;
            GroupId = groupId;
        }

        public long ItemId { get; }
        public string GroupId { get; }
        public string GetMutationString()
        {
            return $"move_item_to_group (item_id: {ItemId}, group_id:\\\"{GroupId}\\\") {{ id }}";
        }

        /// <summary>
        /// Ignores the response, since this request has nothing to report.
        /// </summary>
        public void ParseResponse(JObject response)
        {
        }
    }

    public class ItemUpdateMutations : IMutationRequest
    {
        private readonly Action<Item> onCompleted;

        public ItemUpdateMutations(long boardId, long itemId, Dictionary<string, object> updatedColumnValues, Action<Item> onCompleted)
        {
            this.BoardId = boardId;
            this.ItemId = itemId;
            this.UpdatedColumnValues = updatedColumnValues;
            this.onCompleted = onCompleted;
        }

        public long BoardId { get; }
        public long ItemId { get; }
        public Dictionary<string, object> UpdatedColumnValues { get; }

        public string GetMutationString()
        {
            // Besides the id, the selection asks for name, group id and each column's id and
            // value, so the response can fill an Item in ParseResponse.
            return $"change_multiple_column_values " +
                   $"(board_id: {MondayService.ToJson(this.BoardId)}, item_id: {this.ItemId}, create_labels_if_missing: true " +
                   $"column_values: \\\"{MondayService.ToJson2(this.UpdatedColumnValues)}\\\") " +
                   $"{{ id name group {{ id }} column_values {{ id value }} }}";
        }

        public void ParseResponse(JObject response)
        {
            // Unlike the other requests, this maps the whole response object onto an Item rather
            // than reading just an id.
            var updatedItem = response.ToObject<Item>();
            onCompleted.Invoke(updatedItem);
        }
    }
}
