/*
 * Spatial index over axis-aligned boxes. Insert pushes an item from the root into the first child
 * that wholly contains it, and stores it at the node where no child does. It is also stored at the
 * root when the root does not contain it. A node creates its eight children lazily, when it first
 * receives an item. Query collects stored items from each node its box overlaps, checking
 * individual items only where the overlap is partial. OctTree also keeps a flat list of every
 * inserted item.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class OctTree<T> where T : IOctIndex
    {
        private readonly OctTreeNode<T> _theOctTreeRoot;

        public OctTree(IBound box)
        {
            _theOctTreeRoot = new OctTreeNode<T>(box);
            // Each inserted item is added to this list exactly once, in insertion order, whichever
            // node stores it.
            Contents = new List<T>();
        }
        public List<T> Contents
        {
            get;
        }

        /// <summary>
        /// minimumBox reaches CreateOctTreePartition, where it is compared with the product of a
        /// node's half-extents.
        /// </summary>
        public void Insert(T item, double minimumBox)
        {
            // A fresh flag for each insert lets only the node where the descent stops store the
            // item.
            bool onTheWayDown = true;
            _theOctTreeRoot.Insert(item, minimumBox, ref onTheWayDown, Contents);
        }

        public List<T> Query(IBound area)
        {
            return _theOctTreeRoot.Query(area);
        }

    }

    public class OctTreeNode<T> where T : IOctIndex
    {
        /// <summary>
        /// Child nodes get numbers 1 to 8 from their bound's centre Id, which
        /// CreateOctTreePartition sets per octant.
        /// </summary>
        public OctTreeNode(IBound bounds)
        {
            OctTreeNodeNumber = bounds.Centre.Id;
            OctTreeNodeBounds = bounds;
            Nodes = new List<OctTreeNode<T>>(8);
            Contents = new List<T>();
        }
        public List<OctTreeNode<T>> Nodes
        {
            get;
        }
        public List<T> Contents
        {
            get;
        }

        public int OctTreeNodeNumber
        {
            get;
        }
        public IBound OctTreeNodeBounds
        {
            get;
        }

        /// <summary>
        /// When a child contains the item, this call returns that child's result without storing
        /// anything here. Falling through means one of three cases, and the item is then stored
        /// here: no child fits it because it straddles a child boundary, the node was too small to
        /// split, or this node does not contain it.
        /// </summary>
        public bool Insert(T item, double minimumArea, ref bool onTheWayDown, List<T> totalContents)
        {
            if (OctTreeNodeBounds.Contains(item.Box))
            {
                if (Nodes.Count <= 0)
                {
                    // Splitting is retried on each insert into a childless node, but a node
                    // refused for its size stays a leaf, since its size never changes.
                    CreateOctTreePartition(minimumArea);
                }

                // Guards the case where the size check left the node without children.
                if (Nodes.Count == 8)
                {
                    foreach (OctTreeNode<T> opt in Nodes)
                    {
                        if (opt.OctTreeNodeBounds.Contains(item.Box))
                        {
                            if (!opt.Insert(item, minimumArea, ref onTheWayDown, totalContents))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Only the stopping node reaches this point. It adds the item to its own list and the
            // tree-wide list, then clears the flag.
            if (onTheWayDown == true)
            {
                Contents.Add(item);
                totalContents.Add(item);
                onTheWayDown = false;
            }
            return false;
        }

        public List<T> Query(IBound queryBox)
        {
            List<T> contents = new List<T>();


            // A node wholly inside the query adds all its items without checking them. A partly
            // overlapping node checks each item. A node that does not overlap, touching included,
            // is skipped with its whole subtree, since children lie inside their parent.
            if (queryBox.Contains(OctTreeNodeBounds))
            {
                contents.AddRange(SearchBoxContainsPartition(queryBox));

            }
            else if (OctTreeNodeBounds.Intersects(queryBox))
            {   // Partition has contents inside or intersect, search box
                contents.AddRange(PartitionContainsOrIntersectsSearchBox(queryBox));
            }

            return contents;
        }

        private List<T> SearchBoxContainsPartition(IBound queryBox)
        {
            List<T> contents = new List<T>();
            if (Contents.Count > 0)
            {
                contents.AddRange(Contents);
            }

            contents.AddRange(ContinueDownTheTree(queryBox));
            return contents;
        }

        private List<T> PartitionContainsOrIntersectsSearchBox(IBound queryBox)
        {
            List<T> contents = new List<T>();

            if (Contents.Count > 0)
            {
                foreach (T cont in Contents)
                {
                    // Items straddling the query boundary are left out.
                    if (queryBox.Contains(cont.Box))
                    {
                        contents.Add(cont);
                    }
                }
            }

            contents.AddRange(ContinueDownTheTree(queryBox));

            return contents;
        }

        /// <summary>
        /// Each item lives in exactly one node, so the recursion never returns an item twice.
        /// </summary>
        private List<T> ContinueDownTheTree(IBound queryBox)
        {
            List<T> contents = new List<T>();
            if (Nodes.Count > 0)
            {
                foreach (OctTreeNode<T> node in Nodes)
                {
                    contents.AddRange(node.Query(queryBox));
                }
            }
            return contents;
        }

        /// <summary>
        /// Splits the box into eight octants, each with half the parent's edge lengths and its
        /// centre offset by a quarter edge along each axis. Passing the parent's half-extents as
        /// the children's full dimensions does this. For example, a parent centred at (0,0,0) with
        /// half-extents 2 gives child 1 centred at (−1,−1,−1) with half-extents 1.
        /// </summary>
        private void CreateOctTreePartition(double minimumVolume)
        {

            // The product of the half-extents is one eighth of the volume. A 4×4×4 box gives 2×2×2
            // = 8, so a minimumVolume of 10 stops the split, while 8 or less allows it.
            if (OctTreeNodeBounds.XDimHalf * OctTreeNodeBounds.YDimHalf * OctTreeNodeBounds.ZDimHalf < minimumVolume)
            {
                return;
            }

            // Children are numbered with X varying fastest, then Y, then Z, and Insert tries them
            // in this order.
            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(1,
                  OctTreeNodeBounds.Centre.X - OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y - OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z - OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(2,
                  OctTreeNodeBounds.Centre.X + OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y - OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z - OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(3,
                  OctTreeNodeBounds.Centre.X - OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y + OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z - OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(4,
                  OctTreeNodeBounds.Centre.X + OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y + OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z - OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(5,
                  OctTreeNodeBounds.Centre.X - OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y - OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z + OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(6,
                  OctTreeNodeBounds.Centre.X + OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y - OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z + OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(7,
                  OctTreeNodeBounds.Centre.X - OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y + OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z + OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));

            Nodes.Add(new OctTreeNode<T>(OctFactory.Create(8,
                  OctTreeNodeBounds.Centre.X + OctTreeNodeBounds.XDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Y + OctTreeNodeBounds.YDimHalf / 2.0,
                  OctTreeNodeBounds.Centre.Z + OctTreeNodeBounds.ZDimHalf / 2.0,
                  OctTreeNodeBounds.XDimHalf, OctTreeNodeBounds.YDimHalf, OctTreeNodeBounds.ZDimHalf)));
        }
    }
}
