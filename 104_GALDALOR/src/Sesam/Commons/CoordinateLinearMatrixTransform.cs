using OBBEBEX.One.Geometry;
using System.Runtime.CompilerServices;
using GALDALOR.Commons.Mathematics;

namespace GALDALOR.Sesam.Commons;

/// <summary>
/// Linear transformation of matrices from one coordinate system (described by the linear matrix/vector) to another
/// </summary>
public class CoordinateLinearMatrixTransform(Matrix3D t)
{
    GALDALOR.Commons.Mathematics.Matrix transformMatrix = Matrix3DExtensions.Convert(t);
    GALDALOR.Commons.Mathematics.Matrix linearMatrix = Matrix3DExtensions.Convert(t.ExtractLinearMatrix());
    GALDALOR.Commons.Mathematics.Matrix translationMatrix = Matrix3DExtensions.Convert(t.ExtractTranslationVector().ToMatrix3D());

    #region Matrices
    public GALDALOR.Commons.Mathematics.Matrix I { get => null; private set { } }

    public GALDALOR.Commons.Mathematics.Matrix Iinv { get => null; private set { } }

    public GALDALOR.Commons.Mathematics.Matrix J { get => null; private set { } }
    #endregion
    /// <summary>
    /// Transforms a matrix to the coordinate system described  by the initial matrix t
    /// </summary>
    public T Transform<T>(T m) where T : GALDALOR.Commons.Mathematics.Matrix
    {
        // Similarity transform I·m·I⁻¹. The cast throws InvalidCastException if the product's
        // runtime type is not T.
        return (T)(I * m * Iinv);
    }
    /// <summary>
    /// Transforms a mass matrix to the coordinate system described by the initial matrix t
    /// </summary>
    public MassMatrix Transform(MassMatrix m) => MassMatrix.FromMatrix(J.Inverse().Transpose() * m.ToMatrix() * J);
}
