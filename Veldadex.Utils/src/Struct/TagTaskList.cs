/*
 * Keeps a fixed-capacity pool of struct items addressed by slot id, with a separate
 * insertion-ordered list per tag interface so callers can visit only the items that carry a given
 * tag. All links live in TaskNode arrays one longer than the capacity. The extra last index is a
 * sentinel: free ids form a ring through the UnusedNodes sentinel, and each tag's used ids form a
 * ring through that tag's sentinel. AddItem takes a free id, links it into each requested tag ring
 * and hands the Items array and id to a callback that fills the slot. Removal is two-phase:
 * SetRemoveFlag marks ids, and RemoveFlaggedItems later unlinks them and returns them to the free
 * ring.
 */
using Veldadex.Utils.Convert;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldadex.Utils.Struct {
    /// <summary>
    /// Receives the whole backing array plus a slot id, so the callback can read or write Items[id]
    /// in place instead of working on a copy of the struct.
    /// </summary>
    public delegate void TaskItemAction<TItem>(TItem[] items, int id);

    public class TagTaskList<TItem> where TItem : struct {
        /// <summary>
        /// Only these types get a tag ring, so using any other type as a tag in AddItem or ForEach
        /// throws KeyNotFoundException from the dictionary.
        /// </summary>
        public readonly Type[] Tags;
        public int Capacity => Items.Length;
        public int Count { get; private set; }
        /// <summary>
        /// Highest Count reached since construction; Clear does not reset it.
        /// </summary>
        public int CountHistoryMax { get; private set; }

        private TItem[] Items;
        private readonly TaskNode[] UnusedNodes;
        private readonly Dictionary<Type, TaskNode[]> UsedNodesDic;
        private bool[] RemoveFlags;

        /// <summary>
        /// Index of the sentinel in every node array, equal to the capacity; e.g. capacity 3 gives
        /// item ids 0 to 2 and sentinel 3.
        /// </summary>
        private int BaseId => UnusedNodes.Length - 1;

        public TagTaskList(int capacity, IEnumerable<Type> tags = null) {
            Tags = typeof(TItem).GetInterfaces();
            if (tags != null) {
                Tags = Tags.Intersect(tags).ToArray();
            }
            Items = new TItem[capacity];
            UnusedNodes = new TaskNode[capacity + 1];
            UsedNodesDic = Tags.ToDictionary(key => key, key => new TaskNode[capacity + 1]);
            RemoveFlags = new bool[capacity];

            Clear();
        }

        /// <summary>
        /// Puts every id back into the free ring in ascending order after the sentinel, shrinks
        /// each tag ring to a sentinel that points to itself, and drops pending remove flags; Items
        /// contents are left as they are.
        /// </summary>
        public void Clear() {
            Count = 0;
            UnusedNodes.ChainAll();
            UsedNodesDic.ForEach(i => {
                i.Value.UnchainAll();
                i.Value[BaseId].Next = BaseId;
                i.Value[BaseId].Prev = BaseId;
            });
            for (int c = 0;c < RemoveFlags.Length; c++) {
                RemoveFlags[c] = false;
            }
        }


        public bool AddItem<TTag>(TaskItemAction<TItem> action) =>
            AddItem(new Type[] { typeof(TTag) }, action);
        public bool AddItem<TTag, TTag2>(TaskItemAction<TItem> action) =>
            AddItem(new Type[] { typeof(TTag), typeof(TTag2) }, action);
        public bool AddItem<TTag, TTag2, TTag3>(TaskItemAction<TItem> action) =>
             AddItem(new Type[] { typeof(TTag), typeof(TTag2), typeof(TTag3) }, action);
        public bool AddItem<TTag, TTag2, TTag3, TTag4>(TaskItemAction<TItem> action) =>
             AddItem(new Type[] { typeof(TTag), typeof(TTag2), typeof(TTag3), typeof(TTag4) }, action);

        public bool AddItem(IEnumerable<Type> tags, TaskItemAction<TItem> action) {
            // When the pool is full, the free ring holds only the sentinel, whose Next is itself;
            // returning here keeps the sentinel from being handed out as an item id.
            if (Count == Capacity) {
                return false; 
            }
            // Takes the id right after the free sentinel: 0, 1, 2 and so on after Clear, or the
            // most recently freed id, because RemoveFlaggedItems pushes freed ids to the front.
            var id = UnusedNodes[BaseId].Next;
            UnusedNodes.RemoveNode(id);
            tags.ForEach(i => {
                // Inserting before the sentinel appends at the tail, so ForEach visits items in
                // the order they were added.
                UsedNodesDic[i].AddNodeBefore(BaseId, id);
            });
            Count++;
            if (CountHistoryMax < Count) {
                CountHistoryMax = Count;
            }

            // The slot may still hold values from an earlier item that used this id, because
            // removal does not reset Items.
            action(Items, id);
            return true;
        }

        /// <summary>
        /// Only marks the id; unlinking waits for RemoveFlaggedItems, so a ForEach walk is not cut
        /// short by a node whose Next has been cleared.
        /// </summary>
        public void SetRemoveFlag(int id) {
            RemoveFlags[id] = true;
        }
        public void RemoveFlaggedItems() {
            for (int id = 0;id < RemoveFlags.Length;id++) {
                if (RemoveFlags[id]) {
                    RemoveFlags[id] = false;
                    UsedNodesDic.ForEach(i => {
                        // RemoveNode on a tag ring this id never joined finds both links at
                        // Nothing and changes nothing, so visiting every ring is harmless.
                        i.Value.RemoveNode(id);
                    });
                    // Inserting after the sentinel puts the id at the front of the free ring,
                    // making it the next one AddItem takes.
                    UnusedNodes.AddNodeAfter(BaseId, id);
                    Count--;
                }
            }
        }

        public void ForEach<TTag>(TaskItemAction<TItem> action) {
            // The walk starts at the sentinel and yields it first, which Skip(1) drops; e.g.
            // capacity 3 with ids 0 and 1 added under TTag walks 3, 0, 1 and stops on returning to
            // 3, so action sees 0 then 1.
            UsedNodesDic[typeof(TTag)].GetNodeEnumerable(BaseId).Skip(1).ForEach(id => {
                action(Items, id);
            });
        }

    }

    public struct TaskNode {
        /// <summary>
        /// Link value for "no node", held by nodes that are outside any ring.
        /// </summary>
        public static readonly int Nothing = -1;

        public int Id;
        public int Next;
        public int Prev;

        public void Clear() {
            Next = Nothing;
            Prev = Nothing;
        }
    }
    public static class TaskNodesExtensions {
        /// <summary>
        /// Takes every node out of any ring and resets each node's Id to its index.
        /// </summary>
        public static void UnchainAll(this TaskNode[] nodes) {
            for (int c = 0;c < nodes.Length;c++) {
                nodes[c].Id = c;
                nodes[c].Clear();
            }
        }
        /// <summary>
        /// Links all nodes into one ring in index order; e.g. length 4 gives 0→1→2→3→0, with node
        /// 0's Prev set to 3.
        /// </summary>
        public static void ChainAll(this TaskNode[] nodes) {
            for (int c = 0;c < nodes.Length;c++) {
                nodes[c].Id = c;
                nodes[c].Next = c + 1;
                nodes[c].Prev = c - 1;
            }
            nodes[0].Prev = nodes.Count() - 1;
            nodes[nodes.Count() - 1].Next = 0;
        }

        /// <summary>
        /// Yields startId, then follows Next until it returns to startId or reaches a Nothing link;
        /// an unlinked start node yields only itself.
        /// </summary>
        public static IEnumerable<int> GetNodeEnumerable(this TaskNode[] nodes, int startId) {
            int id = startId;
            while (id != TaskNode.Nothing) {
                yield return id;
                id = nodes[id].Next;
                if (id == startId) {
                    break;
                }
            }
        }
        /// <summary>
        /// Joins the node's neighbours to each other, then clears its own links; on a node that is
        /// already unlinked, only the clearing has any effect.
        /// </summary>
        public static void RemoveNode(this TaskNode[] nodes, int id) {
            var nextId = nodes[id].Next;
            var prevId = nodes[id].Prev;
            if (nextId != TaskNode.Nothing) {
                nodes[nextId].Prev = prevId;
            }
            if (prevId != TaskNode.Nothing) {
                nodes[prevId].Next = nextId;
            }
            nodes[id].Prev = TaskNode.Nothing;
            nodes[id].Next = TaskNode.Nothing;
        }
        /// <summary>
        /// Splices id between targetId and targetId's current Next; when targetId is a ring's
        /// sentinel, id becomes the first element.
        /// </summary>
        public static void AddNodeAfter(this TaskNode[] nodes, int targetId, int id) {
            var nextId = nodes[targetId].Next;
            var prevId = targetId;
            if (nextId != TaskNode.Nothing) {
                nodes[nextId].Prev = id;
            }
            if (prevId != TaskNode.Nothing) {
                nodes[prevId].Next = id;
            }
            nodes[id].Prev = prevId;
            nodes[id].Next = nextId;
        }
        /// <summary>
        /// Splices id between targetId's current Prev and targetId; when targetId is a ring's
        /// sentinel, id becomes the last element.
        /// </summary>
        public static void AddNodeBefore(this TaskNode[] nodes, int targetId, int id) {
            var nextId = targetId;
            var prevId = nodes[targetId].Prev;
            if (nextId != TaskNode.Nothing) {
                nodes[nextId].Prev = id;
            }
            if (prevId != TaskNode.Nothing) {
                nodes[prevId].Next = id;
            }
            nodes[id].Prev = prevId;
            nodes[id].Next = nextId;
        }
    }
}
