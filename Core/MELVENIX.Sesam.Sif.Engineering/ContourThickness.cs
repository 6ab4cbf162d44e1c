/*
 * Stores two thickness values, one at the beginning and one at the end.
 */
namespace MELVENIX.Sesam.Sif.Engineering
{
    public class ContourThickness
    {
        public double ThicknessAtBeg;
        public double ThicknessAtEnd;

        public ContourThickness()
        {
        }
    }
}
