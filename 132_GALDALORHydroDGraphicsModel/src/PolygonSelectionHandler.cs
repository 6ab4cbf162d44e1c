/*
 * Gives polygon element models a part selection and a point selection behind ISelectionHandler.
 * Each lives in a private nested class that holds a reference back to the handler. The handler's
 * AddPart takes a polygon model, a panel style and a table of face index arrays, and that table
 * has the same type as the values the handler keeps per PolygonModel. The part selection has its
 * own AddPart, which requires the assembly index and superelement number and returns a
 * PolygonModel. Its private methods pass face indices as int arrays, combined with a
 * SelectionModifier, and group them per model with those two numbers.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel
{
    public class PolygonSelectionHandler : ISelectionHandler
    {
        private readonly PartSelectionPolygonModel partSelection;
        private readonly PointSelectionPolygonModel pointSelection;

        /// <summary>
        /// Keyed by PolygonModel; each value maps an int to a list of int arrays. This is the same
        /// type as AddPart's allElementFaceIndices, so the table holds one such value per model.
        /// </summary>
        private readonly IDictionary<PolygonModel, IDictionary<int, IList<int[]>>>
            polygonModelToAllElementFaceIndicesDict;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PolygonSelectionHandler(ElementModelRenderer elementModelRenderer, IGraphicsFactory factory)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearSelection()
        {
        }

        /// <summary>
        /// When the last two arguments are omitted, assemblyIndex is 1 and superelementNumber is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddPart(PolygonModel model, IGraphicsFactory factory, PanelStyle style,
            IDictionary<int, IList<int[]>> allElementFaceIndices, int assemblyIndex = 1, int superelementNumber = 0)
        {
        }

        public IPartSelection PartSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        public IPointSelection PointSelection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Because this class is private, code outside the handler can use it only through the
        /// IPointSelection interface.
        /// </summary>
        private class PointSelectionPolygonModel : IPointSelection
        {
            private readonly PolygonSelectionHandler handler;
            private readonly IGraphicsFactory factory;

            /// <summary>
            /// These two cuboid models are the only fields that are not readonly here, so they
            /// carry the preview and the selected state between calls.
            /// </summary>
            private CuboidModel previewCuboidModel;
            private CuboidModel selectedCuboidModel;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PointSelectionPolygonModel(ElementModelRenderer host, IGraphicsFactory factory,
                PolygonSelectionHandler handler)
            {
            }

            /// <summary>
            /// Same signature as the point-model handler's version, with select defaulting to
            /// false. The private GetPointModel below also has an optional select, but it takes no
            /// point type.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Model GetNearestPointModel(Point3D hitPoint, Model hitModel, bool select = false)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Point3D GetSelectedPoint()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public object GetSelectedInformation()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ClearSelection()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ClearPreviewSelection()
            {
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            private Model GetPointModel(Point3D point, bool select = false)
            {
                return null;
            }
        }

        private class PartSelectionPolygonModel : IPartSelection
        {
            private readonly PolygonSelectionHandler handler;
            /// <summary>
            /// Readonly and set to an empty list when declared, and the constructor does not
            /// reassign it, so the reference is never null and is never replaced. Each entry is a
            /// SelectedModel, which pairs a model with its superelement number and assembly index.
            /// </summary>
            private readonly IList<SelectedModel> selectableParts = new List<SelectedModel>();
            /// <summary>
            /// These two ints start at 0, the language default for fields. They hold the same pair
            /// of numbers that SelectedModel and PolygonModelSelectedFaces store for each part.
            /// </summary>
            private int selectedAssemblyIndex;
            private int selectedSuperElementNumber;


            [MethodImpl(MethodImplOptions.NoInlining)]
            public PartSelectionPolygonModel(ElementModelRenderer host,
                PolygonSelectionHandler handler)
            {
                this.handler = handler;
            }

            private IList<SelectedModel> SelectableParts
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return null;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public IEnumerable<Model> GetSelectedPartModels()
            {
                return null;
            }

            /// <summary>
            /// There are two overloads, chosen by the hit-test result type: a point hit or a part
            /// hit, each with a SelectionModifier.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void HandleHits(PointHitTestResult hitTestResult, SelectionModifier modifier)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void HandleHits(PartHitTestResult partHitTestResult, SelectionModifier modifier)
            {
            }

            /// <summary>
            /// Declared object? rather than the object returned by the point selections, so callers
            /// must allow for null here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public object? GetSelectedInformation()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ClearSelection()
            {
            }


            /// <summary>
            /// Unlike the handler's AddPart, this version has no default values, so the caller must
            /// always give both numbers.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal PolygonModel AddPart(PolygonModel model, IGraphicsFactory factory, PanelStyle style,
                int assemblyIndex, int superelementNumber)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private IEnumerable<(int ElementNumber, int FaceIndex, int GroupIndex)> GetSelectedElementInformation()
            {
                return null;
            }

            /// <summary>
            /// Takes one face index array and a modifier. AdjustModelFaceIndices has the same
            /// parameters plus the single PolygonModel they apply to.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AdjustAllPartsFaceIndices(int[] faceIndices, SelectionModifier modifier)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ClearAllPartSelections()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private IList<PolygonModelSelectedFaces> GetSelectedPartsFaceIndices()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void AdjustModelFaceIndices(PolygonModel partModel, int[] faceIndices, SelectionModifier modifier)
            {
            }

            /// <summary>
            /// Maps a hit point and a model to an int array, which is the same type that the
            /// AdjustAllPartsFaceIndices and AdjustModelFaceIndices methods take.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private int[] GetPointHitFaceIndices(Point3D hitPoint, Model geometryModel)
            {
                return null;
            }

            /// <summary>
            /// faceIndices has the type IList&lt;int[]&gt;, the same as the inner values of the
            /// handler's face index dictionary.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void ApplyFaceIndicesToModel(PolygonModel polygonModel, IList<int[]> faceIndices)
            {
            }

            /// <summary>
            /// A positional record. Equality compares PolygonModel, both ints and the SelectedFaces
            /// array by reference, not by its contents. So two instances whose arrays hold the same
            /// numbers but are different arrays are not equal.
            /// </summary>
            private record PolygonModelSelectedFaces(
                PolygonModel PolygonModel,
                int[] SelectedFaces,
                int AssemblyIndex,
                int SuperElementNumber);
        }
    }
}
