using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// One S-N curve line of a specification file (its name and values as read), from which a curve
    /// specification is made.
    /// </summary>
    public interface ISnCurveSpecificationStringCreator
    {
        /// <summary>"Institution-Name": the block name of the file, a hyphen and the line's name.</summary>
        string SnCurveName { get; }

        /// <summary>The line's 15 values in invariant format; a field that is no number is "NaN".</summary>
        IReadOnlyList<string> SnCurveValues { get; }
    }
}
