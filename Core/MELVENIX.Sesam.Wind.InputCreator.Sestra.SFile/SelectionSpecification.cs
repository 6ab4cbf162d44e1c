/*
 * Abstract base holding a start, an end, an optional increment and an explicit step list. Only
 * derived types can set these, and only at initialisation.
 */
namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    public abstract class SelectionSpecification
    {
        public bool IsOption2 { get; protected init; }
        public double Start { get; protected init; }
        public double? Increment { get; protected init; }
        public double End { get; protected init; }
        public double[] Steps { get; protected init; }
    }
}
