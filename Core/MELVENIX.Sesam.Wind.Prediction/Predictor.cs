/*
 * Estimates a per-load-case runtime by counting beams and nodes in a FEM file. It turns those
 * counts and the time-step settings into a nine-value feature row and runs a random-forest ONNX
 * model loaded from the predictionmodels folder beside the application. The model returns one
 * value per application label, and only the applications switched on in PredictorInput are summed
 * into the first tuple item. Any exception along the way, such as an unreadable FEM file or a
 * missing model, yields (0, 0, 0). A separate helper converts a runtime into credits.
 */
using MELVENIX.Sesam.Wind.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using FEMFile = MELVENIX.Sesam.Wind.Helpers.FEMFile;
using Microsoft.ML.OnnxRuntime;
using SesamWindModel;

namespace MELVENIX.Sesam.Wind.Prediction;

public static class Predictor
{
    public class PredictorInput
    {
        public string FemFile;
        public double MudLine;
        public double WaterDepth;
        public double WaterDepthDifference;
        public double WaveTimeIncrement;
        public double TimeIncrement;
        public double OutputPostProcessingTimeIncrement;
        public double SimLength;
        public StructureType StructureType;
        public WorkspaceType WorkspaceType;
        public WorkflowType WorkflowType;
        public bool DoDynamicAnalysis;
        public bool DoDynamicAnalysisModal;
        public (bool Wajac, bool Mergeloads, bool Sestra, bool FrameworkApplication) Applications;
    }

    /// <summary>
    /// The two divisions by 60 turn seconds into hours, so 10 DLCs at 360 seconds with the default
    /// multiplier give 10 * 3.75 * 360 / 3600 = 3.75 credits.
    /// </summary>
    public static double EstimatedAmountOfCredits(int numberOfDlcs, double runtimePerDlcInSeconds, double creditMultiplier = 3.75) => numberOfDlcs * creditMultiplier * runtimePerDlcInSeconds / 60 / 60;

    public static (long sesamsara, long workajc, long wirla) EstimateRuntimePerLoadCase(PredictorInput input)
    {
        try
        {
            // Convert input to onnx inputs
            var stad = 1;
            // stad stays 1 when either dynamic option is on and becomes 0 only when both are off.
            if (input.DoDynamicAnalysis == false
                && input.DoDynamicAnalysisModal == false)
            {
                stad = 0;
            }

            var numberOfBeams = FEMFile.Beams.GetNumberOfElementsInModel(input.FemFile);
            // The sea level passed on is the water depth plus its difference, so elements are
            // counted between that level and the mud line.
            var numberOfBeamsBetweenSeaLevelAndMudLine = FEMFile.Beams.GetNumberOfElementsBetweenSeaLevelAndMudLine(
                input.FemFile,
                input.MudLine,
                input.WaterDepth + input.WaterDepthDifference);

            var numberOfNodes = FEMFile.Beams.GetNumberOfNodes(input.FemFile);

            var typeOfWorkSpace = -1f;

            // Workspace types not listed here keep -1, like NotSet, and so make the check below
            // return zeros.
            switch (input.WorkspaceType)
            {
                case WorkspaceType.Preliminary:
                    typeOfWorkSpace = 1;
                    break;
                case WorkspaceType.Detail:
                    typeOfWorkSpace = 0;
                    break;
                case WorkspaceType.NotSet:
                    typeOfWorkSpace = -1;
                    break;
            }

            // Default prediction value
            var wirla = 0f;

            // Without beams, a positive time increment and simulation length, and a known
            // workspace type, the model is not run and all three results are 0.
            if (!(numberOfBeams > 0
                  && input.TimeIncrement > 0
                  && input.SimLength > 0
                  && typeOfWorkSpace >= 0))
            {
                return (0, 0, 0);
            }



            // The model reads features by position, so this order must match the order spelled out
            // in the tensor input name below.
            float[] inputTensorData = [stad, typeOfWorkSpace, numberOfNodes, numberOfBeams, numberOfBeamsBetweenSeaLevelAndMudLine, (float)input.SimLength, (float)input.WaveTimeIncrement, (float)input.TimeIncrement, (float)input.OutputPostProcessingTimeIncrement];



            var directory = Path.Combine(FileUtils.GetLongPathIfNeeded(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "predictionmodels")), "random_forest_regressor_model_new.onnx");
            // A new session is loaded on every call and disposed when the method returns.
            using var session = new InferenceSession(directory);
            // Create input tensor
            var inputTensor =
                new Microsoft.ML.OnnxRuntime.Tensors.DenseTensor<float>(inputTensorData, [1, inputTensorData.Length]);

            // Prepare inputs
            var inputs = new List<NamedOnnxValue>
            {
                NamedOnnxValue.CreateFromTensor(
                    "Analysis_type_WorkspaceType_NumberOfNodes_NumberOfElements_ElementsBetweenSeaLevelAndMudLine_SimulationLength_WaveTimeStep_StructuralAnalysisTimeStep_FinalTimeStep",
                    inputTensor)
            };

            // Run inference
            var results = session.Run(inputs);

            // Extract predictions
            var predictions = results.First().AsEnumerable<float>().ToArray();

            // Predictions are matched to these labels by index, so a model output with more than
            // four values throws, and the catch returns zeros.
            var labelNames = new List<string>
            {
                "Wajac_TimeDifference",
                "Interface Loads Merge_TimeDifference",
                "Sestra_TimeDifference",
                "Framework_TimeDifference",
            };

            // Output results
            for (var i = 0; i < predictions.Length; i++)
            {
                var label = labelNames[i];
                // Each value is rounded to two decimals before summing, and the final cast to long
                // drops the fraction, so a sum of 12.76 becomes 12.
                var value = (float)Math.Round(predictions[i], 2);
                Console.WriteLine($"Label: {label} | Predicted value: {value}");

                if (label == "Wajac_TimeDifference" && input.Applications.Wajac)
                {
                    wirla += value;
                }
                else if (label == "Interface Loads Merge_TimeDifference" && input.Applications.Mergeloads)
                {
                    wirla += value;
                }
                else if (label == "Sestra_TimeDifference" && input.Applications.Sestra)
                {
                    wirla += value;
                }
                else if (label == "Framework_TimeDifference" && input.Applications.FrameworkApplication)
                {
                    wirla += value;
                }
            }


            // As we have model errors, the predicted value might be negative, but can't be. Set to 0
            if (wirla < 0)
            {
                wirla = 0;
            }


            // Actually not used anymore, so just return 0.
            return ((long)wirla, 0, 0);
        }
        catch
        {
            // ignored
            return (0, 0, 0);
        }
    }
}
