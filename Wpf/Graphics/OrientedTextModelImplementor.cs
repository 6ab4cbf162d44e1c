/*
 * Shows a set of 3D text labels as one TextGroupVisual3D under a root ModelVisual3D. Style values
 * such as size, padding, colors and the flip and double-sided flags are kept in fields through
 * SetValue, so each change triggers UpdateModel, which copies the current style onto the existing
 * text group. Setting Items rebuilds the group from the current style fields, with one
 * SpatialTextItem per item. A color whose alpha is zero becomes a null brush.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using Vector = OBBEBEX.One.Geometry.Vector;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public class OrientedTextModelImplementor : ModelImplementor, IOrientedTextModelImplementor
    {
        private double size;
        private double padding;
        private Vector offset;
        private bool isFlipped;
        private bool isDoubleSided;
        /// <summary>
        /// These brush fields are null whenever the color they came from had zero alpha.
        /// </summary>
        private SolidColorBrush foregroundBrush;
        private SolidColorBrush backgroundBrush;
        private SolidColorBrush borderBrush;
        private SolidColorBrush pinBrush;

        public OrientedTextModelImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            Invoke(() => VisualElement = new ModelVisual3D());
        }

        /// <summary>
        /// CreateBrush makes a new brush on each call, so setting a visible color always counts as
        /// a change even when the color is the same. Two zero-alpha colors both give null and count
        /// as no change.
        /// </summary>
        public Color Foreground { set { SetValue(ref foregroundBrush, CreateBrush(value)); } }
        public Color Background { set { SetValue(ref backgroundBrush, CreateBrush(value)); } }
        public Color PinColor { set { SetValue(ref pinBrush, CreateBrush(value)); } }
        public Color BorderColor { set { SetValue(ref borderBrush, CreateBrush(value)); } }
        public double Padding { set { SetValue(ref padding, value); } }
        public Vector Offset { set { SetValue(ref offset, value); } }
        public bool IsFlipped { set { SetValue(ref isFlipped, value); } }
        public bool IsDoubleSided { set { SetValue(ref isDoubleSided, value); } }
        public double Size { set { SetValue(ref size, value); } }

        /// <summary>
        /// Applied at once rather than through SetValue, so it is not deferred by BeginInit and
        /// takes the style fields as they are at that moment; later style changes reach it through
        /// UpdateItems.
        /// </summary>
        public IEnumerable<OrientedTextItem> Items
        {
            set
            {
                Invoke(() => SetItems(value));
            }
        }

        protected override IEnumerable<Model3D> GetVisualModels()
        {
            // Only direct children that are ModelVisual3D contribute their Content for tagging by
            // the Model setter.
            return ((ModelVisual3D)VisualElement).Children.OfType<ModelVisual3D>().Select(child => child.Content);
        }

        protected override void UpdateModel()
        {
            base.UpdateModel();
            Invoke(UpdateItems);
        }

        private void SetItems(IEnumerable<OrientedTextItem> items)
        {
            var root = (ModelVisual3D)VisualElement;
            // The sequence is copied once, so it is enumerated a single time for both the count
            // check and the item projection.
            var itemList = items.ToList();
            // Any previous group is discarded first; an empty sequence leaves the root with no
            // children.
            root.Children.Clear();
            if (itemList.Count > 0)
            {
                var children = root.Children;
                var textGroupVisual3D = new TextGroupVisual3D
                {
                    Height = size,
                    FontSize = 32,
                    Foreground = foregroundBrush,
                    Background = backgroundBrush,
                    BorderBrush = borderBrush,
                    Padding = new Thickness(padding),
                    BorderThickness = borderBrush != null ? new Thickness(1) : new Thickness(),
                    IsDoubleSided = isDoubleSided,
                    IsFlipped = isFlipped,
                    Items = itemList.Select(ti => new SpatialTextItem
                    {
                        Text = ti.Text,
                        Position = ti.Position.ToMedia3D(),
                        UpDirection = ti.UpDirection.ToMedia3D(),
                        TextDirection = ti.TextDirection.ToMedia3D(),
                        HorizontalAlignment = ti.HorizontalAlignment,
                        VerticalAlignment = ti.VerticalAlignment,
                    }).ToList()
                };
                children.Add(textGroupVisual3D);
            }
        }

        /// <summary>
        /// Restyles the existing groups without rebuilding their items; it does nothing before
        /// Items has been set with at least one item.
        /// </summary>
        private void UpdateItems()
        {
            var root = (ModelVisual3D)VisualElement;
            foreach (var child in root.Children)
            {
                if (child is TextGroupVisual3D textGroupVisual3D)
                {
                    textGroupVisual3D.Height = size;
                    textGroupVisual3D.FontSize = 32;
                    textGroupVisual3D.Foreground = foregroundBrush;
                    textGroupVisual3D.Background = backgroundBrush;
                    textGroupVisual3D.BorderBrush = borderBrush;
                    textGroupVisual3D.Padding = new Thickness(padding);
                    textGroupVisual3D.BorderThickness = borderBrush != null ? new Thickness(1) : new Thickness();
                    textGroupVisual3D.IsDoubleSided = isDoubleSided;
                    textGroupVisual3D.IsFlipped = isFlipped;
                }
            }
        }

        SolidColorBrush CreateBrush(Color color)
        {
            // The brush is created inside Invoke, so it belongs to the same dispatcher as the
            // visuals it is assigned to.
            return Invoke(() =>
            {
                if (color.A <= 0)
                {
                    return null;
                }
                return new SolidColorBrush(color.ToMediaColor());
            });
        }
    }
}
