/*
 * Wraps a WPF GeometryModel3D in a ModelVisual3D and maps the implementor's Geometry, Material and
 * BackMaterial onto it, using a cyan double-sided default whenever no usable material is given.
 * Every write to the WPF element goes through Invoke. The back face follows the front Material
 * until a non-null BackMaterial is set, and setting BackMaterial back to null returns the back
 * face to the front material. Bounds come from the mesh's own Bounds, either raw or passed through
 * the owning Model's Transform.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class MeshGeometryModelImplementor : ModelImplementor, IMeshGeometryModelImplementor
    {
        private static readonly System.Windows.Media.Media3D.Material defaultMaterial = MaterialBuilder.CreateMaterial(Brushes.Cyan, 100, 255, isDoubleSided: true);
        private GeometryModel3D modelElement;
        /// <summary>
        /// True once a non-null BackMaterial has been set; while false, the Material setter also
        /// writes the back face.
        /// </summary>
        private bool hasBackMaterial;
        private MaterialImplementor materialImplementor;
        private IMeshGeometryImplementor geometry;
        public MeshGeometryModelImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            Invoke(delegate
            {
                modelElement = new GeometryModel3D
                {
                    Material = defaultMaterial,
                    BackMaterial = defaultMaterial
                };
                VisualElement = new ModelVisual3D
                {
                    Content = modelElement
                };
            });
        }

        public IMaterialImplementor BackMaterial
        {
            set
            {
                hasBackMaterial = value != null;
                if (!hasBackMaterial)
                {
                    // Null re-links the back face to the current front material, or to the default
                    // if there is none.
                    Invoke(() => modelElement.BackMaterial = materialImplementor?.Material ?? defaultMaterial);
                }
                else
                {
                    // A value that is not a MaterialImplementor still counts as set, so the back
                    // face shows the default and stops following Material.
                    Invoke(() => modelElement.BackMaterial = (value as MaterialImplementor)?.Material ?? defaultMaterial);
                }
            }
        }

        public IMeshGeometryImplementor Geometry
        {
            get
            {
                return geometry;
            }
            set
            {
                geometry = value;
                // The field keeps the value as given, but the element only gets a mesh from a
                // GeometryImplementor; any other value, or null, clears the displayed geometry.
                Invoke(() => modelElement.Geometry = (value as GeometryImplementor)?.MeshGeometry3D);
            }
        }

        public IMaterialImplementor Material
        {
            set
            {
                // A value of another type is stored as null, so the default material is shown and
                // IsTransparent returns false.
                materialImplementor = value as MaterialImplementor;
                Invoke(() => modelElement.Material = materialImplementor?.Material ?? defaultMaterial);
                if (!hasBackMaterial)
                {
                    Invoke(() => modelElement.BackMaterial = materialImplementor?.Material ?? defaultMaterial);
                }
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

            return Invoke(() => modelElement.Geometry?.Bounds.ToOne() ?? OBBEBEX.One.Geometry.Rect3D.Empty);
        }

        public override OBBEBEX.One.Geometry.Rect3D GetBoundsWithTransformation()
        {
            if (!IncludeInBounds)
            {
                return OBBEBEX.One.Geometry.Rect3D.Empty;
            }
            // The transform is read from the owning Model before Invoke, so Model must already be
            // set when bounds are included.
            var tranformation3D = Model.Transform;
            return Invoke(() =>
            {
                var geometry3D = modelElement.Geometry;
                if (geometry3D == null)
                {
                    return OBBEBEX.One.Geometry.Rect3D.Empty;
                }
                return tranformation3D.Transform(geometry3D.Bounds.ToOne());
            });
        }

        protected override IEnumerable<Model3D> GetVisualModels()
        {
            // Yields the single GeometryModel3D, which the base Model setter tags with the owning
            // Model.
            yield return modelElement;
        }
    }
}
