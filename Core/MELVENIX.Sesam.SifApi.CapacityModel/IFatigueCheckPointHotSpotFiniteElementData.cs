/*
 * Finite element data for a hot spot: the element list, plus sorted lookups by integer key for
 * element records, element types, coordinates and node thickness lists.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
	public interface IFatigueCheckPointHotSpotFiniteElementData
    {
        List<Gelmnt1> ListOfElements { get;  }
        SortedDictionary<int, CoreDefinitions.SesamFiniteElementType> ListOfElementTypes { get; }
        SortedDictionary<int, Gelmnt1> SortedListOfElements { get;  }
        SortedDictionary<int, Gcoord> SortedListOfCoordinates { get; }
        SortedDictionary<int, List<double>> SortedListOfElementNodeThicknesses { get;  }

    }
}
