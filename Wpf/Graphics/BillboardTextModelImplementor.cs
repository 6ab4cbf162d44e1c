/*
 * Presents a list of billboard text items as one BillboardTextGroupVisual3D inside a ModelVisual3D
 * that the constructor creates on the graphics thread. Style setters store brushes and numbers in
 * fields. The Items setter rebuilds the group from those fields, and UpdateModel copies the latest
 * field values onto the existing group without rebuilding it. Brushes and visuals are created
 * inside Invoke, so they belong to the dispatcher's thread.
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
using Vector = OBBEBEX.One.Geometry.Vector;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>
	/// Model implementor for <see cref="BillboardTextModel"/>.
	/// </summary>
	public class BillboardTextModelImplementor : ModelImplementor, IBillboardTextModelImplementor
	{
		private double size;
		private double padding;
		private Vector offset;
		private bool isFlipped;
		private bool isDoubleSided;

		/// <summary>
		/// Each brush is null when its colour had zero alpha, and the group then gets no brush. A
		/// null borderBrush also makes SetItems use a zero border thickness.
		/// </summary>
		private System.Windows.Media.SolidColorBrush foregroundBrush;
		private System.Windows.Media.SolidColorBrush backgroundBrush;
		private System.Windows.Media.SolidColorBrush borderBrush;
		private System.Windows.Media.SolidColorBrush pinBrush;

		/// <summary>
		/// Initializes a new instance of the <see cref="BillboardTextModelImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public BillboardTextModelImplementor(Dispatcher dispatcher)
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
		public Vector Offset
		{
			set => this.SetValue(ref this.offset, value);
		}

		/// <inheritdoc/>
		public bool IsFlipped
		{
			set => this.SetValue(ref this.isFlipped, value);
		}

		/// <inheritdoc/>
		public bool IsDoubleSided
		{
			set => this.SetValue(ref this.isDoubleSided, value);
		}

		/// <inheritdoc/>
		public double Size
		{
			set => this.SetValue(ref this.size, value);
		}

		/// <inheritdoc/>
		public IEnumerable<OBBEBEX.One.Graphics.BillboardTextItem> Items
		{
			set
			{
				// Marshalled to the graphics thread because SetItems clears and adds children of
				// the visual element.
				this.Invoke(() => this.SetItems(value));
			}
		}

		/// <inheritdoc/>
		protected override IEnumerable<Model3D> GetVisualModels()
		{
			// Yields the Content of each child that is a ModelVisual3D instance. When no items are
			// set, the visual has no children and nothing is yielded.
			return ((ModelVisual3D)this.VisualElement).Children.OfType<ModelVisual3D>().Select(child => child.Content);
		}

		/// <inheritdoc/>
		protected override void UpdateModel()
		{
			base.UpdateModel();
			// Restyles the existing group in place instead of rebuilding it, so items keep their
			// positions while font size, brushes, padding and offset follow the current fields.
			this.Invoke(this.UpdateItems);
		}

		private void SetItems(IEnumerable<OBBEBEX.One.Graphics.BillboardTextItem> items)
		{
			var visual = (ModelVisual3D)this.VisualElement;
			// Materialised once so that the count check and the projection below both read the
			// same items, enumerating the source only a single time.
			var textItems = items.ToList();

			// Clearing first means an empty list leaves no group behind at all.
			visual.Children.Clear();
			if (textItems.Count > 0)
			{
				var host = visual.Children;

				// Create a single group visual to render all items
				var group = new BillboardTextGroupVisual3D
				{
					FontSize = size,
					Foreground = this.foregroundBrush,
					Background = this.backgroundBrush,
					BorderBrush = this.borderBrush,
					BorderThickness = this.borderBrush != null ? new Thickness(1) : new Thickness(),
					Padding = new Thickness(this.padding),
					Offset = new System.Windows.Vector(offset.X, offset.Y),
					PinBrush = this.pinBrush
				};

				// Each item's position is converted to a Media3D point, while its text, alignments
				// and both depth offsets are copied unchanged.
				group.Items = textItems.Select(ti => new Wpf.BillboardTextItem
				{
					Text = ti.Text,
					Position = ti.Position.ToMedia3D(),
					DepthOffset = ti.DepthOffset,
					WorldDepthOffset = ti.WorldDepthOffset,
					HorizontalAlignment = ti.HorizontalAlignment,
					VerticalAlignment = ti.VerticalAlignment,
				}).ToList();

				host.Add(group);
			}
		}

		private void UpdateItems()
		{
			foreach (var visualChild in ((ModelVisual3D)this.VisualElement).Children)
			{
				if (visualChild is BillboardTextGroupVisual3D group)
				{
					group.FontSize = size;
					group.Foreground = this.foregroundBrush;
					group.Background = this.backgroundBrush;
					group.BorderBrush = this.borderBrush;
					group.Padding = new Thickness(this.padding);
					group.Offset = new System.Windows.Vector(offset.X, offset.Y);
					group.PinBrush = this.pinBrush;
				}
			}
		}

		/// <summary>
		/// Example: a colour with alpha 0 gives null, so a transparent background draws no brush.
		/// Any alpha from 1 to 255 gives a solid brush built on the graphics thread.
		/// </summary>
		private System.Windows.Media.SolidColorBrush CreateBrush(Color color) => this.Invoke(() => color.A <= 0 ? null : new System.Windows.Media.SolidColorBrush(color.ToMediaColor()));
	}
}
