namespace GALDALOR.Commons.ModelCore
{
    /// <summary>
    /// This interface is used by external clients to iterate over all direct
    /// containers of the a particular relational object. The container can
    /// be a collection, referential list, a value object itself or a reference.
    /// </summary>
    public interface IRelationalContainer
    {
        /// <summary>
        /// Gets the parent relational object.
        /// </summary>
        /// <returns>The parent relational object.</returns>
        IRelationalObject GetParent();

        /// <summary>
        /// Gets the name of the property in which it is contained.
        /// </summary>
        string GetPropertyName();
    }


    /// <summary>
    /// A relational object which can be child or referrer to other relational objects.
    /// </summary>
    public interface IRelationalObject
    {
        /// <summary>
        /// The unique ID of this relational object.
        /// </summary>
        System.Guid Id { get; }

        /// <summary>
        /// Add a child to the list of children.
        /// </summary>
        /// <param name="child">The child to add.</param>
        void AddChild(IRelationalObject child);

        /// <summary>
        /// Add a referrer to the list of referers.
        /// </summary>
        /// <param name="referrer">The referrer to add.</param>
        void AddReferrer(IRelationalObject referrer);

        /// <summary>
        /// Gets the direct children of the relational object.
        /// </summary>
        /// <returns>The direct children.</returns>
        System.Collections.Generic.IEnumerable<IRelationalObject> GetChildren();

        /// <summary>
        /// Returns the nature of relation of this reltaional object to parent.
        /// </summary>
        Relation GetParentRelation();

        /// <summary>
        /// Gets all the objects that refer to this relational object.
        /// </summary>
        System.Collections.Generic.IEnumerable<IRelationalObject> GetReferrers();

        /// <summary>
        /// Remove a child from the list of children.
        /// </summary>
        /// <param name="child">The child to remove.</param>
        void RemoveChild(IRelationalObject child);

        /// <summary>
        /// Remove a referrer from the list of referers.
        /// </summary>
        /// <param name="referrer">The referrer to remove.</param>
        void RemoveReferrer(IRelationalObject referrer);

        /// <summary>
        /// Sets the parent relation.
        /// </summary>
        /// <param name="relation">The relation with the parent.</param>
        void SetParentRelation(Relation relation);

        /// <summary>
        /// Called by the serializer after this relational object has been deserialized.
        /// </summary>
        void OnDeserialized();

        /// <summary>
        /// Called by the serializer before this relational object is serialized.
        /// </summary>
        void OnSerializing();

        /// <summary>
        /// This method allows you to locate relational objects relative to the root model.
        /// This method CANNOT be called unless the root model has called its OnDeserialized
        /// method. This implies searching is only available after the complete structure of
        /// the model has been resolved in its local scope.
        /// </summary>
        /// <param name="path">
        /// The relative path where "/" denotes the current object, so "/" returns this object, and
        /// "/child-name" returns the first direct child with a matching name. All paths starting
        /// with "/" are relative to the current object.
        ///
        /// If the path begins with ".." then the search path is relative to the parent. If the path
        /// is only ".." then the parent is returned.
        ///
        /// If the path begins with name of an object then the search will start at that location
        /// finding the name relative to the current object.
        /// </param>
        /// <returns>The resolved object or null.</returns>
        IRelationalObject Find(string path);
    }
}
