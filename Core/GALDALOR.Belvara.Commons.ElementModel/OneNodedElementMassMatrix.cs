/*
 * Mass data for a one-noded element, held in a single MassMatrix that only this assembly can set.
 */
using GALDALOR.Sesam.Commons;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    public class OneNodedElementMassMatrix : ElementMassMatrix
    {
        private MassMatrix massMatrix;
        public MassMatrix MassMatrix { get => massMatrix; internal set => massMatrix = value; }
        public override void Scale(double lengthScaleFactor, double densityScaleFactor)
        {
            
        }
    }
}
