/*
 * Builds and filters the damage results table. CreateDamageResultsTable turns each FatDam result
 * into a row and orders the rows by damage, largest first. FilterResultsTable then applies an
 * optional lower damage bound and can reduce the rows to the worst one for each element, joint and
 * side.
 */
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Wind.DamageResults
{
    public static class Operations
    {
        /// <summary>
        /// The logger is named after the type declaring this initializer, which is Operations.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

        public static List<DamageResultsTableRow> CreateDamageResultsTable(List<FatDam> flatResultList, SesamWindExtensionSetUpWaveWindCombination[] modelWaveWindCombinations)
        {
            var result = new List<DamageResultsTableRow>();
            try
            {
                if (flatResultList != null)
                {
                    // Each row gets the result's own DamSum as its damage value, and the wave/wind
                    // combinations are passed through unchanged. A null list yields an empty
                    // table.
                    result.AddRange(flatResultList.Select(result => DamageResultsTableRow.GenerateTableRow(result, result.DamSum, modelWaveWindCombinations)));
                }

                result.Sort((p1, p2) => p2.PositionNr.CompareTo(p1.PositionNr));
                // This last Sort sets the final order, which is descending DamageData.
                result.Sort((p1, p2) => p2.DamageData.CompareTo(p1.DamageData));

                return result;

            }
            catch (Exception e)
            {
                // Errors are logged rather than rethrown, and the caller gets an empty list
                // instead of a partial one.
                Log.Error("Exception in CreateDamageResultsTable: ", e);
            }
            return new List<DamageResultsTableRow>();
        }

        /// <summary>
        /// Filter the unfiltered table with information provided in UI
        /// </summary>
        /// <param name="unfilteredTable">Unfiltered table</param>
        /// <param name="useBoundaryValue">True if on, otherwise false</param>
        /// <param name="lowestResultBoundaryValue">The selected lowest result boundary value</param>
        /// <param name="shallShowWorstResultsForEachNode">Option if showing worst results for each tubular joint node (identified with element and node name) is on or not</param>
        public static List<DamageResultsTableRow> FilterResultsTable(List<DamageResultsTableRow> unfilteredTable, bool useBoundaryValue, double lowestResultBoundaryValue, bool shallShowWorstResultsForEachNode)
        {
            var filteredTable = new List<DamageResultsTableRow>();

            if (unfilteredTable == null)
            {
                // Null input yields null, not an empty list.
                return null;
            }

            if (useBoundaryValue)
            {
                // The bound is inclusive, so a row whose damage equals it is kept.
                filteredTable.AddRange(unfilteredTable.Where(damageResultsTableRow => damageResultsTableRow.DamageData >= lowestResultBoundaryValue));
            }
            else
            {
                // No copy is made here, so the returned list can be the caller's own list when no
                // per-node reduction follows.
                filteredTable = unfilteredTable;
            }

            if (shallShowWorstResultsForEachNode)
            {
                var shownWorstResultForEachNode = new List<DamageResultsTableRow>();

                foreach (var row in filteredTable)
                {
                    // The worst row is searched in the unfiltered table, yet it can't fall below
                    // the bound because its damage is at least that of the row that passed. On
                    // ties, MaxBy keeps the first row found.
                    var currentWorstForNodeRow = unfilteredTable
                        .Where(x => (x.ElementName == row.ElementName && x.JointName == row.JointName && x.SideDescription == row.SideDescription))
                        .MaxBy(x => x.DamageData);

                    // Several rows of one group that pass the filter find the same worst row. This
                    // check adds it once, in the order its group first appears.
                    if (!shownWorstResultForEachNode.Contains(currentWorstForNodeRow))
                    {
                        shownWorstResultForEachNode.Add(currentWorstForNodeRow);
                    }
                }

                filteredTable = shownWorstResultForEachNode;
            }


            return filteredTable;
        }
    }
}
