/*
 * Adapts a WPF Viewport3D camera by holding one perspective and one orthographic camera and
 * switching which one the viewport shows. SetView writes position and directions to both cameras,
 * so switching projection keeps the view, while each Set...Projection method fills in one camera's
 * parameters and makes it current. Reads and writes go through Invoke so they run on the
 * dispatcher thread. Until Initialize supplies the viewport, the chosen camera is only remembered,
 * Orthographic reports false and projection changes raise no CameraChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class CameraImplementor : Implementor, ICameraImplementor
    {
        private readonly PerspectiveCamera perspectiveCamera;
        private readonly OrthographicCamera orthographicCamera;
        /// <summary>
        /// Last camera chosen by a Set...Projection call; Initialize hands it to the viewport when
        /// the viewport arrives after the projection was set.
        /// </summary>
        private ProjectionCamera currentCamera;
        private Viewport3D viewport;

        public CameraImplementor(Dispatcher dispatcher) : base(dispatcher)
        {
            // Both cameras are created through Invoke so they belong to the dispatcher thread,
            // like every later access to them.
            perspectiveCamera = Invoke(() => new PerspectiveCamera());
            orthographicCamera = Invoke(() => new OrthographicCamera());
        }

        /// <summary>
        /// Reads from whichever camera the viewport shows; with no viewport yet, the perspective
        /// camera's values are returned.
        /// </summary>
        public Geometry.Point3D Position => Invoke(() => Orthographic ? orthographicCamera.Position.ToOne() : perspectiveCamera.Position.ToOne());

        public Geometry.Vector3D LookDirection => Invoke(() => Orthographic ? orthographicCamera.LookDirection.ToOne() : perspectiveCamera.LookDirection.ToOne());

        public Geometry.Vector3D UpDirection => Invoke(() => Orthographic ? orthographicCamera.UpDirection.ToOne() : perspectiveCamera.UpDirection.ToOne());

        public double NearPlaneDistance => Invoke(() => Orthographic ? orthographicCamera.NearPlaneDistance : perspectiveCamera.NearPlaneDistance);

        public double FarPlaneDistance => Invoke(() => Orthographic ? orthographicCamera.FarPlaneDistance : perspectiveCamera.FarPlaneDistance);

        /// <summary>
        /// Decided by the type of the viewport's actual camera, not by currentCamera, so it stays
        /// false before Initialize.
        /// </summary>
        public bool Orthographic => Invoke(() => viewport?.Camera is OrthographicCamera);

        /// <summary>
        /// FieldOfView and Width always read their own camera, whichever projection is active.
        /// </summary>
        public double FieldOfView => Invoke(() => perspectiveCamera.FieldOfView);

        public double Width => Invoke(() => orthographicCamera.Width);

        public event EventHandler CameraChanged;

        internal void Initialize(Viewport3D source)
        {
            viewport = source;
            viewport.Camera = currentCamera;
        }

        /// <summary>
        /// Sets the near plane only on the camera currently shown; the other camera keeps its old
        /// value.
        /// </summary>
        public void EnableAutoClipWithNearDistance(double nearPlaneDistance)
        {
            Invoke(() => Orthographic ? orthographicCamera.NearPlaneDistance = nearPlaneDistance : perspectiveCamera.NearPlaneDistance = nearPlaneDistance);
        }

        public void DisableAutoClip()
        {
        }

        public void SetOrthographicProjection(double width, double nearPlaneDistance, double farPlaneDistance)
        {
            Invoke(() =>
            {
                orthographicCamera.Width = width;
                orthographicCamera.NearPlaneDistance = nearPlaneDistance;
                orthographicCamera.FarPlaneDistance = farPlaneDistance;

                SetCamera(orthographicCamera);
            });
        }

        public void SetPerspectiveProjection(double fieldOfView, double nearPlaneDistance, double farPlaneDistance)
        {
            Invoke(() =>
            {
                perspectiveCamera.FieldOfView = fieldOfView;
                perspectiveCamera.NearPlaneDistance = nearPlaneDistance;
                perspectiveCamera.FarPlaneDistance = farPlaneDistance;

                SetCamera(perspectiveCamera);
            });
        }

        /// <summary>
        /// Raises CameraChanged even when no viewport is attached, unlike a projection switch.
        /// </summary>
        public void SetView(Geometry.Point3D position, Geometry.Vector3D lookDirection, Geometry.Vector3D upDirection)
        {
            Invoke(() =>
            {
                perspectiveCamera.Position = position.ToMedia3D();
                perspectiveCamera.LookDirection = lookDirection.ToMedia3D();
                perspectiveCamera.UpDirection = upDirection.ToMedia3D();

                orthographicCamera.Position = position.ToMedia3D();
                orthographicCamera.LookDirection = lookDirection.ToMedia3D();
                orthographicCamera.UpDirection = upDirection.ToMedia3D();

                CameraChanged?.Invoke(this, new EventArgs());
            });
        }

        /// <summary>
        /// Called inside Invoke from the projection setters, so the inner Invoke runs inline
        /// because the thread already has access.
        /// </summary>
        private void SetCamera(ProjectionCamera camera)
        {
            currentCamera = camera;
            if (viewport is not null)
            {
                Invoke(() =>
                {
                    viewport.Camera = camera;
                    OnCameraChanged();
                });
            }
        }

        private void OnCameraChanged() => CameraChanged?.Invoke(this, EventArgs.Empty);
    }
}
