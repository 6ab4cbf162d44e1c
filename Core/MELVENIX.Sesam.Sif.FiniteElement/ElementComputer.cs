/*
 * A thin generic wrapper. The constructor builds one StressComputer from a new ElementData made
 * from the given data, the writer and the flag true. ComputeStresses forwards every request to
 * that StressComputer and returns its result unchanged.
 */
using System.IO;
using MELVENIX.Sesam.Sif.Ellib.Hub;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.Sif.FiniteElement.Helper;
using MELVENIX.Sesam.SifApi.DataTypes;


namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class ElementComputer<T,TU,TV> where T : ShapeFunctions, new () where TU : ElementStressPoints, new() where TV : SesamConnector, new()
    {

        public ElementComputer(ElementData elementData, StreamWriter sw)
        {
            GetStressComputer = new StressComputer<T, TU, TV>(new ElementData(elementData), sw, true);
        }

        public StressComputer<T, TU, TV> GetStressComputer { get; }

        public double[] ComputeStresses(StressComputerData stressComputerData)
        {
            return GetStressComputer.ComputeStresses(stressComputerData);
        }
    }
}
