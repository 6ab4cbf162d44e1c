/*
 * OffsetType pairs two end vectors. The three subclasses add nothing to CoordinatesJson, so they
 * inherit its relative-tolerance equality and its X, Y, Z hashing.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace MELVENIX.Sesam.Sif.Json
{
    public class OffsetType
    {
        public Vector OffsetEnd1 { get; set; }
        public Vector OffsetEnd2 { get; set; }
    }
    public class SectionOrientation : CoordinatesJson
    {

    }

    public class SectionEccentricity : CoordinatesJson
    {

    }

    public class Vector : CoordinatesJson
    {

    }
}
