/*
 * Carries the parent composite concept and a concept name beside the message, both set once in the
 * constructor and read-only from outside.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class ConceptExistsException : ConceptException
	{
		public ConceptExistsException(CompositeConcept parent, string conceptName, string message)
			: base(message)
		{
			Parent = parent;
			ConceptName = conceptName;
		}

		public CompositeConcept Parent { get; private set; }

		public string ConceptName { get; private set; }
	}
}
