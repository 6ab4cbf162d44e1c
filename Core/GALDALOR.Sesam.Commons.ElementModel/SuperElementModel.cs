/*
 * Holds a super element hierarchy as three pieces of shared state: a tree of hierarchy nodes, a
 * dictionary of super elements keyed by number, and the top-level entry of that dictionary. A
 * model is built either from a single number or by Load, which lets an ISuperElementProvider fill
 * the dictionary and return the tree. Geometry and mass queries run through TraverseSuperElements,
 * which walks the tree, accumulates each node's transformation and calls back once per placed
 * super element with its global matrix. Catalog queries such as sets, materials, thicknesses and
 * load cases read the dictionary directly, so each super element counts once however often the
 * tree places it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons.IO;
using GALDALOR.Belvara.Commons.ElementModel;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class SuperElementModel
    {
        public class ElementLoadingEventArgs : EventArgs
        {
            public string Path { get; set; }
            public int SuperElementType { get; set; }
        }

        /// <summary>
        /// Handed to the provider in LoadInternal; the ElementLoading callback rides along with the
        /// inherited progress and error settings.
        /// </summary>
        public class LoadingOptions : SuperElementLoadingOptions
        {
            public EventHandler<ElementLoadingEventArgs> ElementLoading { get; set; }
        }

        /// <summary>
        /// Root of the tree that TraverseSuperElements walks; a node marked Model points into sn by
        /// its super element number.
        /// </summary>
        private SuperElementHierarchyNode sm;
        /// <summary>
        /// Super elements by number; a number appears once here even when several tree nodes place
        /// it.
        /// </summary>
        private Dictionary<int, SuperElement> sn;
        /// <summary>
        /// Top-level super element; its base coordinate system origin is the pivot for the symmetry
        /// mirrors in TraverseSuperElements.
        /// </summary>
        private SuperElement so;

        /// <summary>
        /// Starts a one-element model: the dictionary, the top-level entry and the root node all
        /// use seltyp.
        /// </summary>
        public SuperElementModel(int seltyp)
        {
            sn = new Dictionary<int, SuperElement> { [seltyp] = new SuperElement(seltyp) };
            so = sn[seltyp];
            sm = new SuperElementHierarchyNode(seltyp, null);
        }

        /// <summary>
        /// Leaves all three fields null; Load calls LoadInternal right after it, and members used
        /// before that would dereference null.
        /// </summary>
        protected SuperElementModel()
        { }

        public SuperElementHierarchyNode Root
        {
            get { return sm; }
            private set
            {
                sm = value;
            }
        }

        public Dictionary<int, SuperElement> SuperElements
        {
            get { return sn; }
            private set
            {
                sn = value;
            }
        }

        /// <summary>
        /// Flattened from the dictionary, so sets are listed once per super element and without any
        /// hierarchy transform.
        /// </summary>
        public IEnumerable<Set> Sets
        {
            get { return sn.Values.SelectMany(x => x.Sets); }
        }

        public SuperElement TopLevelSuperElement
        {
            get { return so; }
            private set
            {
                so = value;
            }
        }

        public IEnumerable<Material> Materials
        {
            get { return sn.Values.SelectMany(se => se.Materials); }
        }

        public IEnumerable<Thickness> Thicknesses
        {
            get { return sn.Values.SelectMany(se => se.Thicknesses); }
        }

        public static SuperElementModel Create(int superElementNumber)
        { return new SuperElementModel(superElementNumber); }

        public static SuperElementModel Load(ISuperElementProvider provider,
            EventHandler<SifReader.ReadProgressEventArgs> progressChanged = null,
            EventHandler<ElementLoadingEventArgs> elementLoading = null,
            EventHandler<ErrorArgs> errorHandler = null,
            bool throwExceptionOnError = false)
        {
            // Packs the loose arguments into LoadingOptions; other option properties keep their
            // defaults.
            return Load(provider, new LoadingOptions { ProgressChanged = progressChanged, ElementLoading = elementLoading, ErrorHandler = errorHandler, ThrowExceptionOnError = throwExceptionOnError });
        }
        public static SuperElementModel Load(ISuperElementProvider provider, LoadingOptions options)
        {
            var model = new SuperElementModel();
            model.LoadInternal(provider, options);
            return model;
        }

        public void AddModel(SuperElementModel model, Matrix3D transformation)
        { }

        public Rect3D GetBoundingBox()
        {
            // Stays the default Rect3D when no PositionedElement contributes a point; the started
            // flag keeps that default out of any real result.
            Rect3D bounds = new Rect3D();
            bool started = false;
            TraverseElements((e, m) =>
            {
                if (e is PositionedElement p)
                {
                    foreach (Point3D local in p.GetPoints())
                    {
                        // m is the instance's global matrix, so a super element placed twice adds
                        // its points twice at two positions.
                        Point3D point = local.Transform(m);
                        // The first point starts the box; later points are added to it.
                        if (!started)
                        {
                            bounds = new Rect3D(point.X, point.Y, point.Z, 0, 0, 0);
                            started = true;
                        }
                        else
                            bounds.Union(point);
                    }
                }
            });

            return bounds;
        }

        public string GetLoadCaseName(int lc)
        {
            // Searches super elements in dictionary order and returns the first match; an unknown
            // number gives null.
            return sn.Values.SelectMany(se => se.LoadCases).FirstOrDefault(c => c.LoadCaseNumber == lc)?.Name;
        }

        public HashSet<int> GetLoadCases()
        {
            // The set merges equal load case numbers defined in different super elements.
            return new HashSet<int>(sn.Values.SelectMany(se => se.LoadCases.Select(c => c.LoadCaseNumber)));
        }

        public MassMatrix GetMassMatrix(Plane? crossSection = null, Action<double> progressAction = null)
        {
            MassMatrix massMatrix = new MassMatrix();
            // A separate full traversal counts placements so progress ends at 100; with 4
            // placements it reports 25, 50, 75, 100. With none the callback never runs, so there
            // is no division by zero.
            int numberOfSuperElements = CountSuperElements();
            int i = 0;
            TraverseSuperElements((shn, se, transform) =>
            {
                // Each placement's matrix is moved into the global frame, and only its centre of
                // gravity and mass feed the total.
                MassMatrix superElementMassMatrix = se.CalculateMassMatrix(crossSection);
                superElementMassMatrix.Transform(transform);
                massMatrix.Add(superElementMassMatrix.CalculateCenterOfGravity(), superElementMassMatrix.Mass);
                progressAction?.Invoke(++i * 100.0 / numberOfSuperElements);
            });
            return massMatrix;
        }

        public MassMatrix GetMassMatrix(IList<Plane> crossSections)
        {
            MassMatrix massMatrix = new MassMatrix();
            TraverseSuperElements((shn, se, transform) =>
            {
                MassMatrix superElementMassMatrix = se.CalculateMassMatrix(crossSections);
                superElementMassMatrix.Transform(transform);
                massMatrix.Add(superElementMassMatrix.CalculateCenterOfGravity(), superElementMassMatrix.Mass);
            });
            return massMatrix;
        }

        public bool HasDummyHydroPressure() => true;

        public void TraverseElements(Action<Element, Matrix3D> action)
        {
            // Elements of a super element placed n times are visited n times, each with that
            // placement's matrix.
            TraverseSuperElements((shn, sel, m) => sel.Elements.ForEach(e => action(e, m)));
        }

        public void TraverseElements<T>(Action<T, Matrix3D> action) where T : Element
        {
            TraverseSuperElements((shn, sel, m) =>
            {
                // Only elements of type T reach the action; the rest are skipped.
                foreach (Element e in sel.Elements.Where(e => e is T))
                    action((T)e, m);
            });
        }

        public void TraverseSuperElements(Action<SuperElementHierarchyNode, SuperElement, Matrix3D> action)
        {
            // No mirrors and a zero translation, so each placement is reported once.
            TraverseSuperElements(false, false, Vector3D.Zero, action);
        }

        public void TraverseSuperElements(bool symmetryYz, bool symmetryXz, Vector3D translation, Action<SuperElementHierarchyNode, SuperElement, Matrix3D> action)
        {
            // transforms holds one matrix per copy of the model; each mirror doubles it, so both
            // flags give four copies: identity, the YZ mirror, the XZ mirror and both mirrors
            // combined.
            List<Matrix3D> transforms = new List<Matrix3D>();
            Matrix3D translationTransform = new Matrix3D();
            if (symmetryYz || symmetryXz || translation != Vector3D.Zero)
            {
                // Only the origin of the base coordinate system is used, so the mirror planes pass
                // through that origin and keep global orientation.
                Xyz baseCoordinate = TopLevelSuperElement.BaseCoordinateSystem.ToXyz();
                Xyz toPlaneXyz = Xyz.Identity;
                toPlaneXyz.Translate(baseCoordinate.Origin);
                Xyz fromPlaneXyz = toPlaneXyz.GetInverse();
                transforms.Add(Matrix3D.Identity);

                if (symmetryYz)
                {
                    List<Matrix3D> newTransforms = new List<Matrix3D>();
                    // Mirrors are collected in newTransforms and appended after the loop, so the
                    // list is not changed while being enumerated and each existing copy gains
                    // exactly one mirrored twin.
                    foreach (Matrix3D t in transforms)
                    {
                        Matrix3D transform = t.Clone();
                        transform = Matrix3D.Multiply(transform, fromPlaneXyz);
                        // Negating x reflects across the YZ plane between the moves to and from
                        // the base origin.
                        transform = Matrix3D.Multiply(transform, Matrix3D.CreateScaling(new Vector3D(-1, 1, 1)));
                        transform = Matrix3D.Multiply(transform, toPlaneXyz);

                        newTransforms.Add(transform);
                    }

                    transforms.AddRange(newTransforms);
                }

                if (symmetryXz)
                {
                    List<Matrix3D> newTransforms = new List<Matrix3D>();
                    foreach (Matrix3D t in transforms)
                    {
                        Matrix3D transform = t.Clone();
                        transform = Matrix3D.Multiply(transform, fromPlaneXyz);
                        // Negating y reflects across the XZ plane; applied after the YZ step, it
                        // also mirrors the YZ copy.
                        transform = Matrix3D.Multiply(transform, Matrix3D.CreateScaling(new Vector3D(1, -1, 1)));
                        transform = Matrix3D.Multiply(transform, toPlaneXyz);

                        newTransforms.Add(transform);
                    }

                    transforms.AddRange(newTransforms);
                }

                if (translation != Vector3D.Zero)
                    translationTransform.Translate(translation);
            }
            else
            {
                transforms.Add(Matrix3D.Identity);
            }

            TraverseSuperElements(Root, (shn, s, transform) =>
            {
                foreach (Matrix3D t in transforms)
                {
                    // The action runs once per entry in transforms for every placement, with the
                    // placement's hierarchy matrix combined with the copy matrix.
                    Matrix3D m = Matrix3D.Multiply(transform, t);
                    m = Matrix3D.Multiply(m, translationTransform);
                    action(shn, s, m);
                }
            }, Matrix3D.Identity);
        }

        /// <summary>
        /// Triangulate super element model
        /// </summary>
        public TriangulatedModel Triangulate(int loadCase = 1)
        {
            // Only the first super element in dictionary order is triangulated, with no hierarchy
            // transforms and no other super elements.
            return SuperElements.Values.First().Triangulate(loadCase);
        }

        /// <summary>
        /// Scale length and density by given scale factors. Length scale factor applies to positions, forces, moments,
        /// displacements, material parameters. Density scale factor applies to density and element thicknesses.
        /// </summary>
        public void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            // Scaling each dictionary entry once affects every placement of it in the tree.
            foreach (SuperElement se in this.SuperElements.Values)
                se.Scale(lengthScaleFactor, densityScaleFactor);
        }

        /// <summary>
        /// Counts placements in the tree, not dictionary entries.
        /// </summary>
        private int CountSuperElements()
        {
            int n = 0;
            TraverseSuperElements((s, e, t) => { ++n; });
            return n;
        }

        private void LoadInternal(ISuperElementProvider provider, LoadingOptions options)
        {
            if (provider == null)
                throw new ArgumentException("Failed to load super element model, provider is null.");

            // The provider fills this fresh dictionary during Load, so the top-level lookup must
            // come after that call; a number it did not add throws KeyNotFoundException.
            sn = new Dictionary<int, SuperElement>();

            Root = provider.Load(options, sn);
            TopLevelSuperElement = sn[provider.TopLevelSuperElementNumber];
        }

        private void TraverseSuperElements(SuperElementHierarchyNode parent, Action<SuperElementHierarchyNode, SuperElement, Matrix3D> action, Matrix3D matrix)
        {
            // Only nodes marked Model yield a super element, and the action gets the result of
            // CloneWithChildren rather than the dictionary entry; other nodes only pass their
            // transformation down.
            SuperElement se = parent.Model ? sn[parent.SuperElement.Value].CloneWithChildren() : null;
            if (parent.Transformation != null)
                matrix = Matrix3D.Multiply(parent.Transformation, matrix);
            foreach (SuperElementHierarchyNode node in parent.Nodes)
                TraverseSuperElements(node, action, matrix);
            if (se != null)
                action(parent, se, matrix);
        }

        /// <summary>
        /// Get all points (nodes) in model.
        /// </summary>
        public List<Point3D> GetAllPoints()
        {
            List<Point3D> allPoints = new List<Point3D>();

            this.TraverseSuperElements((node, se, matrix) =>
            {
                // Nodes are built on demand when absent.
                if (se.Nodes == null)
                    se.Initialize();

                // Add transformed node position
                allPoints.AddRange(se.Nodes.Select(n => matrix.Transform(n.Position)));
            });

            return allPoints;
        }

        /// <summary>
        /// assemblyIndex counts placements in traversal order from zero; in the A, B, R example
        /// index 2 gives R. The walk always runs to the end, and a negative or too large index
        /// throws ArgumentNullException.
        /// </summary>
        public (SuperElementHierarchyNode Node, SuperElement SuperElement, Matrix3D Transform) GetSuperElementAndTransform(int assemblyIndex)
        {
            {
                int i = 0;
                SuperElement? superElement = null;
                Matrix3D transform = new Matrix3D();
                SuperElementHierarchyNode? node = null;
                this.TraverseSuperElements((shn, se, m) =>
                {
                    if (i == assemblyIndex)
                    {
                        superElement = se;
                        node = shn;
                        transform = m;
                    }
                    ++i;
                });

                if (superElement is null || node is null)
                    throw new ArgumentNullException(nameof(superElement));
                return (node, superElement, transform);
            }

        }
    }
}
