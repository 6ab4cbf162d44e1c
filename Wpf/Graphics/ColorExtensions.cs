/*
 * Converts colors between Color and MediaColor channel by channel, and pulls a Brush out of a
 * Material whose implementor is a contour implementor.
 */
namespace OBBEBEX.One.Graphics.Desktop.Wpf;

public static class ColorExtensions
{
    public static Color ToColor(this MediaColor value)
    {
        return Color.FromArgb(value.A, value.R, value.G, value.B);

    }

    public static MediaColor ToMediaColor(this Color value)
    {
        return MediaColor.FromArgb(value.A, value.R, value.G, value.B);
    }

    public static Brush? ToBrush(this Material material)
    {
        if (material == null)
        {
            return null;
        }
        if (material.Implementor is MaterialImplementor impl && impl is ContourMaterialImplementor)
        {
            if (impl.Material is DiffuseMaterial diffMaterial)
                return diffMaterial.Brush;
            // For a group, the brush of the first DiffuseMaterial child is returned, or null when
            // the group has none.
            if (impl.Material is MaterialGroup group)
                return group.Children.OfType<DiffuseMaterial>().Select(dm => dm.Brush).FirstOrDefault();
        }
        return null;
    }
}
