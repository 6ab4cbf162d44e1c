/*
 * Names four selection modes; Concept, being first, is the default value.
 */
namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization;

public enum SelectMode
{
	Concept,
	Node,
	Panel,
	Set
}
