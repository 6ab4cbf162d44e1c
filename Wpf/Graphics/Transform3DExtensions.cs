/*
 * Merges two optional 3D transforms into one, skipping a group when either is null.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

public static class Transform3DExtensions
{
    public static Transform3D CombineTransform(Transform3D? t1, Transform3D? t2)
    {
        if (t1 == null && t2 == null)
            return Transform3D.Identity;
        if (t1 == null && t2 != null)
            return t2;
        if (t1 != null && t2 == null)
            return t1;

        // t1 is applied first, then t2, so callers pass the child transform before the parent's.
        Transform3DGroup combinedTransform = new Transform3DGroup();
        combinedTransform.Children.Add(t1!);
        combinedTransform.Children.Add(t2!);
        return combinedTransform;
    }
}
