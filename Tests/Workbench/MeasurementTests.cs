/*
 * Tests the distance and angle gesture recognizers against a fake view. View holds a polygon built
 * from given vertices and a table of hit points keyed by screen x, so a click at an x lands on a
 * chosen 3D point. Click sends a left mouse down and up and reports whether the down was handled.
 * The recognizers advance state with each click and hand finished measurements to a
 * MeasurementManager, which reaches the view through the lambda it is given.
 */
using GALDALOR.Sesam.Commons.Workbench.UI.Visualization.Measurement;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.GestureManager;
using Point = OBBEBEX.One.Geometry.Point;

namespace Tests.Workbench
{
    // 126: distance and angle measurement on the 3D view, driven by the view's input events as the
    // visualization view model hands them to its gesture recognizers.
    [Collection("Measurement")]
    public class MeasurementTests
    {
        /// <summary>
        /// A minimal view whose hit test is driven by a table rather than by geometry.
        /// </summary>
        private sealed class View : IVisualizationView
        {
            /// <summary>
            /// The hit points are keyed by screen X only; Click always sends y = 0.
            /// </summary>
            public readonly Dictionary<double, Point3D> HitsByScreenX = new();
            /// <summary>
            /// The root holds just the polygon, so the tests can check that no extra composite is
            /// left in it after measuring.
            /// </summary>
            public readonly CompositeModel Root = new(null);
            public readonly PolygonModel Polygon = new();

            public View(params Point3D[] vertices)
            {
                Polygon.Positions = vertices;
                Root.Add(Polygon);
            }

            public IGraphicsFactory Factory => null;
            public Model Model => Root;
            public Camera Camera => null;
            public ISelectionManager SelectionManager => null;
            public int Invalidated { get; private set; }

            /// <summary>
            /// Yields at most one hit, always on the polygon. It yields nothing when the clicked X
            /// has no entry.
            /// </summary>
            public IEnumerable<PointHitTestResult> HitTest(Point position, HitTestOptions options = null) =>
                HitsByScreenX.TryGetValue(position.X, out var hit)
                    ? new[] { new PointHitTestResult { Model = Polygon, Position = hit } }
                    : Array.Empty<PointHitTestResult>();

            public void Invalidate() => Invalidated++;
        }

        private static bool Click(GestureRecognizer recognizer, View view, double screenX, ModifierKeys keys = ModifierKeys.None)
        {
            // Only the mouse down's handled flag is returned; the mouse up's result is ignored.
            var handled = recognizer.Handle(view, new MouseDownArgs { Button = MouseButton.Left, Position = new Point(screenX, 0), ModifierKeys = keys });
            recognizer.Handle(view, new MouseUpArgs { Button = MouseButton.Left, Position = new Point(screenX, 0), ModifierKeys = keys });
            return handled;
        }

        [Fact]
        public void DistanceSnapsClicksToVerticesAndIsHeldByTheManager()
        {
            // A 3-4-5 right triangle in the z = 0 plane.
            var view = new View(new Point3D(0, 0, 0), new Point3D(3, 0, 0), new Point3D(3, 4, 0));
            // The clicks at x = 1 and x = 2 land near (0,0,0) and (3,4,0) and should snap to them.
            // The click at x = 3 places the annotation.
            view.HitsByScreenX[1] = new Point3D(0.1, 0.1, 0);
            view.HitsByScreenX[2] = new Point3D(2.9, 3.8, 0);
            view.HitsByScreenX[3] = new Point3D(1, 3, 0);
            // A new composite is passed in for the manager's own graphics. The view is reached
            // through the lambda.
            var manager = new MeasurementManager(new CompositeModel(null), () => view);
            var recognizer = new MeasurementGestureRecognizer(manager) { Unit = "mm", Precision = 0 };

            // The states go Idle → PickingB → PlacingAnnotation → Idle.
            Assert.True(Click(recognizer, view, 1));
            Assert.Equal(MeasurementState.PickingB, recognizer.State);
            Assert.True(Click(recognizer, view, 2));
            Assert.Equal(MeasurementState.PlacingAnnotation, recognizer.State);
            Assert.True(Click(recognizer, view, 3));

            var measurement = Assert.Single(manager.Measurements);
            Assert.Equal(new Point3D(0, 0, 0), measurement.PointA);
            Assert.Equal(new Point3D(3, 4, 0), measurement.PointB);
            // The distance is √(3² + 4²) = 5, checked to nine decimals.
            Assert.Equal(5, measurement.Distance, 9);
            // A distance of 5 is shown as 5000 with unit mm at precision 0. "F0" is formatted in
            // the current culture, like the value it is compared with.
            Assert.Equal(5000.ToString("F0") + " mm", measurement.FormatDistance());
            Assert.Equal(MeasurementState.Idle, recognizer.State);
            Assert.DoesNotContain(view.Root.Children, c => c is CompositeModel);
        }

