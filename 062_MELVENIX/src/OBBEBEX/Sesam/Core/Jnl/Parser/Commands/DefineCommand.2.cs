/*
 * These methods turn a parsed DEFINE statement into an execution action. VisitDefineStatement
 * checks the runtime type of the statement's child at index 1 to choose a helper. Each helper goes
 * back up to the parent DefineStatementContext, visits that statement's child at index 4 (the
 * option list) with the shared visitor, and casts the result to the directive type. Some helpers
 * also read the statement's child at index 2 as a snapshot range list and store it on the
 * directive. Every helper depends on these fixed child positions, so reordering the grammar rule
 * makes the casts throw.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr4.Runtime.Misc;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;

namespace OBBEBEX.Sesam.Core.Jnl.Parser.Commands
{
    /// <summary>
    /// Class to handle commands for directive 'Define'
    /// </summary>
    public class DefineCommand
    {
        /// <summary>
        /// Process DEFINE command to obtain a JNL/ULS command
        /// </summary>
        /// <param name="context">Parser rule context</param>
        /// <param name="visitor"></param>
        /// <returns>JNL/ULS command</returns>
        public static IExecutionAction VisitDefineStatement([NotNull] JnlParser.JnlParser.DefineStatementContext context, JnlParser.IJnlVisitor<object> visitor)
        {
            // Stays null when the child at index 1 matches none of the seven cases, and that null
            // is what the caller receives.
            IExecutionAction result = null;
            // Only index 1 is inspected, and each case below tests its concrete parser context
            // type.
            var child = context.GetChild(1);
            switch (child)
            {
                case JnlParser.JnlParser.YieldElementResultPointsContext yieldElementResultPointsContext:
                    result = DefineYieldElementResultPointsContextCommand((JnlParser.JnlParser.YieldElementResultPointsContext)child, visitor);
                    break;

                case JnlParser.JnlParser.BucklingSupportTypeContext bucklingSupportTypeContext:
                    result = DefineBucklingSupportTypeContextCommand(bucklingSupportTypeContext, visitor);
                    break;

                case JnlParser.JnlParser.TimeHistoryBucklingTimeDirectiveContext timeHistoryDirectiveContext:
                    result = DefineTimeHistoryBucklingTimeDirectiveContextCommand(timeHistoryDirectiveContext, visitor);
                    break;

                case JnlParser.JnlParser.TimeHistoryYieldTimeDirectiveContext timeHistoryYieldTimeDirectiveContext:
                    result = DefineTimeHistoryYieldTimeDirectiveContextCommand(timeHistoryYieldTimeDirectiveContext, visitor);
                    break;

                case JnlParser.JnlParser.FatigueDamageToFileContext fatigueDamageToFileContext:
                    result = DefineFatigueDamageToFileCommand(fatigueDamageToFileContext, visitor);
                    break;

                case JnlParser.JnlParser.FatigueResultsDumpContext fatigueResultsDumpContext:
                    result = DefineFatigueResultsDumpCommand(fatigueResultsDumpContext, visitor);
                    break;

                case JnlParser.JnlParser.TimeHistoryFatigueTimeContext timeHistoryFatigueTimeContext:
                    result = DefineTimeFatigueDamageContextCommand(timeHistoryFatigueTimeContext, visitor);
                    break;
            }

            // Null here means the DEFINE form was not recognised; this method raises no error for
            // it.
            return result;
        }

        /// <summary>
        /// Builds the yield element result points directive from the option list, then attaches any
        /// snapshot ranges written in the statement.
        /// </summary>
        private static IExecutionAction DefineYieldElementResultPointsContextCommand(JnlParser.JnlParser.YieldElementResultPointsContext parserRuleContext, JnlParser. IJnlVisitor<object> visitor)
        {
            // The cast assumes the kind node sits directly under a DefineStatementContext and
            // throws InvalidCastException if it does not.
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)parserRuleContext.Parent);
            // Index 4 of the statement is taken as the option list; if another node type sits
            // there, this cast fails.
            var yieldElementResultPointsDirectiveOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            // The visitor returns object, so the directive type produced for this option list must
            // match the cast or an InvalidCastException follows.
            var yieldElementResultPointsDirective = (YieldElementResultPointsDirective)visitor.Visit(yieldElementResultPointsDirectiveOptionListContext);
            // The test counts the children of the kind node, but the range list is taken from the
            // parent statement's child at index 2.
            if (parserRuleContext.ChildCount > 2)
            {
                var rangeListNode = (JnlParser.JnlParser.NormalRangeListContext)defineParserRuleContext.GetChild(2);
                // Accept sends the node back through the same visitor, which is expected to return
                // a SnapshotNumberRangeList.
                var rangeList = (SnapshotNumberRangeList)rangeListNode.Accept(visitor);
                // An empty list leaves the property unset, so the directive keeps whatever the
                // option list visit gave it.
                if (rangeList.Any())
                {
                    // The whole list of ranges is stored under the name "SnapshotListOrRange".
                    // That string must match a name SetProperty accepts on the directive.
                    yieldElementResultPointsDirective.SetProperty("SnapshotListOrRange", (List<SnapshotNumberRange>)rangeList);
                }
            }

            return yieldElementResultPointsDirective;
        }

        /// <summary>
        /// Follows the same steps as the yield points helper, but builds a
        /// BucklingSupportTypeDirective and stores the ranges under the same property name.
        /// </summary>
        private static IExecutionAction DefineBucklingSupportTypeContextCommand(JnlParser.JnlParser.BucklingSupportTypeContext parserRuleContext, JnlParser.IJnlVisitor<object> visitor)
        {
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)parserRuleContext.Parent);
            var bucklingSupportTypeDirectiveOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            var bucklingSupportTypeDirective = (BucklingSupportTypeDirective)visitor.Visit(bucklingSupportTypeDirectiveOptionListContext);
            if (parserRuleContext.ChildCount > 2)
            {
                var rangeListNode = (JnlParser.JnlParser.NormalRangeListContext)defineParserRuleContext.GetChild(2);
                var rangeList = (SnapshotNumberRangeList)rangeListNode.Accept(visitor);
                if (rangeList.Any())
                {
                    bucklingSupportTypeDirective.SetProperty("SnapshotListOrRange", (List<SnapshotNumberRange>)rangeList);
                }
            }

            return bucklingSupportTypeDirective;
        }

        /// <summary>
        /// Builds the buckling time directive. Unlike the two helpers above, it turns the range
        /// list into a list of times.
        /// </summary>
        private static IExecutionAction DefineTimeHistoryBucklingTimeDirectiveContextCommand(JnlParser.JnlParser.TimeHistoryBucklingTimeDirectiveContext timeHistoryDirectiveContext, JnlParser.IJnlVisitor<object> visitor)
        {
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)timeHistoryDirectiveContext.Parent);
            var timeHistoryDirectiveOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            var timeHistoryBucklingTimeDirective = (TimeHistoryBucklingTimeDirective)visitor.Visit(timeHistoryDirectiveOptionListContext);
            if (timeHistoryDirectiveContext.ChildCount > 2)
            {
                var rangeListNode = (JnlParser.JnlParser.NormalRangeListContext)defineParserRuleContext.GetChild(2);
                var rangeList = (SnapshotNumberRangeList)rangeListNode.Accept(visitor);
                if (rangeList.Any())
                {
                    // Only each range's start is kept, as a double. For example, ranges starting
                    // at 3 and at 10 give Times [3.0, 10.0], and any range end value is dropped.
                    var times = rangeList.Select(x => (double)x.StartSnapshot).ToList();
                    // Set only when at least one range exists, so an empty range list leaves Times
                    // as the option list visit left it.
                    timeHistoryBucklingTimeDirective.SetProperty("Times", times);
                }
            }

            return timeHistoryBucklingTimeDirective;
        }

        /// <summary>
        /// Uses the same steps and start-only time conversion as the buckling time helper, but
        /// builds a TimeHistoryYieldTimeDirective.
        /// </summary>
        private static IExecutionAction DefineTimeHistoryYieldTimeDirectiveContextCommand(JnlParser.JnlParser.TimeHistoryYieldTimeDirectiveContext timeHistoryDirectiveContext, JnlParser.IJnlVisitor<object> visitor)
        {
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)timeHistoryDirectiveContext.Parent);
            var timeHistoryDirectiveOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            var timeHistoryYieldTimeDirective = (TimeHistoryYieldTimeDirective)visitor.Visit(timeHistoryDirectiveOptionListContext);
            if (timeHistoryDirectiveContext.ChildCount > 2)
            {
                var rangeListNode = (JnlParser.JnlParser.NormalRangeListContext)defineParserRuleContext.GetChild(2);
                var rangeList = (SnapshotNumberRangeList)rangeListNode.Accept(visitor);
                if (rangeList.Any())
                {
                    // As above, a range starting at 7 gives the single time 7.0.
                    var times = rangeList.Select(x => (double)x.StartSnapshot).ToList();
                    timeHistoryYieldTimeDirective.SetProperty("Times", times);
                }
            }

            return timeHistoryYieldTimeDirective;
        }

        /// <summary>
        /// The directive is built from the option list alone. No range list is read, even if the
        /// statement has a child at index 2.
        /// </summary>
        private static IExecutionAction DefineFatigueDamageToFileCommand(JnlParser.JnlParser.FatigueDamageToFileContext fatigueDamageToFileContext, JnlParser.IJnlVisitor<object> visitor)
        {
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)fatigueDamageToFileContext.Parent);
            var fatigueDamageToFileOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            // The visitor must return a FatigueDamageToFile for this option list, or the cast
            // throws.
            var fatigueDamageToFile = (FatigueDamageToFile)visitor.Visit(fatigueDamageToFileOptionListContext);
            return fatigueDamageToFile;
        }

        /// <summary>
        /// Like the damage-to-file helper, this takes everything from the option list at index 4
        /// and reads no snapshot ranges.
        /// </summary>
        private static IExecutionAction DefineFatigueResultsDumpCommand(JnlParser.JnlParser.FatigueResultsDumpContext fatigueResultsDumpContext, JnlParser.IJnlVisitor<object> visitor)
        {
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)fatigueResultsDumpContext.Parent);
            var fatigueResultsDumpOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            var fatigueResultsDump = (FatigueResultsDump)visitor.Visit(fatigueResultsDumpOptionListContext);
            return fatigueResultsDump;
        }

        /// <summary>
        /// Handles the fatigue time history form with the same child checks as the other time
        /// helpers, producing a TimeHistoryFatigueTime.
        /// </summary>
        private static IExecutionAction DefineTimeFatigueDamageContextCommand(JnlParser.JnlParser.TimeHistoryFatigueTimeContext timeHistoryFatigueTimeContext, JnlParser.IJnlVisitor<object> visitor)
        {
            var defineParserRuleContext = ((JnlParser.JnlParser.DefineStatementContext)timeHistoryFatigueTimeContext.Parent);
            var timeHistoryFatigueTimeOptionListContext = (JnlParser.JnlParser.DefineOptionListContext)defineParserRuleContext.GetChild(4);

            var timeHistoryFatigueTime = (TimeHistoryFatigueTime)visitor.Visit(timeHistoryFatigueTimeOptionListContext);
            // As in the other helpers, the child count of the kind node decides whether the
            // statement's child at index 2 is read as a range list.
            if (timeHistoryFatigueTimeContext.ChildCount > 2)
            {
                var rangeListNode = (JnlParser.JnlParser.NormalRangeListContext)defineParserRuleContext.GetChild(2);
                var rangeList = (SnapshotNumberRangeList)rangeListNode.Accept(visitor);
                if (rangeList.Any())
                {
                    // Start snapshots become doubles in list order. For example, starts 1 and 4
                    // give Times [1.0, 4.0].
                    var times = rangeList.Select(x => (double)x.StartSnapshot).ToList();
                    timeHistoryFatigueTime.SetProperty("Times", times);
                }
            }

            return timeHistoryFatigueTime;
        }
    }
}
