using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons
{
	/// <summary>
	/// A three dimensional rotation described by the Euler axis (the line in three dimensional space around which the
	/// rotation occurs) and the angle of rotation.
	/// </summary>
	public struct AxisAngle
    {
	    private readonly double angle;
	    private readonly Vector3D axis;

	    /// <summary>
	    /// Creates a new instance of the <see cref="AxisAngle"/> struct representing a rotation of a three dimensional
	    /// object along <paramref name="axis"/> by <paramref name="angle"/>.
	    /// </summary>
	    /// <param name="axis">
	    /// A <see cref="Vector3D"/> representing the axis rotation.
	    /// </param>
	    /// <param name="angle">
	    /// The angle (in radians) to rotate by.
	    /// </param>
	    public AxisAngle(Vector3D axis, double angle)
	    {
		    // The axis is stored as given and never normalized here, so callers should pass a
		    // direction whose length suits what Matrix3D.Rotation expects.
		    this.axis = axis;
		    this.angle = angle;
	    }

		/// <summary>
		/// The angle of rotation.
		/// </summary>
		public double Angle => angle;

		/// <summary>
		/// The Euler axis of rotation.
		/// </summary>
		public Vector3D Axis => axis;

		/// <summary>
		/// Converts this instance of <see cref="AxisAngle"/> to a <see cref="Matrix3D"/>.
		/// </summary>
		/// <returns>
		/// The resulting <see cref="Matrix3D"/>.
		/// </returns>
		public Matrix3D ToRotationMatrix()
		{
			// The rotation is about the origin, so points off the axis through the origin move;
			// translate first to rotate about another point.
			return Matrix3D.Rotation(Axis, Angle, Point3D.Origin);
		}
    }
}
