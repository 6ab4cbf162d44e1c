/*
 * Defines the virtual entry points that take element data and stress-computer data and return
 * stresses as a double array, with each subclass replacing the overloads it needs.
 */
using System;
using System.IO;
using MELVENIX.Sesam.Sif.FiniteElement.Data;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Base for per-element-type stress connectors; both overloads throw unless a subclass
    /// overrides them.
    /// </summary>
    public class SesamConnector
    {
        public virtual double[] CallSesamStressComputer(ElementData elementData, StressComputerData stressComputerData)
        {
            throw new NotImplementedException("SesamConnector::CallSesamStressComputer");
        }

        /// <summary>
        /// Same contract with an added StreamWriter; overriding one overload leaves the other
        /// unchanged.
        /// </summary>
        public virtual double[] CallSesamStressComputer(ElementData elementData, StressComputerData stressComputerData, StreamWriter sw)
        {
            throw new NotImplementedException("SesamConnector::CallSesamStressComputer");
        }

    }
}
