/*
 * Declares a disposable reader that returns the damage results for one check point and result
 * case.
 */
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Storage.Fatigue
{
    public interface IFatigueResultReader : IDisposable
    {
        List<IResultPointDamageResult> ReadFatigueCheckPointResults(int checkPointId, int resultCase);
    }
}
