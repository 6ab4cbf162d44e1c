/*
 * Adds no members of its own; SimaTask uses it as its typed context.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;

namespace MELVENIX.Sesam.Commons.HydroCommands.Tasks;

public class SimaTaskInputs : SesamExecutableContext
{
}
