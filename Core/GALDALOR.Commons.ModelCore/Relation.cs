// How an object is held by its parent; used by the relational lists and the script builders.
namespace GALDALOR.Commons.ModelCore
{
    /// <summary>How an object is held by its parent (the target).</summary>
    public abstract class Relation
    {
        protected Relation(IRelationalObject target)
        {
            Target = target;
        }

        /// <summary>The parent object.</summary>
        public IRelationalObject Target { get; }

        /// <summary>The parent's property that holds the object.</summary>
        public abstract string PropertyName { get; }
    }

    /// <summary>The object is the value of a property of the parent.</summary>
    public class PropertyRelation : Relation
    {
        public PropertyRelation(IRelationalObject target, string propertyName)
            : base(target)
        {
            PropertyName = propertyName;
        }

        public override string PropertyName { get; }
    }

    /// <summary>The object is item <see cref="Index"/> of a list property of the parent.</summary>
    public class ItemRelation : Relation
    {
        public ItemRelation(IRelationalContainer container, int index)
            : base(container.GetParent())
        {
            Container = container;
            Index = index;
        }

        public IRelationalContainer Container { get; }

        public int Index { get; }

        public override string PropertyName => Container.GetPropertyName();
    }
}
