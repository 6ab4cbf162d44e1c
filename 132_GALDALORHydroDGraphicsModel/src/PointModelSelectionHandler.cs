/*
 * Puts a point selection and a part selection behind ISelectionHandler, exposed through
 * PartSelection and PointSelection. The handler keeps a set of point and OrderedPointType pairs,
 * and AddPointModel takes a list of the same tuple shape. The nested PointModelSelection receives
 * the handler in its constructor; as a nested type it can read the handler's private members. It
 * keeps two Model references of its own, one for the selection and one for the preview.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;

namespace GALDALOR.HydroD.GraphicsModel
{
    public class PointModelSelectionHandler : ISelectionHandler
    {
        private readonly PointModelSelection pointSelection;
        /// <summary>
        /// As a HashSet of value tuples, adding a pair equal to a stored one leaves one entry;
        /// tuple equality compares the point and the type together.
        /// </summary>
        private readonly HashSet<(Point3D Point, OrderedPointType Type)> points;
        private readonly IPartSelection partSelection;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PointModelSelectionHandler(SectionRenderer model, IGraphicsFactory factory)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPointModel(List<(Point3D Point, OrderedPointType Type)> pointModelPoints)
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearSelection()
        {
        }

        public class PointModelSelection : IPointSelection
        {
            private readonly IGraphicsFactory factory;
            private readonly PointModelSelectionHandler handler;
            /// <summary>
            /// These two are the only fields of this class that are not readonly, so they are the
            /// state that can change after construction.
            /// </summary>
            private Model selectedPointModel;
            private Model previewPointModel;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PointModelSelection(SectionRenderer section, PointModelSelectionHandler handler, IGraphicsFactory factory)
            {
            }

            /// <summary>
            /// select defaults to false. GetPointModel takes the same bool plus an
            /// OrderedPointType, which is the type half of the pairs in the handler's set.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Model GetNearestPointModel(Point3D hitPoint, Model hitModel, bool select = false)
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private Model GetPointModel(Point3D point, bool select, OrderedPointType pointType)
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
        }
    }
}
