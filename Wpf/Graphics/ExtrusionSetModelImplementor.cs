using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>
	/// Implementation of <see cref="ExtrusionSetModel"/>.
	/// </summary>
	public class ExtrusionSetModelImplementor : MeshModelImplementor, IExtrusionSetModelImplementor
	{
		private Point3D[] positions;
		private Vector3D[] upVectors;
		private double[] textureCoordinates;
		private ExtrusionSection section;

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtrusionSetModelImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public ExtrusionSetModelImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
		}

		/// <summary>
		/// Gets or sets the section.
		/// </summary>
		/// <value>The section.</value>
		ExtrusionSection IExtrusionSetModelImplementor.Section
		{
			set
			{
				this.SetValue(ref this.section, value);
			}
		}

		/// <summary>
		/// Gets or sets the positions.
		/// </summary>
		/// <value>The positions.</value>
		Point3D[] IExtrusionSetModelImplementor.Positions
		{
			set
			{
				this.SetValue(ref this.positions, value);
			}
		}

		/// <summary>
		/// Gets or sets up vectors.
		/// </summary>
		/// <value>Up vectors.</value>
		Vector3D[] IExtrusionSetModelImplementor.UpVectors
		{
			set
			{
				this.SetValue(ref this.upVectors, value);
			}
		}

		/// <summary>
		/// Gets or sets the texture coordinates.
		/// </summary>
		/// <value>The texture coordinates.</value>
		double[] IExtrusionSetModelImplementor.TextureCoordinates
		{
			set
			{
				this.SetValue(ref this.textureCoordinates, value);
			}
		}

		/// <inheritdoc/>
		protected override void UpdateGeometry(GeometryModel3D target)
		{
			// No mesh is built unless there are positions, exactly one up vector for every two
			// positions (for example 8 positions need 4 up vectors), and a section; otherwise the
			// geometry is cleared so stale output is not shown.
			if (this.positions == null || 
				this.positions.Length == 0 || 
				this.upVectors == null || 
				this.upVectors.Length != this.positions.Length / 2 || 
				this.section == null)
			{
				target.Geometry = null;
				return;
			}

			// Normals are not calculated, so the Normals collection holds only what
			// AddExtrudedSegments itself produces.
			var builder = new MeshGeometryBuilder(calculateNormals: false, generateTextureCoordinates: true);
			builder.AddExtrudedSegments(
				this.positions, 
				this.upVectors, 
				this.textureCoordinates, 
				this.section.Positions, 
				this.section.EdgeIndices, 
				this.section.CapIndices);

			// The mesh is rebuilt in full each time; earlier geometry is replaced and never edited
			// in place.
			var geometry = new MeshGeometry3D()
			{
				Positions = builder.Positions.ToMedia3D(),
				TextureCoordinates = builder.TextureCoordinates.ToMedia3D(),
				Normals = builder.Normals.ToMedia3D(),
				TriangleIndices = new Int32Collection(builder.TriangleIndices),
			};

			target.Geometry = geometry;
		}
	}
}
