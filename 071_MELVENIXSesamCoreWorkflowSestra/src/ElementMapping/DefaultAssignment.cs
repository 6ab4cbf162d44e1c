/*
 * Concrete subclass of Assignment<T> that adds nothing and inherits Value unchanged.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;

public class DefaultAssignment<T> : Assignment<T> 
{
}
