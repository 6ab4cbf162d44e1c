// An object that knows its parent, its children and who refers to it; used by ScriptableObject, the
// relational lists and the concepts.
namespace GALDALOR.Commons.ModelCore
{
    public abstract class RelationalObject : UndoableObject, IRelationalObject, IReferencable<Guid>
    {
        private readonly List<IRelationalObject> children = new();
        private readonly List<IRelationalObject> referrers = new();
        private Relation parentRelation;

        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>The id that references to this object keep.</summary>
        public Guid GetReference() => Id;

        public void AddChild(IRelationalObject child)
        {
            if (!children.Contains(child))
            {
                children.Add(child);
            }
        }

        public void RemoveChild(IRelationalObject child) => children.Remove(child);

        public IEnumerable<IRelationalObject> GetChildren() => children.ToList();

        public void AddReferrer(IRelationalObject referrer)
        {
            if (!referrers.Contains(referrer))
            {
                referrers.Add(referrer);
            }
        }

        public void RemoveReferrer(IRelationalObject referrer) => referrers.Remove(referrer);

        public IEnumerable<IRelationalObject> GetReferrers() => referrers.ToList();

        public Relation GetParentRelation() => parentRelation;

        /// <summary>Moves this object under the relation's target (or detaches it when null).</summary>
        public void SetParentRelation(Relation relation)
        {
            var old = parentRelation;
            OnParentRelationChanging(relation, old);
            if (old?.Target != null && old.Target != relation?.Target)
            {
                old.Target.RemoveChild(this);
            }

            parentRelation = relation;
            relation?.Target?.AddChild(this);
            OnParentRelationChanged(relation, old);
        }

        public IRelationalObject GetParent() => parentRelation?.Target;

        /// <summary>Points this object at a parent without adding it to the parent's children (null clears it).</summary>
        public void SetParent(IRelationalObject parent) => parentRelation = parent == null ? null : new PropertyRelation(parent, null);

        public IRelationalObject GetRoot()
        {
            IRelationalObject current = this;
            while (current.GetParentRelation()?.Target is IRelationalObject parent)
            {
                current = parent;
            }

            return current;
        }

        /// <summary>The object at the path (the base knows only the empty path: itself).</summary>
        public virtual IRelationalObject Find(string path) => string.IsNullOrEmpty(path) ? this : null;

        void IRelationalObject.OnDeserialized() => OnDeserialized();

        void IRelationalObject.OnSerializing() => OnSerializing();

        protected virtual void OnDeserialized()
        {
        }

        protected virtual void OnSerializing()
        {
        }

        protected virtual void OnParentRelationChanging(Relation newRelation, Relation oldRelation)
        {
        }

        protected virtual void OnParentRelationChanged(Relation newRelation, Relation oldRelation)
        {
        }
    }
}
