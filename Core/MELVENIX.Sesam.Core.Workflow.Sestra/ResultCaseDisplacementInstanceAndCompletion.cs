using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Workflow.Sestra;

/// <summary>
/// A class implementing deposition of data from Sestra for a Result Case related to Element Displacement result.
/// </summary>
public class ResultCaseDisplacementInstanceAndCompletion : SestraElementCompletionBase, ISestraElementInstance
{
    /// <summary>
    /// Counts every DisplacementTimeStep pushed since construction; Complete reports this total, so
    /// one instance should serve a single time series.
    /// </summary>
    private int numberOfTimeSteps;

    public ResultCaseDisplacementInstanceAndCompletion(IPostProcessingPipeline postProcessingPipeline) : base(postProcessingPipeline)
    {
    }

    public override void Complete()
    {
        Pipeline.Push(new TimeSeriesCompletedMessage()
        {
            NumberOfTimeSteps = numberOfTimeSteps
        });
    }

    // Result cases come whole, keyed by node, from the streaming runner; the per-element form has no node ids.
    void ISestraElementInstance.Instance(int elementId, double[] rdresref, List<double[]> displacements, double conversionFactorLength) =>
        throw new NotSupportedException("Result case displacements are taken per result case, from the streaming runner.");

    void ISestraElementInstance.Instance(double[] rdresref, IDictionary<int, double[]> displacements, double conversionFactorLength)
    {
        Dictionary<int, double[]> nodeDisplacements = new Dictionary<int, double[]>();
        foreach (KeyValuePair<int, double[]> originalDisplacement in displacements)
        {
            // The clone keeps the caller's arrays untouched and carries any entries past index 2
            // over unscaled; only the three translations are lengths.
            double[] displacement = (double[])originalDisplacement.Value.Clone();
            for (int i = 0; i < 3; i++) //'ux', 'uy', 'uz'
            {
                // Scales translations to metres, e.g. 12.5 mm with a factor of 0.001 becomes
                // 0.0125.
                displacement[i] = conversionFactorLength * originalDisplacement.Value[i];
            }

            nodeDisplacements[originalDisplacement.Key] = displacement;
        }

        Rdresref originalRdresref = new Rdresref(rdresref);
        var message = new DisplacementTimeStep()
        {
            NodeDisplacements = nodeDisplacements,
            ResultCaseId = originalRdresref.Ires,
            Time = originalRdresref.TimeInstant
        };

        // Incremented before the push, so the count includes a step even if pushing it throws.
        numberOfTimeSteps++;

        Pipeline.Push(message);
    }
}
