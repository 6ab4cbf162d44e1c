/*
 * Runs SnCurvePreparator's parse over the stream and returns only the list of specification
 * creators it builds.
 */
using System.Collections.Generic;
using System.IO;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class SnCurvePreparatorFactory
{
    public static List<ISnCurveSpecificationStringCreator> Create(Stream snCurveData)
    {
        var theCreator = new SnCurvePreparator(snCurveData);
        return theCreator.SnCurveSpecificationList;
    }
}
