/*
 * Holds the stress results, and optionally the force results, computed at one element result
 * point, and renders them as a multi-line text report. Both constructors fill the same read-only
 * properties. The five-argument one leaves the force arrays unset with ForcesAreComputed false,
 * while the eight-argument one sets them and flags true. The static ToString reads only through
 * the IElementStressAndForce interface, so it formats any implementation the same way. It prints
 * the imaginary arrays only when Complex is true, and it stops after the stress block when
 * ForcesAreComputed is false.
 */
using System.Linq;
using System;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// ElementStressAndForce
    /// </summary>
    public class ElementStressAndForce : IElementStressAndForce
    {
        /// <summary>
        /// ElementStressAndForce
        /// </summary>
        /// <param name="point">point</param>
        /// <param name="complex">complex</param>
        /// <param name="stressComponents">stressComponents</param>
        /// <param name="stressResultsReal">stressResultsReal</param>
        /// <param name="stressResultsImag">stressResultsImag</param>
        public ElementStressAndForce(
          Point point,
          bool complex,
          RdstressCompRef[] stressComponents,
          double[] stressResultsReal,
          double[] stressResultsImag    )
        {
            this.Point = point;
            this.Complex = complex;
            this.StressComponents = stressComponents;
            this.StressReal = stressResultsReal;
            this.StressImag = stressResultsImag;
            // The force properties stay null on this path, so ForcesAreComputed being false is the
            // only signal that tells readers such as ToString not to touch them.
            this.ForcesAreComputed = false;

        }
        /// <summary>
        /// ElementStressAndForce
        /// </summary>
        /// <param name="point">point</param>
        /// <param name="complex">complex</param>
        /// <param name="stressComponents">stressComponents</param>
        /// <param name="stressResultsReal">stressResultsReal</param>
        /// <param name="stressResultsImag">stressResultsImag</param>
        /// <param name="forceComponents">forceComponents</param>
        /// <param name="forceResultsReal">forceResultsReal</param>
        /// <param name="forceResultsImag">forceResultsImag</param>
        public ElementStressAndForce(
          Point point,
          bool complex,
          RdstressCompRef[] stressComponents,
          double[] stressResultsReal,
          double[] stressResultsImag,
          RdforcesCompRef[] forceComponents,
          double[] forceResultsReal,
          double[] forceResultsImag)
       {
           // Every array is kept as the reference passed in, so later changes the caller makes to
           // those arrays show through these properties. The imaginary arrays are stored even when
           // complex is false.
           this.Point = point;
           this.Complex = complex;
           this.StressComponents = stressComponents;
           this.StressReal = stressResultsReal;
           this.StressImag = stressResultsImag;
           this.ForceComponents = forceComponents;
           this.ForceReal = forceResultsReal;
           this.ForceImag = forceResultsImag;
           this.ForcesAreComputed = true;
        }
        /// <summary>
        /// Id
        /// </summary>
        public int Id
        {
            // Id has no storage of its own and always reflects the Id of the stored Point.
            get { return Point.Id; }
        }
        /// <summary>
        /// Complex
        /// </summary>
        public bool Complex { get; }
        /// <summary>
        /// Point
        /// </summary>
        public Point Point { get; }
        /// <summary>
        /// StressComponents
        /// </summary>
        public RdstressCompRef[] StressComponents { get; }
        /// <summary>
        /// StressReal
        /// </summary>
        public double[] StressReal { get; }
        /// <summary>
        /// StressImag
        /// </summary>
        public double[] StressImag { get; }
        /// <summary>
        /// ForcesAreComputed
        /// </summary>
        public bool ForcesAreComputed { get; }
        /// <summary>
        /// ForceComponents
        /// </summary>
        public RdforcesCompRef[] ForceComponents { get; }
        /// <summary>
        /// ForceReal
        /// </summary>
        public double[] ForceReal { get; }
        /// <summary>
        /// ForceImag
        /// </summary>
        public double[] ForceImag { get; }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="elementStressAndForce">elementStressAndForce</param>
        /// <returns>string</returns>
        public static String ToString(IElementStressAndForce elementStressAndForce)
        {
            var str = String.Empty;
            str = str + "Element Stress Point Id: " + elementStressAndForce.Point.Id;
            str += ", Complex: " + elementStressAndForce.Complex;
            str += "Point: " + SifApi.Core.Point.ToString(elementStressAndForce.Point) + Environment.NewLine;
            // String.Join calls ToString on each component reference, so the line lists the
            // components in array order, separated by commas.
            str += "StressComponents: " + String.Join(", ", elementStressAndForce.StressComponents) + Environment.NewLine;

            str += "StressReal: ";
            // cc tracks the position in the array so that only the last value is written without a
            // trailing ", ". For example, 1.5 and -2 give "  1.50000000E+00,  -2.00000000E+00",
            // because each value is padded on the left to 16 characters.
            var cc = 0;
            foreach (var stress in elementStressAndForce.StressReal)
            {
                // For an empty array the loop never runs, and the line carries only its label.
                if (cc == elementStressAndForce.StressReal.Length - 1)
                    str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", stress)).PadLeft(16);
                else
                    str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", stress)).PadLeft(16) + ", ";
                cc++;
            }
            str += Environment.NewLine;
            // The imaginary stress row is written only for complex results, so StressImag is never
            // read when Complex is false.
            if (elementStressAndForce.Complex)
            {
                str += "StressImag: ";
                cc = 0;
                foreach (var stress in elementStressAndForce.StressImag)
                {
                    if (cc == elementStressAndForce.StressImag.Length - 1)
                        str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", stress)).PadLeft(16);
                    else
                        str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", stress)).PadLeft(16) + ", ";
                    cc++;
                }
                str += Environment.NewLine;
            }

            // Returning here keeps the force arrays from being read when they were never set. In
            // that case the report ends after the stress block, including its newline.
            if (!elementStressAndForce.ForcesAreComputed)
                return str.ToString(CultureInfo.InvariantCulture);

            // ForceComponents, ForceReal and ForceImag are formatted exactly like their stress
            // counterparts, with the same padding and comma rule.
            str += "ForceComponents: " + String.Join(", ", elementStressAndForce.ForceComponents) +
                   Environment.NewLine;
            str += "ForceReal: ";
            cc = 0;
            foreach (var force in elementStressAndForce.ForceReal)
            {
                if (cc == elementStressAndForce.ForceReal.Length - 1)
                    str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", force)).PadLeft(16);
                else
                    str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", force)).PadLeft(16) + ", ";
                cc++;
            }
            str += Environment.NewLine;
            // As with stress, ForceImag is read only when Complex is true, and no newline is added
            // after its row.
            if (elementStressAndForce.Complex)
            {
                str += "ForceImag: ";
                cc = 0;
                foreach (var force in elementStressAndForce.ForceImag)
                {
                    if (cc == elementStressAndForce.ForceImag.Length - 1)
                        str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", force)).PadLeft(16);
                    else
                        str += (String.Format(CultureInfo.InvariantCulture, "{0:0.00000000E+00}", force)).PadLeft(16) + ", ";
                    cc++;
                }
            }

            return str.ToString(CultureInfo.InvariantCulture);
        }
    }
}
