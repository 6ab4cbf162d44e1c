/*
 * Wraps a WPF cutting-plane group, converting between the library's plane type and Plane3D and
 * mapping a rejection count onto the group's And/Or operation. When more than one plane must
 * reject a pixel, the group uses And and the plane normals are stored negated. The planesFlipped
 * flag records whether the stored planes are currently negated, so UpdatePlanes flips them only
 * when the mode changes. Setting Planes and setting the count both end in UpdatePlanes, which
 * restores that state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Plane = OBBEBEX.One.Geometry.Plane;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class CutPlanesImplementor : Implementor, ICutPlanesImplementor
    {
        private readonly CuttingPlaneGroup cutPlaneGroup;

        private int minimumNumberOfPlanesRequiredForPixelToBeRejected;
        private bool planesFlipped;

        public CutPlanesImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
            cutPlaneGroup = new CuttingPlaneGroup();

            minimumNumberOfPlanesRequiredForPixelToBeRejected = 1;
            planesFlipped = false;
        }

        /// <summary>
        /// Exposes the group itself as the scene element to add to the visual tree.
        /// </summary>
        public ModelVisual3D ModelElement => cutPlaneGroup;

        public IList<Plane> Planes
        {
            // Returns the planes as currently stored, so in And mode the normals come back
            // negated.
            get { return cutPlaneGroup.CuttingPlanes.Select(ConvertFromPlane3DToPlane).ToList(); }
            set
            {
                Invoke(() => cutPlaneGroup.CuttingPlanes = value is { } ? value.Select(ConvertFromPlaneToPlane3D).ToList() : null);
                // New planes arrive unflipped, so the flag is reset and UpdatePlanes flips them
                // when in And mode.
                planesFlipped = planesFlipped && value is null;
                UpdatePlanes();
            }
        }

        public int MinimumNumberOfPlanesRequiredForPixelToBeRejected
        {
            get
            {
                return minimumNumberOfPlanesRequiredForPixelToBeRejected;
            }
            set
            {
                minimumNumberOfPlanesRequiredForPixelToBeRejected = value;
                // Counts above 1 select And, while 1 or less select Or. For example, 2 gives And
                // and triggers a flip in UpdatePlanes, and going back to 1 flips the normals back.
                var op = minimumNumberOfPlanesRequiredForPixelToBeRejected > 1 ? CuttingOperation.And : CuttingOperation.Or;
                Invoke(() => cutPlaneGroup.Operation = op);

                UpdatePlanes();
            }
        }

        #region Implementation of ICutPlanesImplementor

        public void BeginInit()
        {

        }

        public void EndInit()
        {


        }

        public bool IsEnabled
        {
            get { return cutPlaneGroup.IsEnabled; }
            set
            {
                Invoke(() => cutPlaneGroup.IsEnabled = value);
            }
        }

        /// <summary>
        /// Negates each normal while keeping its position, then assigns a new list that replaces
        /// the group's plane collection rather than editing it.
        /// </summary>
        private void FlipPlaneNormals()
        {
            Invoke(() =>
            {
                var flippedPlanes = new List<Plane3D>();
                foreach (var plane in cutPlaneGroup.CuttingPlanes)
                {
                    var flippedNormal = plane.Normal * -1.0;
                    flippedPlanes.Add(new Plane3D(plane.Position, flippedNormal));
                }
                cutPlaneGroup.CuttingPlanes = flippedPlanes;
            });
        }

        public void UpdatePlanes()
        {
            // Flips only on a transition: into And mode when not yet flipped, or back to exactly 1
            // when flipped. Repeated calls in the same mode change nothing.
            if (minimumNumberOfPlanesRequiredForPixelToBeRejected > 1 && !planesFlipped)
            {
                FlipPlaneNormals();
                planesFlipped = true;
            }
            else if (minimumNumberOfPlanesRequiredForPixelToBeRejected == 1 && planesFlipped)
            {
                FlipPlaneNormals();
                planesFlipped = false;
            }
        }

        #endregion

        #region Private methods
        private static Plane3D ConvertFromPlaneToPlane3D(Plane plane)
        {
            return new Plane3D(new System.Windows.Media.Media3D.Point3D(plane.Position.X, plane.Position.Y, plane.Position.Z), new System.Windows.Media.Media3D.Vector3D(plane.Normal.X, plane.Normal.Y, plane.Normal.Z));
        }

        private static Plane ConvertFromPlane3DToPlane(Plane3D plane)
        {
            return new Plane(new Point3D(plane.Position.X, plane.Position.Y, plane.Position.Z), new Vector3D(plane.Normal.X, plane.Normal.Y, plane.Normal.Z));
        }
        #endregion
    }
}
