/*
 * Reduces ULS check rows to one maximum utilization per location, keeping the run that produced
 * it. PrepareAccumulatedData splits rows into member positions (empty Joint) and joints (Joint
 * set), sends each group to its own preparer, and merges both results with AddResults. Each
 * preparer first gathers tuples of location, maximum and run. It then turns them into
 * AccumulatedResult entries under one fixed load case key per group, mapping each id to its member
 * or joint name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MELVENIX.Sesam.Results.Implementations;
using MELVENIX.Sesam.Results.Services.Interfaces;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.DamageResults.Accumulators
{
    public class UlsAccumulator
    {
        /// <summary>
        /// Logger for this class, also used by the static helper to report duplicate ids.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public ResultsData PrepareAccumulatedData(IEnumerable<UlsResultsTableRow> ulsResults)
        {
            var res = new ResultsData();

            // Materialized once so the two filters below do not enumerate the source twice; an
            // empty input returns a ResultsData with both dictionaries empty.
            var ulsResultsList = ulsResults.ToList();
            if (!ulsResultsList.Any())
                return res;

            var resultsOnPositions = ulsResultsList.Where(res => string.IsNullOrEmpty(res.Joint)).ToList();
            var resultsOnJoints = ulsResultsList.Where(res => !string.IsNullOrEmpty(res.Joint)).ToList();

            // A group is prepared only when it has rows, so its load case key is absent otherwise.
            if (resultsOnPositions.Any())
            {
                var resultOnPositions = PrepareResultsOnPositionsData(resultsOnPositions);
                res.AddResults(resultOnPositions);
            }

            if (resultsOnJoints.Any())
            {
                var resultOnJoints = PrepareResultsOnJointsData(resultsOnJoints);
                res.AddResults(resultOnJoints);
            }

            return res;
        }

        internal ResultsData PrepareResultsOnJointsData(IEnumerable<UlsResultsTableRow> ulsResults)
        {
            var values = new List<(string beamName, string brace, double maxUtilizationFactor, string loadCaseId, string loadCaseName)>();
            foreach (var result in ulsResults)
            {
                var beamName = result.Joint;
                // Each distinct Brace of a joint row gives one result, searched only within this
                // row's AllResults.
                foreach (var brace in result.AllResults.Select(r => r.Brace).Distinct())
                {                    
                    // Find the load case with the highest utilization including its name
                    string loadCaseId = string.Empty; 
                    string loadCaseName = string.Empty; 
                    // Aggregate runs at once, so the captured loadCaseId and loadCaseName are set
                    // before the tuple is added. Rows are sorted by RunName and only a strictly
                    // greater factor replaces the maximum, so on a tie the first run name wins:
                    // factors 0.9 (run C), 0.8 (run B), 0.9 (run A) give 0.9 from run A. Seeding
                    // with double.MinValue lets any ordinary factor, even a negative one, become
                    // the first maximum.
                    var maxUtilizationFactor = result.AllResults
                        .Where(r => r.Brace == brace)
                        .OrderBy(r => r.RunName)
                        .Aggregate(double.MinValue, (max, r) =>
                        {
                            if (r.UtilizationFactor > max)
                            {
                                loadCaseId = r.RunId;
                                loadCaseName = r.RunName;
                                return r.UtilizationFactor;
                            }
                            return max;
                        });
                    
                    values.Add((beamName, brace, maxUtilizationFactor, loadCaseId, loadCaseName));
                }
            }
            
            var list = new List<Result>();
            var res = new ResultsData();
            foreach (var value in values)
            {
                var beamName = value.beamName;
                var brace = value.brace;
                var maxUtilizationFactor = value.maxUtilizationFactor;
                var loadCaseId = value.loadCaseId;
                var loadCaseName = value.loadCaseName;
                
                var jointId = JointDomainId.CreateId(beamName, brace);
                // TryAdd keeps the first name for a repeated joint id; the error is logged but the
                // result below is still added to the list, unlike the position path.
                if (!res.Results.byBeamById.TryAdd(jointId, beamName))
                {
                    Log.Error($"Skipped adding existing entry {jointId}");
                }
                var newResult = new AccumulatedResult(Guid.Parse("00000000-0000-0000-0000-000000000002"), jointId, maxUtilizationFactor, loadCaseId, loadCaseName);
                list.Add(newResult);
            }

            // All joint maxima go into this one list under a single fixed key.
            res.Results.byLoadcase.Add("00000000-0000-0000-0000-000000000002", list);
            return res;
        }
        internal ResultsData PrepareResultsOnPositionsData(IEnumerable<UlsResultsTableRow> ulsResults)
        {
            var values = new List<(string beamName, string side, double relPos, double maxUtilizationFactor, string loadCaseId, string loadCaseName)>();

            // Extract all the values keeping the beam's name and side so that the values can be stored in an AccumulatedResult object
            foreach (var result in ulsResults)
            {
                var beamName = result.Member;
                // Get unique combinations of hotspots and measuring positions
                foreach (var (side, relPos) in result.AllResults.Select(r => (r.SectionName, r.RelPos)).Distinct())
                {
                    // Find the load case with the highest utilization including its name
                    string loadCaseId = string.Empty;
                    string loadCaseName = string.Empty;
                    // Same RunName-ordered, strictly-greater search as for joints, limited to rows
                    // at this side and position.
                    var maxUtilizationFactor = result.AllResults
                        .Where(r => r.SectionName == side && r.RelPos == relPos)
                        .OrderBy(r => r.RunName)
                        .Aggregate(double.MinValue, (max, r) =>
                        {
                            if (r.UtilizationFactor > max)
                            {
                                loadCaseId = r.RunId;
                                loadCaseName = r.RunName;
                                return r.UtilizationFactor;
                            }
                            return max;
                        });
                    
                    values.Add((beamName, side, relPos, maxUtilizationFactor, loadCaseId, loadCaseName));
                }
            }

            var list = new List<Result>();
            var res = new ResultsData();
            foreach (var value in values)
            {
                var beamName = value.beamName;
                var side = value.side;
                var relPos = value.relPos;
                var maxUtilizationFactor = value.maxUtilizationFactor;
                var loadCaseId = value.loadCaseId;
                var loadCaseName = value.loadCaseName;
                
                // Positions whose id already exists are dropped inside the helper, so the list and
                // byBeamById keep one entry per id.
                AddUtilizationForThisPosition(beamName, side, relPos, res, maxUtilizationFactor, loadCaseId, loadCaseName, list);
            }
            res.Results.byLoadcase.Add("00000000-0000-0000-0000-000000000001", list);
            return res;
        }

        private static void AddUtilizationForThisPosition(string beamName, string side, double relPos, ResultsData result, double utilizationFactor,
            string loadCaseId, string loadCaseName, List<Result> list)
        {
            // The id comes from member name, side and relative position only, so equal values from
            // different input rows give the same id.
            var domainId = BeamDomainId.CreateId(beamName, side, relPos);
            // A duplicate id is logged and the method returns before creating a result, so only
            // the first maximum for that position is kept.
            if (!result.Results.byBeamById.TryAdd(domainId, beamName))
            {
                Log.Error($"Skipped adding existing entry {domainId}");
                return;
            }

            const string accumulatedResultId = "00000000-0000-0000-0000-000000000001";
            var newResult = new AccumulatedResult(Guid.Parse(accumulatedResultId), domainId, utilizationFactor, loadCaseId, loadCaseName);
            list.Add(newResult);
        }
    }
}
