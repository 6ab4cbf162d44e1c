/*
 * Overrides both stress-computer overloads of the connector base, each throwing its own message
 * that names this type.
 */
using System;
using System.IO;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Both overloads throw on every call, so no stress computation is available through this type.
    /// </summary>
    public class SesamConnectorEltype25 : SesamConnector
    {
        public override double[] CallSesamStressComputer(ElementData elementData, StressComputerData stressComputerData)
        {
            // Callers get NotImplementedException with this type's message rather than the base
            // one.
            throw new NotImplementedException("SesamConnectorEltype25.CallSesamStressComputer -- WFtrs routine to be replicated in C#");
        }

        /// <summary>
        /// Because this overload is also overridden, no call on this type falls through to the base
        /// version.
        /// </summary>
        public override double[] CallSesamStressComputer(ElementData elementData, StressComputerData stressComputerData, StreamWriter sw)
        {
            throw new NotImplementedException("SesamConnectorEltype25.CallSesamStressComputer -- WFtrs routine to be replicated in C#");
        }
    }
}
