/*
 * Creates concepts through the base ObjectFactory, then calls Initialize on any result that is a
 * WorkspaceObject.
 */
using System;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Factory class for creating <see cref="WorkspaceObject"/> instances. 
    /// </summary>
    /// <seealso cref="GALDALOR.Sesam.Commons.ConceptCore.IConceptFactory" />
    public class WorkspaceObjectFactory : ObjectFactory
    {
        /// <inheritdoc />
        public override IConcept CreateObject(Type type,  IConcept parent, string name)
        {
            var o = base.CreateObject(type, parent, name);
            if (o is WorkspaceObject workspaceObject)
            {
                // Other IConcept results are returned as the base factory built them.
                workspaceObject.InitializeObject();
            }

            return o;
        }
    }
}