        [Fact]
        public void CoincidentOrMissedSecondEndIsRefusedEscapeCancelsAndAltPicksTheRawPosition()
        {
            // A single segment from 0 to 10 on the x axis.
            var view = new View(new Point3D(0, 0, 0), new Point3D(10, 0, 0));
            // The hits at x = 1 (0.5) and x = 2 (0.2) both lie nearest (0,0,0). The hit at x = 3
            // (9.9) lies nearest (10,0,0). x = 9 has no hit at all.
            view.HitsByScreenX[1] = new Point3D(0.5, 0, 0);
            view.HitsByScreenX[2] = new Point3D(0.2, 0, 0);
            view.HitsByScreenX[3] = new Point3D(9.9, 0, 0);
            var manager = new MeasurementManager(new CompositeModel(null), () => view);
            var recognizer = new MeasurementGestureRecognizer(manager);
            var cancelled = false;
            recognizer.MeasurementCancelled += () => cancelled = true;

            Assert.True(Click(recognizer, view, 1));
            // The refused clicks return false and leave the state at PickingB.
            Assert.False(Click(recognizer, view, 2), "the second end snapping onto the first is refused");
            Assert.False(Click(recognizer, view, 9), "a click on nothing with no highlighted vertex is refused");
            Assert.Equal(MeasurementState.PickingB, recognizer.State);
            // Escape is handled, raises MeasurementCancelled and returns the recognizer to Idle.
            Assert.True(recognizer.Handle(view, new KeyDownArgs { Key = GestureKey.Escape }));
            Assert.True(cancelled);
            Assert.Equal(MeasurementState.Idle, recognizer.State);
            // Only the polygon remains under the root after cancelling.
            Assert.Single(view.Root.Children);

            // With Alt held, the first end keeps the raw 0.5. The second end snaps to 10, giving
            // 10 − 0.5 = 9.5. The third click places the annotation.
            Assert.True(Click(recognizer, view, 1, ModifierKeys.Alt));
            Assert.True(Click(recognizer, view, 3));
            Assert.True(Click(recognizer, view, 3));
            Assert.Equal(9.5, Assert.Single(manager.Measurements).Distance, 9);
        }

        [Fact]
        public void AngleAtTheSecondPickBetweenTheOtherTwo()
        {
            // Ray ends at (1,0,0) and (1,1,0), with the corner at the origin.
            var view = new View(new Point3D(1, 0, 0), new Point3D(0, 0, 0), new Point3D(1, 1, 0));
            view.HitsByScreenX[1] = new Point3D(0.9, 0, 0);
            view.HitsByScreenX[2] = new Point3D(0.05, 0.05, 0);
            view.HitsByScreenX[3] = new Point3D(1, 0.9, 0);
            var manager = new MeasurementManager(new CompositeModel(null), () => view);
            var recognizer = new AngleMeasurementGestureRecognizer(manager) { Precision = 2, Unit = "rad" };

            // The clicks pick the first ray's end, then the corner, then the second ray's end. The
            // third click completes the angle; no annotation click follows.
            Assert.True(Click(recognizer, view, 1));
            Assert.True(Click(recognizer, view, 2));
            Assert.Equal(AngleMeasurementState.PickingRayB, recognizer.State);
            Assert.True(Click(recognizer, view, 3));

            var angle = Assert.Single(manager.AngleMeasurements);
            Assert.Equal(new Point3D(0, 0, 0), angle.Vertex);
            // The angle between (1,0,0) and (1,1,0) is 45°. Shown in radians with two decimals,
            // that is π/4 ≈ 0.79.
            Assert.Equal(45, angle.AngleDegrees, 9);
            Assert.Equal((Math.PI / 4).ToString("F2") + " rad", angle.FormatAngle());

            // After Clear, the manager's Count is 0.
            manager.Clear();
            Assert.Equal(0, manager.Count);
        }
    }
}
