using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;
using Rect3D = OBBEBEX.One.Geometry.Rect3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>Implementation for a <see cref="MeshGeometryModel2D"/>.</summary>
	public class MeshGeometryModel2DImplementor : ModelImplementor, IMeshGeometryModel2DImplementor
	{
		/// <summary>
		/// Shared by every instance as the fallback for both faces whenever no usable material is
		/// set, so a mesh is never drawn without a material.
		/// </summary>
		private static readonly System.Windows.Media.Media3D.Material defaultMaterial = MaterialBuilder.CreateMaterial(Brushes.Cyan, 100);

		private GeometryModel3D modelElement;
		private bool hasBackMaterial = false;
		private MaterialImplementor materialImplementor;

		/// <summary>
		/// Initializes a new instance of the <see cref="MeshGeometryModel2DImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public MeshGeometryModel2DImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
			this.Invoke(() =>
			{
				// Both faces start with the fallback material so the mesh is visible from either
				// side before any material is assigned.
				this.modelElement = new GeometryModel3D() { Material = defaultMaterial, BackMaterial = defaultMaterial };
				this.VisualElement = new ModelVisual3D()
				{
					Content = this.modelElement,
				};
			});
		}

		/// <summary>
		/// Sets the back material 2d.
		/// </summary>
		public Material BackMaterial
		{
			set
			{
				// Remembers whether an explicit back material was given; the Material setter
				// checks this to decide whether the back face should follow the front.
				this.hasBackMaterial = (value != null);
				if (this.hasBackMaterial)
				{
					this.Invoke(() => this.modelElement.BackMaterial = ((MaterialImplementor)value?.Implementor)?.Material ?? defaultMaterial);
				}
				else
				{
					// A null back material means the back face mirrors the current front material
					// again, or the fallback if none is set.
					this.Invoke(() => this.modelElement.BackMaterial = this.materialImplementor?.Material ?? defaultMaterial);
				}
			}
		}

		/// <summary>
		/// Sets the geometry 2d.
		/// </summary>
		public MeshGeometry2D Geometry
		{
			set
			{
			}
		}

		/// <summary>
		/// Sets the material front 2d.
		/// </summary>
		public Material Material
		{
			set
			{
				// A material whose implementor is not a MaterialImplementor ends up null here and
				// falls back to the default material.
				this.materialImplementor = (value?.Implementor as MaterialImplementor);
				this.Invoke(() => this.modelElement.Material = this.materialImplementor?.Material ?? defaultMaterial);

				// The back face copies the front only while no explicit back material is set, so
				// setting the front never overwrites a chosen back material.
				if (!this.hasBackMaterial)
				{
					this.Invoke(() => this.modelElement.BackMaterial = this.materialImplementor?.Material ?? defaultMaterial);
				}
			}
		}

		/// <inheritdoc/>
		public override bool IsTransparent() => this.materialImplementor?.IsTransparent() ?? false;

		/// <inheritdoc/>
		public override Rect3D GetBounds()
		{
			if (!this.IncludeInBounds)
			{
				return Rect3D.Empty;
			}

			// This returns the bounds of the untransformed geometry. The transformation is added in a later step.
			return this.Invoke(() =>
			{
				// A model with no geometry yet yields an empty rectangle instead of failing when
				// its bounds are read.
				var bounds = this.modelElement.Geometry;
				if (bounds == null)
				{
					return Rect3D.Empty;
				}

				return bounds.Bounds.ToOne();
			});
		}

		/// <inheritdoc/>
		protected override IEnumerable<Model3D> GetVisualModels()
		{
			yield return this.modelElement;
		}
	}
}
