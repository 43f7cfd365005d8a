using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneRa.Tools
{
    public static class Helpers
    {
        /// <summary>
        /// Brings a tree's nodes in line with the items they show: removes the nodes of items that are gone, adds nodes for
        /// new items (with the item's index) and hands the matched nodes their index.
        /// </summary>
        public static void SyncList<TItem, TNode>(this IEnumerable<TItem> items, IEnumerable<TNode> nodesCollection, Func<TItem, TNode, bool> checkIdentity,
            Action<TItem, int> addNode, Action<TNode> removeNode, Func<int, TNode, bool> updateNode = null)
        {
            var itemList = items.ToList();
            var nodes = nodesCollection.ToList();
            foreach (var node in nodes.Where(n => !itemList.Any(i => checkIdentity(i, n))))
                removeNode(node);
            for (var index = 0; index < itemList.Count; index++)
            {
                var matches = nodes.Where(n => checkIdentity(itemList[index], n)).Take(1).ToList();
                if (matches.Count == 0)
                    addNode(itemList[index], index);
                else
                    updateNode?.Invoke(index, matches[0]);
            }
        }
    }
}
