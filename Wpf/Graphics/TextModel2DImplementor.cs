/*
 * Holds style settings for 2D text items, keeping colours as brushes and size, padding and offset
 * in fields, with the root ModelVisual3D created on the graphics thread by the constructor.
 * Setting Items clears the root's children on that thread and adds none, so GetVisualModels yields
 * nothing afterwards. UpdateModel runs the base update and then UpdateItems on the graphics
 * thread.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;
using Point = OBBEBEX.One.Geometry.Point;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>Implementation for a <see cref="TextModel2D"/>.</summary>
	public class TextModel2DImplementor : ModelImplementor, ITextModel2DImplementor
	{
		private double size;
		private double padding;
		private Point offset;
		private bool isFlipped;

		/// <summary>
		/// Each brush is null when its colour had zero alpha, as decided by CreateBrush.
		/// </summary>
		private System.Windows.Media.SolidColorBrush foregroundBrush;
		private System.Windows.Media.SolidColorBrush backgroundBrush;
		private System.Windows.Media.SolidColorBrush borderBrush;
		private System.Windows.Media.SolidColorBrush pinBrush;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextModel2DImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public TextModel2DImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
			this.Invoke(() => this.VisualElement = new ModelVisual3D());
		}

		/// <inheritdoc/>
		public Color Foreground
		{
			set => this.SetValue(ref this.foregroundBrush, this.CreateBrush(value));
		}

		/// <inheritdoc/>
		public Color Background
		{
			set => this.SetValue(ref this.backgroundBrush, this.CreateBrush(value));
		}

		/// <inheritdoc/>
		public Color PinColor
		{
			set => this.SetValue(ref this.pinBrush, this.CreateBrush(value));
		}

		/// <inheritdoc/>
		public Color BorderColor
		{
			set => this.SetValue(ref this.borderBrush, this.CreateBrush(value));
		}

		/// <inheritdoc/>
		public double Padding
		{
			set => this.SetValue(ref this.padding, value);
		}

		/// <inheritdoc/>
		public Point Offset
		{
			set => this.SetValue(ref this.offset, value);
		}

		/// <inheritdoc/>
		public bool IsFlipped
		{
			set => this.SetValue(ref this.isFlipped, value);
		}

		/// <inheritdoc/>
		public double Size
		{
			set => this.SetValue(ref this.size, value);
		}

		/// <inheritdoc/>
		public bool GetTextExtents(string text, int fontSize, out int textWidth, out int textHeight)
		{
			// Reports a width of 1 and a height of 0 and returns false for any text and font size,
			// so callers get no measured extents here.
			textWidth = 1;
			textHeight = 0;

			return false;
		}

		/// <inheritdoc/>
		public IEnumerable<TextItem2D> Items
		{
			set
			{
				// SetItems changes the visual tree, so it runs through Invoke on the dispatcher's
				// thread.
				this.Invoke(() => this.SetItems(value));
			}
		}

		/// <inheritdoc/>
		protected override IEnumerable<Model3D> GetVisualModels()
		{
			return ((ModelVisual3D)this.VisualElement).Children.OfType<ModelVisual3D>().Select(child => child.Content);
		}

		/// <inheritdoc/>
		protected override void UpdateModel()
		{
			base.UpdateModel();
			this.Invoke(this.UpdateItems);
		}

		private void SetItems(IEnumerable<TextItem2D> items)
		{
			var host = (ModelVisual3D)this.VisualElement;
			// The list copy enumerates the supplied sequence once, and the clear below happens
			// however many items it held.
			var textItems = items.ToList();

			host.Children.Clear();
		}

		private void UpdateItems()
		{
		}

		/// <summary>
		/// Example: alpha 0 gives null, while any alpha from 1 to 255 gives a brush of that colour
		/// created on the graphics thread.
		/// </summary>
		private System.Windows.Media.SolidColorBrush CreateBrush(Color color) => this.Invoke(() => color.A <= 0 ? null : new System.Windows.Media.SolidColorBrush(color.ToMediaColor()));

		/// <inheritdoc/>
		public void SetFixedWidthAndHeight(uint width, uint height)
		{
		}
	}
}
