/*
 * Represents one boundary-condition load card for a node. It holds the load case, condition type,
 * phase-shift value, degrees of freedom, and a TimeRecord with the time and values. ToArray
 * flattens these into a numeric array, and ToTextCard formats selected entries of that array as
 * three text lines using a number formatter supplied by the caller.
 */
using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Collections.Generic;
using MELVENIX.Sesam.Wind.NewDataMerger.Cards;

namespace MELVENIX.Sesam.Wind.NewDataMerger
{
    public class BNDispl : ILoadCard, ICardWithTime, ICardWithNode
    {
        public BNDispl(int sesamLocalLoadCaseNumber, int sesamTypeOfBoundaryCondition, int sesamPhaseShiftDefinition, int sesamNodeNumber,
            int ndof, TimeRecord record)
        {
            LoadCaseNumber = sesamLocalLoadCaseNumber;
            NodeNumber = sesamNodeNumber;
            BoundaryConditionType = sesamTypeOfBoundaryCondition;
            Complx = sesamPhaseShiftDefinition;
            NDof = ndof;
            TimeRecord = record;
        }

        /// <summary>
        /// Copies the fields, but the new card shares the same TimeRecord object as the source.
        /// </summary>
        public BNDispl(BNDispl source)
        {
            LoadCaseNumber = source.LoadCaseNumber;
            NodeNumber = source.NodeNumber;
            BoundaryConditionType = source.BoundaryConditionType;
            Complx = source.Complx;
            NDof = source.NDof;
            TimeRecord = source.TimeRecord;
        }

        public int NodeNumber { get; set; }
        public int LoadCaseNumber { get; set; }
        public int BoundaryConditionType { get; private set; }
        public int Complx { get; private set; }
        public int NDof { get; private set; }
        public TimeRecord TimeRecord { get; set; }
        /// <summary>
        /// Yields 0 when no TimeRecord is set, whereas ToArray and ToTextCard need one.
        /// </summary>
        public double Time => TimeRecord?.Time ?? 0;

        public string ToTextCard(Func<double, string> doubleToString)
        {
            // Array layout: 0 time, 1 load case, 2 condition type, 3 phase-shift value, 4 node, 5
            // degrees of freedom, 6 value count, and from 7 onward the values. The text uses
            // entries 1 to 4, 6 and 7 to 12, plus a literal 0, so the record must hold at least
            // six values.
            double[] output = ToArray();
            return $"BNDISPL  {doubleToString(output[1])} {doubleToString(output[2])} {doubleToString(output[3])} {doubleToString(0)}{Environment.NewLine}" +
                $"         {doubleToString(output[4])} {doubleToString(output[6])} {doubleToString(output[7])} {doubleToString(output[8])}{Environment.NewLine}" +
                $"         {doubleToString(output[9])} {doubleToString(output[10])} {doubleToString(output[11])} {doubleToString(output[12])}";
        }

        internal double[] ToArray()
        {
            List<double> output = new List<double>()
            {
                TimeRecord.Time,
                LoadCaseNumber,
                BoundaryConditionType,
                Complx,
                NodeNumber,
                NDof,
                TimeRecord.Record.Count
            };
            output.AddRange(TimeRecord.Record);
            return output.ToArray();
        }
    }
}
