using System;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ElementStressAndForceFactory
    {
        /// <summary>
        /// This overload leaves out the force arrays. The eight-argument overload carries force
        /// components as well.
        /// </summary>
        public static IElementStressAndForce Create(Point point, bool complex, RdstressCompRef[] stressComponents, double[] stressResultsReal, double[] stressResultsImag)
        {
            return new ElementStressAndForce(point, complex, stressComponents, stressResultsReal, stressResultsImag);
        }
        public static IElementStressAndForce Create(Point point, bool complex, RdstressCompRef[] stressComponents, double[] stressResultsReal, double[] stressResultsImag, RdforcesCompRef[] forceComponents, double[] forceResultsReal, double[] forceResultsImag)
        {
            return new ElementStressAndForce(point, complex, stressComponents, stressResultsReal, stressResultsImag, forceComponents, forceResultsReal, forceResultsImag);
        }
        /// <summary>
        /// This attaches an element id to a result point without copying its arrays.
        /// </summary>
        public static IElementIdAndStressForce Create(int elementId, IElementStressAndForce elementStressAndForce)
        {
            return new ElementIdAndStressForce(elementId, elementStressAndForce);
        }
    }

    /// <summary>
    /// This is a decorator: every result member forwards to the wrapped instance, and only
    /// ElementId is stored here.
    /// </summary>
    public class ElementIdAndStressForce: IElementIdAndStressForce
    {
        private readonly IElementStressAndForce _elementStressAndForce;

        public ElementIdAndStressForce(int elementId, IElementStressAndForce elementStress)
        {
            ElementId = elementId;
            // This holds a reference to the wrapped result, so any later changes to it show
            // through here.
            _elementStressAndForce = elementStress;
        }

        public int ElementId { get; }

        #region IElementStressAndForce
        /// <summary>
        /// Defines the Point object
        /// </summary>
        public Point Point => _elementStressAndForce.Point;
        /// <summary>
        /// Gets the id of the result point
        /// </summary>
        public int Id => _elementStressAndForce.Id;
        /// <summary>
        /// If stress components from result file is complex set this to value true
        /// </summary>
        public bool Complex => _elementStressAndForce.Complex;
        /// <summary>
        /// Defines the StressReal array of doubles
        /// </summary>
        public double[] StressReal => _elementStressAndForce.StressReal;
        /// <summary>
        /// Defines the StressImag array of doubles
        /// </summary>
        public double[] StressImag => _elementStressAndForce.StressImag;
        /// <summary>
        /// Gets the RdstressCompRef array to point the stress components like S1 S2 S3
        /// </summary>
        public RdstressCompRef[] StressComponents => _elementStressAndForce.StressComponents;
        /// <summary>
        /// If forces from the result file should be stored in the model set this to true
        /// </summary>
        public bool ForcesAreComputed => _elementStressAndForce.ForcesAreComputed;
        /// <summary>
        /// The Real Part of the force
        /// </summary>
        public double[] ForceReal => _elementStressAndForce.ForceReal;
        /// <summary>
        /// The Imag Part of the force
        /// </summary>
        public double[] ForceImag => _elementStressAndForce.ForceImag;
        /// <summary>
        /// Gets the RdforceCompRef array to point the force components like Q1 Q2 etc
        /// </summary>
        public RdforcesCompRef[] ForceComponents => _elementStressAndForce.ForceComponents;

        /// <summary>
        /// Print out the ElementStress values as string
        /// </summary>
        public static string ToString(ElementIdAndStressForce elementStress)
        {
            // This is a static method that takes the object as an argument, so it does not
            // override object.ToString.
            StringBuilder s = new StringBuilder();
            // AppendLine already adds a line break, so the extra NewLine leaves a blank line after
            // the id.
            s.AppendLine($"ElementId: {elementStress.ElementId}" + Environment.NewLine);
            // This passes itself to ElementStressAndForce's formatter, which works through the
            // shared interface.
            s.AppendLine($"{ElementStressAndForce.ToString(elementStress)}");
            return s.ToString();
        }
        #endregion
    }
    
}
