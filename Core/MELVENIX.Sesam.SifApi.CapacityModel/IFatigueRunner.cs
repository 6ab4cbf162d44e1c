using MELVENIX.Sesam.SifApi.AnalysisModel;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

/// <summary>
/// Runs the fatigue check of one check point over the results of a finite element model: reads the
/// stress history, counts the cycles and sums the damage per result point.
/// </summary>
public interface IFatigueRunner<T> : IDisposable where T : IFatigueCheckPoint
{
    void AddResultModel(IFiniteElementModel finiteElementModel);

    void AddFatigueCheckPoint(T fatigueCheckPoint);

    int CheckStatus();

    List<(int ResultPointNumber, double[] Damage)> Run(IFatigueRunData fatigueRunData);

    List<(int ResultPointNumber, double[] Damage)> Run(IFatigueRunData fatigueRunData, double firstTimeStep, double lastTimeStep, double deltaTimeStep, int rainflowCycleCountMethodType = 0);

    List<(int ResultPointNumber, double[] Damage)> ComputeDamage(IFatigueRunData fatigueRunData, IRainflowCycleCountAccumulator rainflowCycleCountAccumulator, ITimeStepInformation timeStepData);

    List<ElementDamageResult> ComputeDamage(IFatigueRunData fatigueRunData, IRainflowCycleCountElementAccumulator rainflowCycleCountAccumulator, ITimeStepInformation timeStepData);

    void Close();
}
