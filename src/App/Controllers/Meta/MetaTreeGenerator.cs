/*
 * Builds the branching tree of nodes row by row and prunes it as the root moves. Generate seeds a
 * one-node root row linked to a one-node row. AddRow appends a row and links it from the previous
 * last row through Distribute, which gives each lower node a run of consecutive upper indices,
 * with neighbours sharing the index at their boundary. Lower nodes with a single incoming branch
 * are queued to get extra links first. UpdateRootNode and ClearUnreachableNodes recompute what the
 * root can reach and remove the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Models;

namespace App.Controllers.Meta
{
    public static class MetaTreeGenerator
    {
        public static MetaTree Generate()
        {
            MetaTree tree = new MetaTree();
            Generate(ref tree);
            return tree;
        }

        /// <summary>
        /// Reads Rows[0] and Rows[1] as the two rows it just added, which holds only when the tree
        /// has no rows yet.
        /// </summary>
        public static void Generate(ref MetaTree tree)
        {
            tree.RootNode = new Node();

            tree.Rows.Add(new List<Node>());
            tree.Rows[0].Add(tree.RootNode);

            tree.Rows.Add(new List<Node>());
            tree.Rows[1].Add(new Node());

            MakeBranches(tree, tree.Rows[0], tree.Rows[1]);
        }

        static void MakeBranches(MetaTree tree,  List<Node> bot, List<Node> top)
        {
            var bottomCount = bot.Count;
            var topCount = top.Count;
                        
            List<BranchLimit> limits = new List<BranchLimit>();
            
            // Lower nodes with exactly one incoming branch are marked as needing more than one
            // upper node and are stacked, so Distribute hands them the extra upper nodes first,
            // the last one marked coming first. Once the stack is empty, random indices are used.
            var oneIndecies = new Stack<int>();
            for(int i = 0; i < bot.Count; i++)
            {
                if(bot[i].FromOthers.Count == 1)
                {
                    limits.Add(BranchLimit.MoreThanOneRequired);
                    oneIndecies.Push(i);
                }else
                {
                    limits.Add(BranchLimit.None);
                }
            }

            var list = Distribute(bottomCount, topCount, (index, bc) =>
            {
                if(oneIndecies.Count > 0) 
                {
                    return oneIndecies.Pop();
                }
                return GetRandomIndex(index, bc);    
            });

            // A marked node that still has a single upper node takes one more from its right
            // neighbour.
            ApplyLimitations(list, limits);

            // построить дерево
            for(int i = 0; i < list.Count; i++)
            {
                var topIndecies = list[i];
                var bNode = bot[i];
                foreach(var tIndex in topIndecies)
                {
                    var tNode = top[tIndex];
                    AddBranch(bNode, tNode);
                }
            }

            // The distribution and the limits stay on the tree after linking.
            tree.LastDistribution = list;
            tree.LastLimits = limits;
        }

        /// <summary>
        /// Removes every node in rows above the root's row, plus every node in later rows that
        /// fromNode cannot reach; fromNode itself is kept. RecentlyRemoved is emptied first and
        /// then holds every node removed by this call.
        /// </summary>
        public static void ClearUnreachableNodes(MetaTree tree, Node fromNode)
        {
            tree.RecentlyRemoved.Clear();

            var childNodes = GetChildNodes(fromNode);

            for(int i = 0; i < tree.Rows.Count; i++)
            {
                var removeNodes = new List<Node>();
                var row = tree.Rows[i];

                if(i < tree.RootNodeLineIndex)
                {
                    removeNodes.AddRange(row);
                }
                else if(i >= tree.RootNodeLineIndex)
                {
                    foreach(var node in row)
                    {
                        if(node == fromNode) continue;

                        if(!childNodes.Contains(node))
                        {
                            removeNodes.Add(node);
                        }
                    }
                }

                foreach(var removeNode in removeNodes)
                {
                    row.Remove(removeNode);
                    // Only the removed node's outgoing branches are detached from their
                    // destinations.
                    foreach(var b in removeNode.Next)
                    {
                        b.Destination.FromOthers.Remove(b);
                    }
                }

                tree.RecentlyRemoved.AddRange(removeNodes);                
            }
        }

        /// <summary>
        /// Stores the index of the first row that holds the new root; if no row holds it,
        /// RootNodeLineIndex keeps its old value. It then rebuilds the reachable set and the list
        /// of nodes one step from the root.
        /// </summary>
        public static void UpdateRootNode(MetaTree tree, Node newRoot)
        {
            tree.RootNode = newRoot;
            for(int i = 0; i < tree.Rows.Count; i++)
            {
                if(tree.Rows[i].Contains(tree.RootNode))
                {
                    tree.RootNodeLineIndex = i;
                    break;
                }
            }
            tree.AccessibleFromRoot = GetChildNodes(tree.RootNode);
            tree.NextFromRootNodes.Clear();
            foreach(var n in tree.RootNode.Next)
            {
                tree.NextFromRootNodes.Add(n.Destination);
            }
        }

        /// <summary>
        /// Depth-first list of every node reachable from node; a node that several routes reach
        /// appears more than once.
        /// </summary>
        static List<Node> GetChildNodes(Node node)
        {
            List<Node> childs = new List<Node>();
            foreach(var next in node.Next)
            {
                childs.Add(next.Destination);
                childs.AddRange(GetChildNodes(next.Destination));
            }

            return childs;
        }

        public static void AddRow(MetaTree tree, int count)
        {
            tree.Rows.Add(GenerateRow(count));
            MakeBranches(tree, tree.Rows[tree.Rows.Count - 2], tree.Rows[tree.Rows.Count - 1]);
        }

        static void AddBranch(Node from, Node to)
        {
            var b = new Branch(from, to);
            from.Next.Add(b);
            to.FromOthers.Add(b);
        }

        static void AddBranches(Node from, List<Node> to)
        {
            foreach(var t in to)
            {
                AddBranch(from, t);
            }
        }

        static List<Node> GenerateRow(int count)
        {
            var row = new List<Node>();
            for(int i = 0; i < count; i++)
            {
                var node = new Node();
                row.Add(node);
            }

            return row;
        }

        /// <summary>
        /// Cycles through 0 to maxValue - 1 as iter grows.
        /// </summary>
        public static int GetOverIndex(int iter, int maxValue)
        {
            return iter % maxValue;
        }

        /// <summary>
        /// Ignores iter and returns a uniform index from 0 to maxValue - 1.
        /// </summary>
        public static int GetRandomIndex(int iter, int maxValue)
        {
            return UnityEngine.Random.Range(0, maxValue);
        }

        /// <summary>
        /// Gives each of the bottomCount lower nodes c = ceil(top/bottom) consecutive upper
        /// indices, with each run starting on the previous run's last index. Example: 5 upper nodes
        /// and 2 lower nodes give [0,1,2] and [2,3,4]. With 4 upper nodes and 2 lower nodes, c is 2
        /// and the runs cover only 3 upper nodes, so one lower node chosen by the callback gets an
        /// extra index, giving for example [0,1,2] and [2,3].
        /// </summary>
        public static List<List<int>> Distribute(int bottomCount, int topCount, Func<int, int, int> getOverIndex)
        {
            List<List<int>> list = new List<List<int>>();
            int k = topCount;
            int b = bottomCount;
            int c = (int)(Math.Ceiling((float)k / b));
            int h = 0;

            // Counts the upper nodes the plain runs leave uncovered, c × b - (b - 1) being the
            // number they cover; one lower node per missing upper node gets an extra index.
            var overs = k - (c * b - (b - 1));
            var hash = new List<int>();
            if(overs > 0)
            {
                while(hash.Count < overs)
                {
                    hash.TryAdd(getOverIndex.Invoke(hash.Count, b));
                }
            }

            for(int i = 0; i < b; i++)
            {
                var subList = new List<int>();

                int j = c;
                if(hash.Contains(i))
                {
                    j += 1;
                    hash.Remove(i);
                }

                for(int l = 0; l < j; l++)
                {
                    subList.Add(h + l);
                }

                list.Add(subList);
                // The next run starts on this run's last index, so neighbours share it.
                h += j - 1;
            }

            return list;
        }

        /// <summary>
        /// Inverts a distribution: the result has bottomCount lists, and list el collects every
        /// index i whose list contains el, so each el must be below bottomCount.
        /// </summary>
        public static List<List<int>> Reverse(List<List<int>> list, int bottomCount)
        {
            List<List<int>> newList = new List<List<int>>();

            for(int i = 0; i < bottomCount; i++)
            {
                newList.Add(new List<int>());
            }

            for(int i = 0; i < list.Count; i++)
            {
                var lst = list[i];
                for(int j = 0; j < lst.Count; j++)
                {
                    var el = lst[j];
                    newList[el].TryAdd(i);
                }
            }

            return newList;
        }

        /// <summary>
        /// For each lower node marked MoreThanOneRequired that has only one upper node, if its
        /// right neighbour has more than one, the neighbour gives up that shared index and the node
        /// adds the neighbour's first remaining index. Example: [2] with a neighbour [2,3,4]
        /// becomes [2,3], and the neighbour becomes [3,4]. The last node has no neighbour and stays
        /// as it is.
        /// </summary>
        public static void ApplyLimitations(List<List<int>> list, List<BranchLimit> limits)
        {
            for(int i = 0; i < list.Count; i++)
            {
                var limit = limits[i];
                if(limit == BranchLimit.None) continue;

                var lst = list[i];
                
                if(limit == BranchLimit.MoreThanOneRequired)
                {
                    if(lst.Count == 1)
                    {
                        var el = lst[0];

                        var neighbour = (i < list.Count - 1) ? list[i + 1] : null;

                        if(neighbour != null && neighbour.Count > 1)
                        {
                            neighbour.TryRemove(el);
                            lst.Add(neighbour.FirstItem());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each adjacent pair, with probability threshold, one upper index moves across the
        /// boundary: either the last index of the left list moves right, or the first index of the
        /// right list moves left. The move happens only if the giving list keeps at least one index
        /// and TryAdd on the receiving list succeeds.
        /// </summary>
        public static void RandomPermutations(List<List<int>> list, float threshold)
        {
            for(int i = 0; i < list.Count - 1; i++)
            {
                var c = list[i];
                var n = list[i + 1];

                if(UnityEngine.Random.value <= threshold)
                {
                    if(UnityEngine.Random.value > 0.5f)
                    {
                        if(c.Count > 1 && n.TryAdd(c.LastItem()))
                        {
                            c.RemoveAt(c.Count - 1);
                        }
                    }else
                    {
                        if(n.Count > 1 && c.TryAdd(n.FirstItem()))
                        {
                            n.RemoveAt(0);
                        }
                    }
                }
            }
        }
    }
}
