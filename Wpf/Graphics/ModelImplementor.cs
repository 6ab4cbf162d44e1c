/*
 * Common base for WPF model implementors. It holds the Visual3D that represents a Model, together
 * with its transform, visibility and bounds flags, and it batches property changes. Subclasses
 * store state through SetValue, which calls UpdateModel right away unless the change falls between
 * BeginInit and EndInit; EndInit then runs one UpdateModel for the whole batch. Hiding removes the
 * visual from the parent CompositeModelImplementor's ModelVisualElement, and showing adds it back.
 * Setting Model tags each WPF model from GetVisualModels with that Model through
 * ImplementorProperties.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using OBBEBEX.One.Geometry;
using OBBEBEX.One.Graphics.Desktop.Wpf.AttachedProperties;
using Matrix3D = OBBEBEX.One.Geometry.Matrix3D;
using Rect3D = OBBEBEX.One.Geometry.Rect3D;

namespace OBBEBEX.One.Graphics.Desktop.Wpf
{
    public abstract class ModelImplementor : Implementor, IModelImplementor
    {
        Model model;

        protected abstract IEnumerable<Model3D> GetVisualModels();

        protected ModelImplementor(Dispatcher dispatcher)
            : base(dispatcher)
        {
            // Models count toward bounds until a caller turns this off.
            IncludeInBounds = true;
        }

        public Matrix3D Transform
        {
            get
            {
                // Relies on the subclass constructor having set VisualElement; the WPF matrix is
                // converted to the geometry library's Matrix3D.
                return Invoke(() => VisualElement.Transform.Value.ToOne());
            }
            set
            {
                Invoke(() => VisualElement.Transform = new MatrixTransform3D(value.ToMedia3D()));
            }
        }

        public virtual bool IsSelectable { get; set; }

        public bool IsEyeLiftSet { get; set; }

        public bool IsVisible
        {
            set
            {
                if (!value)
                {
                    // The parent is resolved before Invoke; if the Model has no parent, or its
                    // implementor is not a CompositeModelImplementor, hiding does nothing.
                    var parentImplementor = Model?.Parent?.Implementor as CompositeModelImplementor;
                    Invoke(() => parentImplementor?.ModelVisualElement.Children.Remove(VisualElement));
                }
                else
                {
                    var parentImplementor = Model?.Parent?.Implementor as CompositeModelImplementor;
                    Invoke(() =>
                    {
                        // The Contains check stops repeated true values from adding the same
                        // visual twice.
                        if (parentImplementor != null && !parentImplementor.ModelVisualElement.Children.Contains(VisualElement))
                        {
                            parentImplementor.ModelVisualElement.Children.Add(VisualElement);
                        }
                    });
                }
            }
        }

        public bool IncludeInBounds { get; set; }

        public Visual3D VisualElement { get; protected set; }

        protected bool IsInitializing { get; private set; }

        public Model Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                Invoke(() =>
                {
                    // The loop variable is a Model3D that shadows the field; each one is tagged
                    // with the setter's value.
                    foreach (var model in GetVisualModels())
                    {
                        ImplementorProperties.SetModel(model, value);
                    }
                });
            }
        }

        public virtual Rect3D GetBounds()
        {
            return Rect3D.Empty;
        }

        public virtual Rect3D GetBoundsWithTransformation()
        {
            return Rect3D.Empty;
        }

        public virtual bool IsTransparent()
        {
            return false;
        }

        public void BeginInit()
        {
            IsInitializing = true;
        }

        public void EndInit()
        {
            IsInitializing = false;
            OnInitialized();
        }

        /// <summary>
        /// Equality uses object.Equals, so for reference types such as lists or brushes only the
        /// same instance counts as unchanged. For example, setting Size to 2 twice stores it and
        /// updates on the first call, then returns false without updating on the second.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }
            field = value;
            InvalidateModel(propertyName);
            return true;
        }

        protected void InvalidateModel(string changedProperty)
        {
            // Changes made during initialization are not lost: the fields already hold them, and
            // EndInit applies them through OnInitialized.
            if (IsInitializing)
            {
                return;
            }
            UpdateModel();
        }

        protected virtual void UpdateModel()
        {
        }

        protected virtual void OnInitialized()
        {
            // Runs one update for everything that was set during the init block.
            UpdateModel();
        }
    }
}
