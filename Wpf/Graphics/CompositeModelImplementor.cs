using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Collections.Generic;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics;
using OBBEBEX.One.Graphics.Desktop.Wpf.Extensions;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
	/// <summary>Implementation for all objects of type <see cref="ICompositeModel"/>.</summary>
	public class CompositeModelImplementor : ModelImplementor, ICompositeModelImplementor
	{
		/// <summary>
		/// This list mirrors the child visuals and is the source used for the transparency check,
		/// GetChild and GetChildren.
		/// </summary>
		private readonly List<ModelImplementor> children = new List<ModelImplementor>();
		private SortingVisual3D sortingVisual;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompositeModelImplementor"/> class.
		/// </summary>
		/// <param name="dispatcher">The dispatcher object for the graphics thread.</param>
		public CompositeModelImplementor(Dispatcher dispatcher)
			: base(dispatcher)
		{
			this.Invoke(() =>
			{
				this.VisualElement = new ModelVisual3D();
			});
		}

		/// <summary>
		/// Gets the current visual element.
		/// </summary>
		/// <value>The current visual element.</value>
		private ModelVisual3D CurrentVisualElement
		{
			get
			{
				// Children live inside the sorting visual while one exists, and directly under the
				// model visual otherwise.
				return this.sortingVisual ?? (ModelVisual3D)this.VisualElement;
			}
		}

		/// <summary>
		/// Gets the model visual element.
		/// </summary>
		/// <value>The model visual element.</value>
		public ModelVisual3D ModelVisualElement
		{
			get
			{
				return (ModelVisual3D)this.VisualElement;
			}
		}

		/// <summary>
		/// Updates the visual element.
		/// </summary>
		private void UpdateVisualElement()
		{
			this.Invoke(() =>
			{
				bool hasSortingVisualChild = this.sortingVisual != null;
				// Any transparent child makes the whole group need depth sorting; the group
				// switches back to a plain container once none remain.
				var needsSortingVisual = this.IsTransparent();

				if (hasSortingVisualChild != needsSortingVisual)
				{
					// Move children to the new parent visual element
					var childElements = this.CurrentVisualElement.Children.ToArray();
					this.CurrentVisualElement.Children.Clear();

					if (needsSortingVisual)
					{
						this.sortingVisual = new SortingVisual3D();
						// The sorting visual becomes the only direct child of the model visual,
						// and all content moves beneath it.
						this.ModelVisualElement.Children.Add(this.sortingVisual);
					}
					else
					{
						this.ModelVisualElement.Children.Remove(this.sortingVisual);
						this.sortingVisual = null;
					}

					var visual = this.CurrentVisualElement;
					foreach (var child in childElements)
					{
						visual.Children.Add(child);
					}
				}
			});
		}

		/// <inheritdoc/>
		public override bool IsTransparent() => this.children.Any(child => child.IsTransparent());

		/// <inheritdoc/>
		public void Add(IModelImplementor model)
		{
			var visual = ((ModelImplementor)model).VisualElement;
			// The visual is attached before the child is added to the list, so UpdateVisualElement
			// sees the new child's transparency and moves it along with the others if the
			// container changes.
			this.Invoke(() => this.CurrentVisualElement.Children.Add(visual));
			this.children.Add((ModelImplementor)model);
			this.UpdateVisualElement();
		}

		/// <inheritdoc/>
		public void Clear()
		{
			this.Invoke(() => this.CurrentVisualElement.Children.Clear());
			this.children.Clear();
			this.UpdateVisualElement();
		}

		/// <inheritdoc/>
		public IModelImplementor GetChild(int index) => this.children[index];

		/// <inheritdoc/>
		public IEnumerable<IModelImplementor> GetChildren() => this.children;

		/// <inheritdoc/>
		public void Remove(IModelImplementor model)
		{
			var visual = ((ModelImplementor)model).VisualElement;
			this.Invoke(() => this.CurrentVisualElement.Children.Remove(visual));
			this.children.Remove((ModelImplementor)model);
			this.UpdateVisualElement();
		}

		/// <inheritdoc/>
		protected override IEnumerable<Model3D> GetVisualModels()
		{
			// A composite contributes no models of its own; its content belongs to its children.
			yield break;
		}
	}
}
