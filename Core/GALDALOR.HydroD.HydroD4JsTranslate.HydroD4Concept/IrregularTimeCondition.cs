/*
 * Turns the lines of an irregular time condition script into assignments on an
 * IrregularTimeCondition object in the output script. The constructor registers one translator per
 * script call path in LineTranslators, and each translator returns text to append, or an empty
 * string when nothing is emitted. Wind sea and swell have matching sets of keys that differ only
 * in the property names they write. A spreading line stores its argument in an instance field, and
 * the next component count line for that sea uses it to split the total count over the spreading's
 * directions. The split therefore happens only when the spreading line is translated before the
 * count line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// Translates an irregular time condition; spreading names are remembered so a later component
    /// count can be split over directions.
    /// </summary>
    public class IrregularTimeCondition : H4ConceptBase
    {
        /// <summary>
        /// Swell spreading argument waiting for the next swell component count line; null or empty
        /// means none is pending, and HandleWaveComponentCount clears it through its ref parameter.
        /// </summary>
        private string swellSpreadingSpecifiedConceptName = null; // JS
        /// <summary>
        /// Wind sea counterpart of the swell field, written by the wind sea spreading translator
        /// and read and cleared the same way.
        /// </summary>
        private string windSeaSpreadingSpecifiedConceptName = null; // JS
        /// <summary>
        /// Recorded through AddLimitationInfo under the count key each time an integer count is
        /// split over spreading directions.
        /// </summary>
        const string LimitationInfo = "In the new version of HydroD the irregular time condition is changed compared to version 4.10. This means\r\n                                                                        the realization of the wave time series will be different, but the statistical properties remain the same.";
        /// <summary>
        /// Recorded through AddNotSupportedInfo when either componentsAlgo line names the random
        /// sub-blocks algorithm.
        /// </summary>
        const string NotSupportedGenerateWaveComponents = "The new version does not support GenerateWaveComponentsRandomSubBlocks. During the translation\r\n                                                                        of this algorithm, the Uniform algorithm will be used in a new version of HydroD.";
        public IrregularTimeCondition()
        {
            // dataInfo is inserted verbatim, so a value such as true becomes IncludeWindSea =
            // true; the heading, spectrum and seed translators below pass their values through in
            // the same way.
            LineTranslators.Add("waterSurface().useWindSea", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.IncludeWindSea = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().windSea().mainHeading", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.DirectionWindSea = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().windSea().spectrum", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.WaveSpectrumWindSea = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().windSea().spreading", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Remembered so the following waveComponentCount can be divided over this
                // spreading's directions.
                windSeaSpreadingSpecifiedConceptName = dataInfo;
                // Two statements are emitted, the spreading assignment and its use flag, so a
                // spreading line alone turns spreading on in the output.
                return $"{conceptName}.SpreadingWindSea = {dataInfo};{System.Environment.NewLine}{conceptName}.UseSpreadingWindSea = true;{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().windSea().randomSeed", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.RandomSeedWindSea = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().windSea().waveComponentCount", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Passing the field by ref lets the helper clear the pending wind sea spreading;
                // the strings select the wind sea limitation key and property names.
                return HandleWaveComponentCount(conceptName, dataInfo, ref windSeaSpreadingSpecifiedConceptName, "IrregularTimeCondition->windSea().waveComponentCount", "NumberOfComponentsPerDirectionWindSea", "NumberOfSpreadingDirectionsWindSea");
            });

            LineTranslators.Add("waterSurface().windSea().componentsAlgo", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Random sub-blocks is not carried over; it is recorded as unsupported and nothing
                // is emitted for it.
                if (dataInfo == "GenerateWaveComponentsRandomSubBlocks")
                {
                    // The value is reported as not supported and no algorithm assignment is
                    // written, so the output object keeps its own default algorithm for wind sea.
                    AddNotSupportedInfo(dataInfo, NotSupportedGenerateWaveComponents);
                    return string.Empty;
                }
                // Any other algorithm value is written as the uniform algorithm.
                return conceptName + ".AlgorithmWindSea = IrregularTimeConditionAlgorithm.GenerateWaveComponentsUniform;" + System.Environment.NewLine;
            });

            LineTranslators.Add("waterSurface().useSwell", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.IncludeSwell = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().swell().mainHeading", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.DirectionSwell = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().swell().spectrum", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.WaveSpectrumSwell = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().swell().spreading", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Swell counterpart of the wind sea spreading translator; the stored name is
                // consumed by the next swell count line.
                swellSpreadingSpecifiedConceptName = dataInfo;
                return $"{conceptName}.SpreadingSwell = {dataInfo};{System.Environment.NewLine}{conceptName}.UseSpreadingSwell = true;{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().swell().randomSeed", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return $"{conceptName}.RandomSeedSwell = {dataInfo};{System.Environment.NewLine}";
            });

            LineTranslators.Add("waterSurface().swell().waveComponentCount", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                return HandleWaveComponentCount(conceptName, dataInfo, ref swellSpreadingSpecifiedConceptName, "IrregularTimeCondition->swell().waveComponentCount", "NumberOfComponentsPerDirectionSwell", "NumberOfSpreadingDirectionsSwell");
            });

            LineTranslators.Add("waterSurface().swell().componentsAlgo", (conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath) =>
            {
                // Only an exact match of the value is treated as unsupported; any other text falls
                // through to the uniform assignment.
                if (dataInfo == "GenerateWaveComponentsRandomSubBlocks")
                {
                    AddNotSupportedInfo(dataInfo, NotSupportedGenerateWaveComponents);
                    return string.Empty;
                }
                return conceptName + ".AlgorithmSwell = IrregularTimeConditionAlgorithm.GenerateWaveComponentsUniform;" + System.Environment.NewLine;
            });
        }

        /// <summary>
        /// Only the first constructor argument, the loading condition, is used; every condition is
        /// given InputType UserDefined.
        /// </summary>
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var parameters = GetParameters(dataInfo);
            // Written unquoted so it names the loading condition variable in the output script,
            // while conceptName is written both as the variable and as a quoted name.
            var loadCondName = parameters[0].Trim();

            var sb = new StringBuilder();

            sb.AppendLine($"{conceptName} = new IrregularTimeCondition({loadCondName}, \"{conceptName}\");");
            sb.AppendLine($"{conceptName}.InputType = IrregularTimeConditionInputType.UserDefined;");

            return sb.ToString();
        }

        /// <summary>
        /// Example: after a spreading mapped to 5 directions, a count of "30" yields
        /// NumberOfComponentsPerDirection = 6 and NumberOfSpreadingDirections = 5, and the
        /// limitation note is recorded.
        /// </summary>
        private string HandleWaveComponentCount(string conceptName, string dataInfo, ref string spreadingSpecifiedConceptName, string waveComponentCountKey, string numberOfComponentsPerDirectionKey, string numberOfSpreadingDirectionsKey)
        {
            var sb = new StringBuilder();

            // Without a spreading seen first, the count is copied across unchanged as components
            // per direction.
            if (string.IsNullOrEmpty(spreadingSpecifiedConceptName))
            {
                return $"{conceptName}.{numberOfComponentsPerDirectionKey} = {dataInfo};{System.Environment.NewLine}";
            }

            // Falls back to 7 directions when the spreading has no recorded direction count.
            int numberOfDirections = Translator.Workspace.CosineSpreadingToNumberOfDirectionsDictionary.GetValueOrDefault(spreadingSpecifiedConceptName, 7);
            // Cleared through the ref, so a spreading applies only to the first component count
            // after it.
            spreadingSpecifiedConceptName = null;

            // Only a whole-number count is split; the spreading has already been cleared above, so
            // even a pass-through count consumes it.
            if (int.TryParse(dataInfo, out int waveComponentCount))
            {
                // The direction count comes either from the workspace dictionary or from the
                // fallback, so the ceiling division uses whichever of those was found.
                int waveNumberOfComponentsPerDirection = CalculateComponentsPerDirection(waveComponentCount, numberOfDirections);
                AddLimitationInfo(waveComponentCountKey, LimitationInfo);
                // The split writes both properties, the per-direction count and the direction
                // count, unlike the pass-through paths that write only the per-direction count.
                sb.Append(GenerateComponentCountTranslation(conceptName, numberOfComponentsPerDirectionKey, waveNumberOfComponentsPerDirection, numberOfSpreadingDirectionsKey, numberOfDirections));
                return sb.ToString();
            }
            // A non-integer count is passed through as is, without splitting.
            return $"{conceptName}.{numberOfComponentsPerDirectionKey} = {dataInfo};{System.Environment.NewLine}";
        }

        private static int CalculateComponentsPerDirection(int waveComponentCount, int numberOfSpreadingDirections)
        {
            // Rounds up so the total never falls below the old count, e.g. 100 components over 7
            // directions gives 15 each, 105 in all.
            return (int)Math.Ceiling(waveComponentCount / (double)numberOfSpreadingDirections);
        }

        /// <summary>
        /// Builds two assignment lines, components per direction first and then the direction
        /// count, each ending with the platform newline.
        /// </summary>
        private static string GenerateComponentCountTranslation(string conceptName, string numberOfComponentsPerDirectionKey, int numberOfComponentsPerDirection, string numberOfSpreadingDirectionsKey, int numberOfSpreadingDirections)
        {
            return $"{conceptName}.{numberOfComponentsPerDirectionKey} = {numberOfComponentsPerDirection};{System.Environment.NewLine}" +
                   $"{conceptName}.{numberOfSpreadingDirectionsKey} = {numberOfSpreadingDirections};{System.Environment.NewLine}";
        }
    }
}
