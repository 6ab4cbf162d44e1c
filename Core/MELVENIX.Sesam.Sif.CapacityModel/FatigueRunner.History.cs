using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public partial class FatigueRunner<T>
{
    /// <summary>
    /// Walks the result cases of the model in order as the time steps of the history: each case
    /// is read into the check point, which adds the principal stress of every result point to the
    /// history; the first, last and smallest time step are kept.
    /// </summary>
    private void ComputePrincipalStressHistory()
    {
        _principalStressHistory.Clear();
        int idx = 0;
        foreach (object id in _finiteElementModel!.GetFiniteElementResultCaseIds)
        {
            int resultCaseId = Convert.ToInt32(id, System.Globalization.CultureInfo.InvariantCulture);
            NextTimeStep(idx, resultCaseId);
            _fatigueCheckPoint!.SetResultData(resultCaseId, _finiteElementModel);
            _fatigueCheckPoint.ComputePrincipalStress(idx, _lastTimeStep, _principalStressHistory);
            idx++;
        }
        _fatigueCheckPoint!.HasBeenRun = true;
    }
}
