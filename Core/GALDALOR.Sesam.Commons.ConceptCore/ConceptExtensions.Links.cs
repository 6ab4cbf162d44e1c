/*
 * Creates a link to a concept inside a composite target at a chosen child position, and does all
 * of it within one undo scope.
 */
using System.Linq;
namespace GALDALOR.Sesam.Commons.ConceptCore;

public static partial class ConceptExtensions
{
    public static void CreateLink(this Concept concept, CompositeConcept target, int index)
    {
        // Picks the first concrete ReferentialConceptBase subclass whose name begins with the
        // concept's own type name.
        var type = concept.GetObjectFactory().GetObjectTypes()
            .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(ReferentialConceptBase)))
            .FirstOrDefault(t => t.Name.StartsWith(concept.GetType().Name));
        // If no type matches, nothing is created.
        if (type == null)
        {
            return;
        }

        var wsService = (WorkspaceService)concept.GetWorkspaceService();
        using (var scope = concept.BeginUndoScope())
        {
            var link = (ReferentialConceptBase)wsService.CreateConcept(type, target);
            var oldIndex = target.Children.IndexOf(link);
            if (oldIndex != index)
            {
                target.Children.Remove(link);
                // Removing the link from an earlier position shifts the later children down by
                // one. For example, old position 2 and requested 5 gives insertion at 4.
                if (oldIndex < index)
                {
                    index--;
                }

                target.Children.Insert(index, link);
            }

            // The reference is set only after the link is in its final place. Only then is the
            // scope completed.
            link.SetReference(concept);
            scope.Complete();

        }
        
    }

}
