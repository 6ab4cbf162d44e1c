namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    /// <summary>
    /// The time points of an S-file: start, increment and end, or a list of time points.
    /// </summary>
    public class TimeSpecification : SelectionSpecification
    {
        public static TimeSpecification Create(double start, double increment, double end)
            => new() { Start = start, Increment = increment, End = end };

        public static TimeSpecification Create(double[] steps)
            => new() { IsOption2 = true, Steps = steps, Start = steps[0], End = steps[^1] };
    }
}
