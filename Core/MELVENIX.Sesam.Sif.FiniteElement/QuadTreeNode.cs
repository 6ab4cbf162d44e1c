/*
 * Spatial index over rectangles that hold items exposing a Rectangle: each node covers a bounded
 * area, splits lazily into four equal children when the first item reaching it fits inside it, and
 * stores an item in the deepest node whose bounds fully contain it. Insert walks down from the
 * root, creating partitions on the way, and the shared ref flag onTheWayDown makes only one node
 * keep the item. Query walks the same tree, taking whole subtrees that lie inside the search area
 * and filtering item by item where the area only overlaps a node.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class QuadTreeNode<T> where T : IQuadIndex
    {
        public QuadTreeNode(IBound bounds)
        {
            // The node number is the Id of the bounds' centre point, not a counter kept by the
            // tree.
            QuadTreeNodeNumber = bounds.Centre.Id;
            QuadTreeNodeBounds = bounds;
            // Children are only ever added by CreateQuadTreePartition, four at a time, so a node
            // has either zero or four of them.
            Nodes = new List<QuadTreeNode<T>>(4);
            Contents = new List<T>();
        }

        public List<QuadTreeNode<T>> Nodes { get; }

        public List<T> Contents { get; }

        public int QuadTreeNodeNumber { get; }

        public IBound QuadTreeNodeBounds { get; }

        /// <summary>
        /// Callers pass onTheWayDown as true; it is cleared once the item is stored, and
        /// totalContents collects every stored item across the whole tree.
        /// </summary>
        public bool Insert(T item, double minimumArea, ref bool onTheWayDown, List<T> totalContents)
        {
            if (QuadTreeNodeBounds.Contains(item.Rectangle))
            {
                // Partitioning happens on first use; when the node is below the minimum area it
                // stays a leaf and the descent below is skipped.
                if (Nodes.Count <= 0)
                {
                    CreateQuadTreePartition(minimumArea);
                }

                if (Nodes.Count == 4)
                {
                    // The first child that fully contains the item takes it, and its result is
                    // returned without this node storing anything. An item that straddles the
                    // split lines fits no child and falls through to be stored here.
                    foreach (QuadTreeNode<T> qtn in Nodes)
                    {
                        if (qtn.QuadTreeNodeBounds.Contains(item.Rectangle))
                        {
                            if(qtn.Insert(item, minimumArea, ref onTheWayDown, totalContents))
                                return true;
                            return false;
                        }
                    }
                }
            }

            // This also runs when this node does not contain the item at all, so the root keeps
            // items lying outside its bounds.
            if (onTheWayDown)
            {
                Contents.Add(item);
                totalContents.Add(item);
                onTheWayDown = false;
            }
            return false;
        }

        public List<T> Query(IBound queryArea)
        {
            List<T> returnThis = new List<T>();
            // A node lying wholly inside the search area returns all its items unchecked; a node
            // only overlapping it checks each item; a disjoint node returns nothing, and its
            // subtree is skipped.
            if (queryArea.Contains(QuadTreeNodeBounds))
                returnThis.AddRange(SearchAreaContainsPartition(queryArea));
            else if (QuadTreeNodeBounds.Intersects(queryArea))
                returnThis.AddRange(PartitionContainsOrIntersectsSearchArea(queryArea));
            return returnThis;
        }

        private List<T> SearchAreaContainsPartition(IBound queryArea)
        {
            List<T> returnThis = new List<T>();
            if (Contents.Count>0)
                returnThis.AddRange(Contents);
            returnThis.AddRange(ContinueDownTheTree(queryArea));
            return returnThis;
        }

        private List<T> PartitionContainsOrIntersectsSearchArea(IBound queryArea)
        {
            List<T> returnThis = new List<T>();
            if(Contents.Count>0)
                foreach (T content in Contents)
                    if (queryArea.Contains(content.Rectangle))
                        returnThis.Add(content);
            returnThis.AddRange(ContinueDownTheTree(queryArea));
            return returnThis;
        }

        private List<T> ContinueDownTheTree(IBound queryArea)
        {
            List<T> returnThis = new List<T>();
            if(Nodes.Count>0)
                foreach (QuadTreeNode<T> partition in Nodes)
                    returnThis.AddRange(partition.Query(queryArea));
            return returnThis;
        }

        private void CreateQuadTreePartition(double minimumArea)
        {
            // Example: half extents 4 and 2 give 8, so with a minimum area of 10 the node stays a
            // leaf.
            if (QuadTreeNodeBounds.XDimHalf * QuadTreeNodeBounds.YDimHalf < minimumArea)
            {
                return;
            }

            // Each child centre is offset by half of the parent's half extent; for centre (0,0)
            // and half extents 4 and 2, children 1 to 4 are centred at (-2,-1), (2,-1), (-2,1) and
            // (2,1).
            Nodes.Add(
                new QuadTreeNode<T>(
                    QuadFactory.Create(1, 
                        (QuadTreeNodeBounds.Centre.X - QuadTreeNodeBounds.XDimHalf  / 2),  
                        (QuadTreeNodeBounds.Centre.Y - QuadTreeNodeBounds.YDimHalf  / 2),
                        (QuadTreeNodeBounds.XDimHalf),
                        (QuadTreeNodeBounds.YDimHalf))
                    )
            );

            Nodes.Add(
                new QuadTreeNode<T>(
                    QuadFactory.Create(2,
                        (QuadTreeNodeBounds.Centre.X + QuadTreeNodeBounds.XDimHalf / 2),
                        (QuadTreeNodeBounds.Centre.Y - QuadTreeNodeBounds.YDimHalf / 2),
                        (QuadTreeNodeBounds.XDimHalf),
                        (QuadTreeNodeBounds.YDimHalf))
                    )
            );

            Nodes.Add(
                new QuadTreeNode<T>(
                    QuadFactory.Create(3,
                        (QuadTreeNodeBounds.Centre.X - QuadTreeNodeBounds.XDimHalf / 2),
                        (QuadTreeNodeBounds.Centre.Y + QuadTreeNodeBounds.YDimHalf / 2),
                        (QuadTreeNodeBounds.XDimHalf),
                        (QuadTreeNodeBounds.YDimHalf))
                    )
            );

            Nodes.Add(
                new QuadTreeNode<T> (
                    QuadFactory.Create(4, 
                        (QuadTreeNodeBounds.Centre.X + QuadTreeNodeBounds.XDimHalf  / 2),  
                        (QuadTreeNodeBounds.Centre.Y + QuadTreeNodeBounds.YDimHalf  / 2),
                        (QuadTreeNodeBounds.XDimHalf),
                        (QuadTreeNodeBounds.YDimHalf))
                    )
            );
        }



    }
}
