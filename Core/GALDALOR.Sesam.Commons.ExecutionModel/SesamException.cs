/*
 * Exception type with no members of its own, told apart by type alone.
 */
#nullable enable
using System.Runtime.CompilerServices;

namespace GALDALOR.Sesam.Commons.ExecutionModel;

public class SesamException : Exception
{
}
