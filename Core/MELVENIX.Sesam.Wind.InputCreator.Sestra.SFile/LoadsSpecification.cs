namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    /// <summary>
    /// The loads of an S-file: the load cases 1 to the given count.
    /// </summary>
    public class LoadsSpecification : SelectionSpecification
    {
        public LoadsSpecification(int numberOfLoads)
        {
            Start = 1;
            Increment = 1;
            End = numberOfLoads;
        }
    }
}
