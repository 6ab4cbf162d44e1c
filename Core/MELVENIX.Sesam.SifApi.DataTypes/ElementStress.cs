using System;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Interface holding result for a given element
    /// </summary>
    public interface IElementIdAndStress : IElementStress
    {
        /// <summary>
        /// The Id of the element
        /// </summary>
        int ElementId { get; }
    }

    /// <summary>
    /// Factory used to create an instance of the interface
    /// </summary>
    public static class ElementStressFactory
    {
        /// <summary>
        /// Create an instance supporting IElementStress
        /// </summary>
        /// <param name="point">The point associated with the stress result</param>
        /// <param name="complex">Is the result complex</param>
        /// <param name="stressComponents">The stress components</param>
        /// <param name="elementResultsReal">The real part of the stress result. For binary format only the real value is filled in</param>
        /// <param name="elementResultsImag">The imaginary part of the stress result. Only if the result is real, i.e. complex is false and the result is given as ASCII</param>
        /// <returns></returns>
        public static IElementStress Create(Point point, bool complex, RdstressCompRef[] stressComponents,
            double[]? elementResultsReal, double[]? elementResultsImag)
        {
            // No arguments are checked here; null result arrays are allowed, and any checking
            // happens in the constructor.
            return new ElementStress(point, complex, stressComponents, elementResultsReal, elementResultsImag);
        }

        /// <summary>
        /// Create an instance supporting IElementIdAndStress
        /// </summary>
        /// <param name="elementId">The Id of the element</param>
        /// <param name="elementStress">The element stress</param>
        /// <returns></returns>
        public static IElementIdAndStress Create(int elementId, IElementStress elementStress)
        {
            // The element id is not checked, so zero, negative or duplicate ids are accepted.
            return new ElementIdAndStress(elementId, elementStress);
        }
    }

    /// <summary>
    /// Class holding result for a given element
    /// </summary>
    public class ElementStress : IElementStress
    {
        /// <inheritdoc/>
        public ISifIndex Id { get; }

        /// <inheritdoc/>
        public bool Complex { get; }

        /// <inheritdoc/>
        public ElementResultType ElementResultType { get; }

        /// <inheritdoc/>
        public Point Point { get; }

        /// <inheritdoc/>
        public RdstressCompRef[] StressComponents { get; }

        /// <inheritdoc/>
        public double[]? ElementResultsReal { get; }

        /// <inheritdoc/>
        public double[]? ElementResultsImag { get; }

        /// <summary>
        /// </summary>
        /// <param name="point">The point associated with the stress result</param>
        /// <param name="complex">Is the result complex</param>
        /// <param name="stressComponents">The stress components</param>
        /// <param name="elementResultsReal">The real part of the stress result. For binary format only the real value is filled in</param>
        /// <param name="elementResultsImag">The imaginary part of the stress result. Only if the result is real, i.e. complex is false and the result is given as ASCII</param>
        public ElementStress(Point point, bool complex, RdstressCompRef[] stressComponents,
            double[]? elementResultsReal, double[]? elementResultsImag)
        {
            Point = point;
            Complex = complex;
            // Every instance of this class is tagged as an element result, whatever the input.
            ElementResultType = ElementResultType.Element;
            StressComponents = stressComponents;
            ElementResultsReal = elementResultsReal;
            ElementResultsImag = elementResultsImag;
            // Id is built from Point.Id, so it has to be assigned after Point; if Point is null
            // this throws.
            Id = SifIndexFactory.Create(Point.Id);
        }

        /// <summary>
        /// To string function used for debugging
        /// </summary>
        public static string ToString(ElementStress elementStress)
        {
            var builder = new StringBuilder();
            builder.AppendLine($"ElementStress: {elementStress.Point.Id}");
            builder.AppendLine($"Complex: {elementStress.Complex}");
            builder.AppendLine($"ElementResultType: {elementStress.ElementResultType}");
            builder.AppendLine($"Point: {Point.ToString(elementStress.Point)}");
            // Each component goes through its own ToString, so what is printed depends on
            // RdstressCompRef.
            builder.AppendLine($"StressComponents: {string.Join(", ", elementStress.StressComponents)}");
            // A null real array is printed as an empty list, so null and zero-length results look
            // the same in the output.
            builder.AppendLine($"ElementResultsReal: {string.Join(", ", elementStress.ElementResultsReal ?? Array.Empty<double>())}");
            // The imaginary array gets the same handling, which matters for real results where it
            // is usually null.
            builder.AppendLine($"ElementResultsImag: {string.Join(", ", elementStress.ElementResultsImag ?? Array.Empty<double>())}");

            return builder.ToString();
        }
    }

    /// <summary>
    /// Class holding result for a given element
    /// </summary>
    public class ElementIdAndStress : ElementStress, IElementIdAndStress
    {
        /// <param name="elementId">The Id of the element</param>
        /// <param name="elementStress">The stress for the element</param>
        public ElementIdAndStress(int elementId, IElementStress elementStress)
            : base(elementStress.Point, elementStress.Complex, elementStress.StressComponents, elementStress.ElementResultsReal, elementStress.ElementResultsImag)
        {
            // The base constructor copies only the stress fields; ElementId is the one value this
            // class adds.
            ElementId = elementId;
        }

        /// <inheritdoc/>
        public int ElementId { get; }

        /// <summary>
        /// To string function used for debugging
        /// </summary>
        public static new string ToString(ElementIdAndStress elementStress)
        {
            var builder = new StringBuilder();
            // AppendLine adds a second line break after the one in the string, which leaves a
            // blank line between the id and the stress block.
            builder.AppendLine($"ElementId: {elementStress.ElementId}{Environment.NewLine}");
            // The argument is passed as an ElementStress, so this calls the base method and lists
            // the shared fields under the id.
            builder.AppendLine($"{ElementStress.ToString(elementStress)}");

            return builder.ToString();
        }
    }
}
