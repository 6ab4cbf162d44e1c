/*
 * Declares a disposable writer for fatigue check point data: geometry and stress setup, damage
 * results per result case, and stress results at a given time. A check point's results can be
 * stored in one call, or the check point can be defined with angular sectors, filled per sector
 * and angle, and then finalized per result case.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.Storage.Fatigue
{
    public interface IFatigueResultWriter : IDisposable
    {
        /// <summary>
        /// Coordinates are paired with an integer, transformations are passed as arrays in column
        /// order, and the wnl flag comes with its own list of points.
        /// </summary>
        void StoreFatigueCheckPointProperties(int checkPointId,
                                                int pointType,
                                                int snCurveId,
                                                int stressStateType,
                                                List<(int, Point)> resultPointCoordinates,
                                                List<double[]> transformationsColumnOrder, bool wnlOption, List<Point> wnlAtResultPoints);

        /// <summary>
        /// Records which result components make up the stress state of a check point.
        /// </summary>
        void StoreStressComponentDefinition(int checkPointId, int stressStateType, List<int> resultComponents);

        /// <summary>
        /// Stores a complete damage result list in one call, together with the time series length.
        /// </summary>
        void StoreFatigueCheckPointResults(int resultCase,
                                            int checkPointId,
                                            int sesamEntityNumber,
                                            int fatigueCheckPointSide,
                                            double timeSeriesLength,
                                            List<IResultPointDamageResult> results);

        /// <summary>
        /// Same as the overload above, with a check point name added.
        /// </summary>
        void StoreFatigueCheckPointResults(int resultCase,
                                            int checkPointId,
                                            string checkPointName,
                                            int sesamEntityNumber,
                                            int fatigueCheckPointSide,
                                            double timeSeriesLength,
                                            List<IResultPointDamageResult> results);

        /// <summary>
        /// Sectors are from-to angle pairs, each with a matching count of candidate angles.
        /// </summary>
        void DefineFatigueCheckPoint(int checkPointId,
                                    List<(double, double)> sectorsFromToAngle,
                                    List<int> numberOfCandidateAnglesInSectors,
                                    int sesamEntityNumber,
                                    int fatigueCheckPointSide,
                                    int numberOfResultPoints,
                                    double timeSeriesLength);

        /// <summary>
        /// Named variant of the definition above.
        /// </summary>
        void DefineFatigueCheckPoint(int checkPointId,
                                    string checkPointName,
                                    List<(double, double)> sectorsFromToAngle,
                                    List<int> numberOfCandidateAnglesInSectors,
                                    int sesamEntityNumber,
                                    int fatigueCheckPointSide,
                                    int numberOfResultPoints,
                                    double timeSeriesLength);

        /// <summary>
        /// Adds results for one candidate angle, located by sector index and angle index, with the
        /// angle value also given.
        /// </summary>
        void AddCheckPointResults(int resultCase,
                                    int checkPointId,
                                    int sectorIndex,
                                    int angleIndex,
                                    double angle,
                                    List<IResultPointDamageResult> results);

        /// <summary>
        /// Takes no result data; only the result case and check point id identify what is
        /// finalized.
        /// </summary>
        void FinalizeFatigueCheckPointResults(int resultCase, int checkPointId);

        /// <summary>
        /// Each entry holds real and imaginary stress components and a principal direction for one
        /// result point at the given time.
        /// </summary>
        void StorePrincipalStressResults(int resultCase,
                                    int checkPointId,
                                    double time,
                                    List<IResultPointStressResult> results);
    }
}
