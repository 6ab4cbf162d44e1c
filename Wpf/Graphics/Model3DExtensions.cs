/*
 * Walks WPF Model3D trees, combining each node's transform with its ancestors' through
 * CombineTransform. GetTransform searches depth-first for one model and returns its accumulated
 * transform or null; Traverse hands every node of type T its accumulated transform.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

public static class Model3DExtensions
{
    public static GeneralTransform3D? GetTransform(this Model3D current, Model3D model, Transform3D parentTransform)
    {
        // Computed before the match test so the target's own transform counts: for root R with
        // child C, searching for C yields C's transform followed by R's.
        var combinedTransform = Transform3DExtensions.CombineTransform(current.Transform, parentTransform);
        if (current == model)
            return combinedTransform;

        if (current is Model3DGroup group)
        {
            foreach (var child in group.Children)
            {
                var r = child.GetTransform(model, combinedTransform);
                if (r != null)
                    return r;
            }
        }
        return null;
    }

    public static void Traverse<T>(this Model3D model, Action<T, Transform3D> action) where T : Model3D
    {
        model.Traverse(Transform3D.Identity, action);
    }

    public static void Traverse<T>(this Model3D model, Transform3D transform, Action<T, Transform3D> action) where T : Model3D
    {
        if (model is Model3DGroup group)
        {
            var combinedTransform = Transform3DExtensions.CombineTransform(model.Transform, transform);
            foreach (var child in group.Children)
            {
                child.Traverse(combinedTransform, action);
            }
        }

        // Checked after the children, so a group matching T is reported after its descendants.
        if (model is T specific)
        {
            // We need these local transforms to map all positions to the global coordinate space (model coordinate space) of the visualized model.
            var combinedTransform = Transform3DExtensions.CombineTransform(model.Transform, transform);
            action(specific, combinedTransform);
        }
    }
}
