using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Interface holding result for a given element
    /// </summary>
    public interface IElementResult : IResult, IComplex
    {
        /// <summary>
        /// The element result type: can be a force type or a stress type
        /// </summary>
        public ElementResultType ElementResultType { get; }
        /// <summary>
        /// The point for a given element
        /// </summary>
        public Point Point { get; }
        /// <summary>
        /// The real part of the results for a set of components and points 
        /// (only when filtered output format, otherwise result will be null)
        /// </summary>
        public double[]? ElementResultsReal { get; }
        /// <summary>
        /// The imaginary part of the results for a set of components and points 
        /// (only when filtered output format, otherwise result will be null)
        /// </summary>
        public double[]? ElementResultsImag { get; }
    }
}
