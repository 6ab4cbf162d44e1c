/*
 * Connector for element type 26 that has no stress computer: any call to CallSesamStressComputer
 * throws NotImplementedException.
 */
using System;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public class SesamConnectorEltype26 : SesamConnector
    {
        public override double[] CallSesamStressComputer(ElementData elementData, StressComputerData stressComputerData)
        {
            throw new NotImplementedException("SesamConnectorEltype26::CallSesamStressComputer");
        }

    }
}
