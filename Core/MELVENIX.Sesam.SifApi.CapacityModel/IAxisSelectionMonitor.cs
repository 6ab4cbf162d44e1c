/*
 * Records selected stresses and direction cosines per result point, and closes each time step.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IAxisSelectionMonitor
    {
        void RecordAxisSelection(int resultPointId, double selectedStress, double[] directionCosines);
        void FinaliseTimeStep();
    }
}
