/*
 * Builds the plain-text log messages for a reconstruction run: an initialization summary, a table
 * of summed reaction forces, and a node table comparing requested global coordinates with the FEM
 * nodes that were matched to them. The methods are static and only read from the databases, load
 * manager, input and locator they are given, so they can be called in any order once those objects
 * are set up. GetInitializationSummary expects the load manager to have its computation times and
 * a non-empty sequence of output times, because it reads their first and last elements with no
 * checks. Most numbers are written with the invariant culture so the log looks the same on every
 * machine.
 */
using MELVENIX.Sesam.RecTool.Core;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.HydSim;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using Newtonsoft.Json.Linq;
using System.Text;
using MELVENIX.Sesam.RecTool.Fourier.CL;

namespace MELVENIX.Sesam.RecTool.RecTool1
{
    public static class RecToolMessages
    {
        /// <summary>
        /// The invariant culture keeps '.' as the decimal separator whatever the machine locale is;
        /// GetNodeSummaryString uses the culture passed to it instead.
        /// </summary>
        static System.Globalization.CultureInfo myCulture = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Each section's text is worked out first from flags on the load manager, databases and
        /// input, and then everything is written in a fixed order into one StringBuilder; the
        /// string starts and ends with an empty line.
        /// </summary>
        public static string GetInitializationSummary(
        IUnitResponseDatabases databases,
        RecToolLoadManager loadManager,
        WaveComponentInfo? waveComponents,
        RecToolInput input,
        IEnumerable<double> outputTimes,
        double dT,
        int N,
        bool gpu)
        {
            var nodalForces = loadManager.NodalForces;
            // For example, one source named "Morison" that has a correction file gives "Yes, from
            // 1 source(s): Morison (explicit static correction).", and an empty list gives "No.".
            string nodalForceString = nodalForces.Count == 0 ? "No." : $"Yes, from {nodalForces.Count} source(s): ";
            for (int i = 0; i < nodalForces.Count; i++)
            {
                nodalForceString += nodalForces[i].name;
                // An explicit correction signal takes precedence over the automatic flag; the
                // automatic text appears only when the flag compares equal to true.
                if (nodalForces[i].staticCorrection!=null)
                {
                    nodalForceString += " (explicit static correction)";
                }
                else if (input.ApplyMeanNodalForcesStaticCorrection == true)
                {
                    nodalForceString += " (automatic static correction)";
                }
                else
                {
                    nodalForceString += " (no static correction)";
                }
                // Sources are separated by commas, and the last one ends with a period.
                nodalForceString += i < nodalForces.Count-1 ? ", " : ".";
            }
            string waveElevationString = loadManager.IsWaveElevationDefinedAndSelected ? "Yes" : "No";
            string waveComponentsString = loadManager.IsWaveComponentsDefinedAndSelected ? "Yes" : "No";

            string motionString = loadManager.IsMotionDefinedAndSelected ? "Yes" : "No";
            string driftMotionCorrectionString = loadManager.IsDriftMotionCorrectionDefinedAndSelected ? "Yes" : "No";

            // If the database has no static response, "Not included." is shown whatever
            // IncludeStaticResponseFromDiffractionDatabase says.
            string staticResponseString = "Not included.";
            if (databases.HasStaticResponse)
            {
                if (input.IncludeStaticResponseFromDiffractionDatabase)
                {
                    staticResponseString = "From diffraction unit response database.";
                }
                else
                {
                    staticResponseString = "Separate static response database used.";
                }
            }

            string nodalResponseString = databases.HasNodalResponse ? "Yes" : "No";
            // Despite its name, this is a numeric format string and not a frequency; with the
            // invariant culture, 12.5 prints as "1.250E+01" and 0.05 as "5.000E-02". It is used
            // for times, step sizes and frequencies alike.
            string responseBaseFrequencyString = "0.000E+00";

            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine("***    Reconstruction Initialization    ***");
            // The GPU line is written only when GPU use was requested; if no device is found, the
            // text says the CPU is used instead.
            if (gpu)
            {
                if (GPU.HasGPU())
                {
                    sb.AppendLine($"GPU acceleration is used. GPU device: {GPU.GetDeviceName()}.");
                }
                else
                {
                    sb.AppendLine("GPU acceleration is not available. CPU will be used.");
                }
            }

            sb.AppendLine("Model:");
            sb.AppendLine($"    Number of nodes: {databases.NumberOfNodes}");
            sb.AppendLine($"    Number of nodes with reaction forces (boundary conditions): {databases.NumberOfNodesWithReactionForces}");
            sb.AppendLine("Input signals:");
            sb.AppendLine($"    Nodal force attached: {nodalForceString}");
            // Any filter type other than Fixed or Automatic is reported as no filter.
            switch (input.NodalForcesFilterType)
            {
                case FilterType.Fixed:
                    sb.AppendLine($"        Low-pass filter applied to nodal forces: {input.NodalForcesFilterUpperLimit} Hz.");
                    break;
                case FilterType.Automatic:
                    sb.AppendLine("        Low-pass filter applied to nodal forces: Unit-motion highest frequency used.");
                    break;
                default:
                    sb.AppendLine("        No filter applied.");
                    break;
            }
            // This is the array of computation times and not a step size; the null-forgiving
            // operator only silences the compiler, so a null array would throw when Count is
            // called.
            var dT2 = loadManager.ComputationTimes!;
            sb.AppendLine($"    Wave elevation attached: {waveElevationString}");
            sb.AppendLine($"    Wave components attached: {waveComponentsString}");
            // The drift-correction and component details are written only when wave components are
            // selected, and the details also need a non-null waveComponents.
            if (loadManager.IsWaveComponentsDefinedAndSelected)
            {
                sb.AppendLine($"        Drift-motion correction applied to wave components: {driftMotionCorrectionString}");
                if (waveComponents != null)
                {
                    AppendWaveComponentInfo(sb, responseBaseFrequencyString, waveComponents);
                }
            }
            sb.AppendLine($"    Motion attached: {motionString}");
            // outputTimes is enumerated three times (Count, First, Last); if it is empty, First
            // throws InvalidOperationException.
            sb.AppendLine($"    Time steps outputted: {outputTimes.Count()} steps in the interval [{outputTimes.First().ToString(responseBaseFrequencyString, myCulture)}, {outputTimes.Last().ToString(responseBaseFrequencyString, myCulture)}]");
            sb.AppendLine($"    Time steps computed: {dT2.Count()} steps in the interval [{dT2.First().ToString(responseBaseFrequencyString, myCulture)}, {dT2.Last().ToString(responseBaseFrequencyString, myCulture)}]");
            sb.AppendLine($"    Time step size: {dT.ToString(responseBaseFrequencyString, myCulture)}");
            sb.AppendLine($"    Windowing applied to time-domain input signals before DFT/FFT: {Enum.GetName(typeof(WindowFunctionType), input.WindowFunctionType)}");
            // The frequency resolution is the step size of the real-FFT frequency grid that
            // FastFourierTransformer returns for N samples spaced dT apart.
            sb.AppendLine($"    Delta Frequency of discrete spectrum: {FastFourierTransformer.GetFrequenciesReal(N, dT).GetStepSize().ToString(responseBaseFrequencyString, System.Globalization.CultureInfo.InvariantCulture)}");

            sb.AppendLine("Unit responses:");
            sb.AppendLine($"    Unit-wave response database attached: {(databases.HasWaveResponse ? "Yes" : "No")}");
            // A count of zero unit-motion responses is reported as "No"; otherwise the count of
            // degrees of freedom is shown.
            string unitMotionString = databases.NumberOfUnitMotionResponses != 0 ? $"Yes for {databases.NumberOfUnitMotionResponses.ToString()} degrees of freedom." : "No";
            sb.AppendLine($"    Unit-motion response database attached: {unitMotionString}");
            sb.AppendLine($"    Static response: {staticResponseString}");
            sb.AppendLine($"    Nodal response: {nodalResponseString}");

            sb.AppendLine("    Frequency range:");
            // If the database reports frequencies but the array is empty, only the "Frequency
            // range:" header is printed.
            if (databases.HasResponseFrequencies)
            {
                var responseFrequencies = databases.GetResponseFrequencies();
                if (responseFrequencies.Length > 0)
                {
                    sb.AppendLine($"        Response frequency ranges in database files: [{responseFrequencies.First().ToString(responseBaseFrequencyString, myCulture)}, {responseFrequencies.Last().ToString(responseBaseFrequencyString, myCulture)}].");
                    // Each end of the frequency range is described on its own line: below the
                    // smallest frequency and above the largest, the response is either held
                    // constant or set to zero, depending on the input flags.
                    if (input.ExtendResponseByConstantBelowSmallestFrequency)
                    {
                        sb.AppendLine("        Responses extended continuously by constant values for frequencies *smaller* than " + responseFrequencies.First().ToString(responseBaseFrequencyString, myCulture) + ".");
                    }
                    else
                    {
                        sb.AppendLine("        Responses for frequencies smaller than " + responseFrequencies.First().ToString(responseBaseFrequencyString, myCulture) + " are zero.");
                    }
                    if (input.ExtendResponseByConstantAboveLargestFrequency)
                    {
                        sb.AppendLine("        Responses extended continuously by constant values for frequencies *larger* than " + responseFrequencies.Last().ToString(responseBaseFrequencyString, myCulture) + ".");
                    }
                    else
                    {
                        sb.AppendLine("        Responses for frequencies larger than " + responseFrequencies.Last().ToString(responseBaseFrequencyString, myCulture) + " are zero.");
                    }
                }
            }
            else
            {
                sb.AppendLine("        No frequency-domain data attached.");
            }
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// first holds the means and second the standard deviations, each read at indices 0 to 5 in
        /// the order Fx, Fy, Fz, Mx, My, Mz, so both arrays need at least six entries. The
        /// two-section format pads positive values with a space where negatives carry a minus sign:
        /// 1500 prints as "  1.500E+03 " and -1500 as " -1.500E+03 ", and both are 12 characters
        /// wide like the header columns.
        /// </summary>
        public static string GetReactionForceMessage((double[] first, double[] second) reactionForceSum)
        {
            string format = "  0.000E+00 ; -0.000E+00 ";
            var sb = new System.Text.StringBuilder();
            sb.AppendLine();
            sb.AppendLine("***    Reaction forces summed over degrees of freedom with boundary boundary constraints    ***");
            sb.AppendLine("Reaction forces |     Fx     |     Fy     |     Fz     |     Mx     |     My     |     Mz     |");
            sb.AppendLine($"Mean            |{reactionForceSum.first[0].ToString(format, myCulture)}|{reactionForceSum.first[1].ToString(format, myCulture)}|{reactionForceSum.first[2].ToString(format, myCulture)}|{reactionForceSum.first[3].ToString(format, myCulture)}|{reactionForceSum.first[4].ToString(format, myCulture)}|{reactionForceSum.first[5].ToString(format, myCulture)}|");
            sb.AppendLine($"Std. deviation  |{reactionForceSum.second[0].ToString(format, myCulture)}|{reactionForceSum.second[1].ToString(format, myCulture)}|{reactionForceSum.second[2].ToString(format, myCulture)}|{reactionForceSum.second[3].ToString(format, myCulture)}|{reactionForceSum.second[4].ToString(format, myCulture)}|{reactionForceSum.second[5].ToString(format, myCulture)}|");
            return sb.ToString();
        }

        /// <summary>
        /// Node numbers and coordinate arrays are paired by position. Each row shows the input
        /// global point, that point converted into the FEM system, and its distance to the FEM node
        /// that was matched to it.
        /// </summary>
        public static string GetNodeSummaryString(Transformation3D T, System.Globalization.CultureInfo cultureInfo, IEnumerable<int> nodeNumbersInternal, IEnumerable<double[]> inputGoordinatesGlobal, bool restrictNodalForcesToNodesOnBeams, INodeNumberLocator nodeNumberLocator)
        {
            var str = new StringBuilder();
            // The third section applies to an exact zero, so columns stay aligned; format1 is the
            // same idea with one less leading space.
            string format = "  0.0000E+00 ; -0.0000E+00 ;  0.0000E+00 ";
            string format1 = " 0.0000E+00; -0.0000E+00 ;  0.0000E+00 ";
            var TTildeMatrix = nodeNumberLocator.GetTransformationMatrix();
            str.AppendLine();
            str.AppendLine($"       Number of nodes: {nodeNumbersInternal.Count()}");
            str.AppendLine($"       Restrict nodal forces to nodes on beams: {restrictNodalForcesToNodesOnBeams}");
            str.AppendLine($"       Transformation (translation and Euler angles):");
            // The Euler angles go through DegToRad before printing, so the printed values are in
            // radians as the labels say.
            str.AppendLine($"           x: {T.xm.ToString(format1, cultureInfo)}, y: {T.ym.ToString(format1, cultureInfo)}, z: {T.zm.ToString(format1, cultureInfo)}, phi (rad): {T.phi.DegToRad().ToString(format1, cultureInfo)}, theta (rad): {T.theta.DegToRad().ToString(format1, cultureInfo)}, psi (rad): {T.psi.DegToRad().ToString(format1, cultureInfo)}.");
            str.AppendLine($"       4x4 transformation matrix T such that [X_g;1] = T * [X_FEM;1]:");
            // Row index 2 carries the "T = " label, and the other rows get an indent of the same
            // width, so the matrix columns line up.
            for (int i1 = 0; i1 < 4; i1++)
            {
                if (i1 != 2)
                    str.Append($"           ");
                else
                    str.Append($"       T = ");
                for (int j1 = 0; j1 < 4; j1++)
                {
                    str.Append($"{TTildeMatrix[i1, j1].ToString(format, cultureInfo)}");
                }
                str.AppendLine();
            }
            // Internal numbers are converted to external ids, and each external id is then used to
            // look up the node's coordinates in the FEM system.
            var nodeNumbersExternal = nodeNumberLocator.GetExtIds(nodeNumbersInternal).ToArray();
            var nodeCoordinatesFEM = nodeNumbersExternal.Select(nodeNumberLocator.GetCoordinateInFEMSystem).ToArray();
            str.AppendLine();
            str.AppendLine("       The following nodes were found in the FEM model based on the input coordinates given in the global system.");
            str.AppendLine("       FEM-file coordinates represent the transformed global coordinate. The node closest to these points are selected.");
            str.AppendLine("       Int. id | Ext. id |     x (g)     |     y (g)     |     z (g)     |     x (FEM)   |     y (FEM)   |    z (FEM)    || Dist. to input node |");
            // Each pass calls Count and ElementAt on the input sequences, so
            // inputGoordinatesGlobal must have at least as many entries as there are node numbers.
            for (int i = 0; i < nodeNumbersInternal.Count(); i++)
            {
                // coordinates of the node numerical model
                double[] xyzg = inputGoordinatesGlobal.ElementAt(i);

                // coordinates according to the FEM file
                var xyzFem = nodeNumberLocator.GetCoordinateInFEMSystem(xyzg[0], xyzg[1], xyzg[2]);

                // Deviation in node location
                var eps = Math.Sqrt(Math.Pow(xyzFem.x - nodeCoordinatesFEM[i].x, 2) + Math.Pow(xyzFem.y - nodeCoordinatesFEM[i].y, 2) + Math.Pow(xyzFem.z - nodeCoordinatesFEM[i].z, 2));

                // eps is the straight-line distance between the converted input point and the
                // matched node; for example, points (1,0,0) and (1,3,4) give 5.
                str.AppendLine($"       {nodeNumbersInternal.ElementAt(i).ToString().PadLeft(7)} | {nodeNumbersExternal[i].ToString().PadLeft(7)} | {xyzg[0].ToString(format, cultureInfo)} | {xyzg[1].ToString(format, cultureInfo)} | {xyzg[2].ToString(format, cultureInfo)} | {xyzFem.x.ToString(format, cultureInfo)} | {xyzFem.y.ToString(format, cultureInfo)} | {xyzFem.z.ToString(format, cultureInfo)} ||    {eps.ToString(format, cultureInfo)}    |");
            }
            str.AppendLine();
            return str.ToString();
        }

        /// <summary>
        /// format is the scientific-notation pattern passed in by the caller. The FFT length and
        /// frequency-error lines are added only when the components are defined as FFT components.
        /// </summary>
        private static void AppendWaveComponentInfo(StringBuilder sb, string format, WaveComponentInfo waveComponents)
        {
            sb.AppendLine($"        Number of wave components (all sets): {waveComponents.NumberOfComponents}");
            sb.AppendLine($"        Number of wave component sets: {waveComponents.NumberOfWaveComponentSets}");
            sb.AppendLine($"        Wave components defined as FFT components: {waveComponents.IsWaveComponentsDefinedAsFFTComponents}");
            if (waveComponents.IsWaveComponentsDefinedAsFFTComponents)
            {
                sb.AppendLine($"        FFT length used in calculation: {waveComponents.ActualFFTSize}");
                sb.AppendLine($"        Maximum FFT frequency assignment error: {waveComponents.MaximumFFTFrequencyErrorHz.ToString(format, myCulture)} Hz");
            }

        }
    }
}
