/*
 * Abstract base for models whose mesh is rebuilt by a subclass. It owns one GeometryModel3D inside
 * a ModelVisual3D and applies the front Material, using a magenta double-sided default when none
 * is usable. Whenever the base class calls UpdateModel, it runs UpdateGeometry on that element
 * inside Invoke.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public abstract class MeshModelImplementor : ModelImplementor
    {
        static readonly System.Windows.Media.Media3D.Material defaultMaterial = MaterialBuilder.CreateMaterial(Brushes.Magenta, 100, 255, isDoubleSided: true);

        MaterialImplementor materialImplementor;
        private GeometryModel3D modelElement;

        protected MeshModelImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            Invoke(() =>
            {
                modelElement = new GeometryModel3D { Material = defaultMaterial };
                VisualElement = new ModelVisual3D { Content = modelElement };
            });
        }

        public IMaterialImplementor Material
        {
            set
            {
                // A value that is not a MaterialImplementor is stored as null, which shows the
                // magenta default.
                materialImplementor = value as MaterialImplementor;
                Invoke(() => modelElement.Material = materialImplementor?.Material ?? defaultMaterial);
            }
        }

        public override bool IsTransparent()
        {
            return materialImplementor?.IsTransparent() ?? false;
        }

        public override OBBEBEX.One.Geometry.Rect3D GetBounds()
        {
            if (!IncludeInBounds)
            {
                return OBBEBEX.One.Geometry.Rect3D.Empty;
            }

            // Reflects whatever geometry the last UpdateGeometry left, and returns Empty while it
            // is null.
            return Invoke(() => modelElement.Geometry?.Bounds.ToOne() ?? OBBEBEX.One.Geometry.Rect3D.Empty);
        }

        protected override IEnumerable<Model3D> GetVisualModels()
        {
            yield return modelElement;
        }

        protected override void UpdateModel()
        {
            // This must be done on the UI thread
            Invoke(() => UpdateGeometry(modelElement));
        }

        /// <summary>
        /// Subclasses replace target.Geometry here; it is only called from UpdateModel, inside
        /// Invoke.
        /// </summary>
        protected abstract void UpdateGeometry(GeometryModel3D target);
    }
}
