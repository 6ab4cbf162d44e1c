/*
 * Creates stress computers, pairing one element with one material and returning them only through
 * the computer interface.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public static class SesamCoreElementStressComputerFactory
    {
        public static ISesamCoreElementStressComputer Create(ISesamCoreElement sesamCoreElement, 
            ISesamCoreMaterial sesamCoreMaterial)
        {
            return new SesamCoreElementStressComputer(sesamCoreElement,sesamCoreMaterial);
        }
    }
}
