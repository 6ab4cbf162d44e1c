/*
 * Exposes three integer lists, one each for the first, second and third index.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Decoder;

internal interface IDataTypeTableLookUpExchange
{
	List<int> FirstIndexIncrements { get; }

	List<int> SecndIndexIncrements { get; }

	List<int> ThirdIndexIncrements { get; }
}
