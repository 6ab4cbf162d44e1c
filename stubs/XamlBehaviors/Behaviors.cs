// Stand-in for Microsoft.Xaml.Behaviors.Wpf (see XamlBehaviors.csproj), written from its callers.
using System.Collections.Specialized;
using System.Windows;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>A piece of behaviour attached to one element.</summary>
    public abstract class Behavior : Freezable
    {
        private readonly Type associatedType;

        protected Behavior(Type associatedType) { this.associatedType = associatedType; }

        protected DependencyObject AssociatedObjectCore { get; private set; }

        /// <summary>
        /// In this stub, attaching a behaviour that is already attached runs OnAttached again. The
        /// library does nothing for the same element and throws for a different one.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"{GetType().Name} attaches to {associatedType.Name} only.");
            }
            AssociatedObjectCore = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObjectCore = null;
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected T AssociatedObject => (T)AssociatedObjectCore;
    }

    /// <summary>The behaviours of one element: adding attaches, removing detaches.</summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        internal DependencyObject Owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                foreach (Behavior behavior in e.OldItems ?? Array.Empty<Behavior>()) behavior.Detach();
                if (Owner != null)
                {
                    foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>()) behavior.Attach(Owner);
                }
            };
        }

        /// <summary>
        /// In this stub, a collection that already has an owner can be given a new one. The library
        /// throws when one collection is hosted by a second element.
        /// </summary>
        internal void AttachAll(DependencyObject owner)
        {
            Owner = owner;
            foreach (var behavior in this) behavior.Attach(owner);
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();
    }

    public static class Interaction
    {
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null, (d, e) => ((BehaviorCollection)e.NewValue)?.AttachAll(d)));

        /// <summary>XAML writes &lt;i:Interaction.Behaviors&gt; through this getter.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(ShadowBehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(ShadowBehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
