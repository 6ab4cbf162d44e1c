// ModelImplementor tags each WPF model with its scene-graph model; VisualizationView reads the tag
// back from a hit.
using System.Windows;

namespace OBBEBEX.One.Graphics.Desktop.Wpf.AttachedProperties
{
    /// <summary>The scene-graph model that a WPF model draws.</summary>
    public static class ImplementorProperties
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(Model), typeof(ImplementorProperties), new PropertyMetadata(null));

        public static Model GetModel(DependencyObject element) => (Model)element.GetValue(ModelProperty);

        public static void SetModel(DependencyObject element, Model value) => element.SetValue(ModelProperty, value);
    }
}
