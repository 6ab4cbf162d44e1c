using GALDALOR.Sesam.Commons;
using OBBEBEX.One.Geometry;
using Xunit;

namespace Tests.ElementModel;

/// <summary>104's TransformationHelper: the angles read back from rotation matrices.</summary>
public class TransformationHelperTests
{
    [Fact]
    public void RotationsDecomposeToTheirHeelYawAndAxisAngle()
    {
        Assert.Equal(0.5, TransformationHelper.GetTransformationDecomposition(Matrix3D.CreateRotationZ(0.5)).Yaw, 9);
        Assert.Equal(0.3, TransformationHelper.GetTransformationDecomposition(Matrix3D.CreateRotationX(0.3)).Heel, 9);
        // 120 degrees about z: the trace gives the angle, not its 60 degree supplement.
        Assert.Equal(2 * Math.PI / 3, Matrix3D.CreateRotationZ(2 * Math.PI / 3).ToAxisAngle().Angle, 9);
    }
}
