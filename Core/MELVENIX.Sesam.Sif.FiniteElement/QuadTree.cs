/*
 * Wraps a root QuadTreeNode built from the given rectangle. Insert starts each descent with a
 * fresh true flag and passes the tree-wide Contents list, and Query delegates to the root.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class QuadTree<T> where T : IQuadIndex
    {
        private readonly QuadTreeNode<T> _theQuadTreeRoot;

        public QuadTree(IBound rectangle)
        {
            _theQuadTreeRoot = new QuadTreeNode<T>(rectangle);
            Contents = new List<T>();
        }
        public List<T> Contents
        {
            get;
        }

        public void Insert(T item, double minimumArea)
        {
            bool onTheWayDown = true;
            _theQuadTreeRoot.Insert(item, minimumArea, ref onTheWayDown, Contents);
        }

        public List<T> Query(IBound area)
        {
            return _theQuadTreeRoot.Query(area);
        }
    }
}
