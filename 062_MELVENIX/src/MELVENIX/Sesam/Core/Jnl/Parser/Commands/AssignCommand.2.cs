using MELVENIX.Json;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.JsonConverter;
using Antlr4.Runtime.Misc;
using JnlParser;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;
using static JnlParser.JnlParser;
using MELVENIX.Sesam.Core.Actions;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands
{
    /// <summary>
    /// Handles the parsing of input statements that results in actions of type <see cref="Assign"/>.
    /// </summary>
    public class AssignCommand
    {
        /// <summary>
        /// Visits the assignment statement.
        /// </summary>
        /// <param name="context">The designated context for <see cref="AssignStatementContext"/>.</param>
        /// <param name="visitor">The visitor.</param>
        /// <returns>A assignment specification.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IExecutionAction VisitAssignStatement([NotNull] AssignStatementContext context, IJnlVisitor<object> visitor)
        {
            // The alternatives are checked in a fixed order and only the first one present becomes
            // an action; an unrecognized assignment returns null, and the caller drops it.
            var snCurveContext = context.snCurve();
            if (snCurveContext != null)
            {
                return AssignSnCurveCommand(snCurveContext);
            }

            var snCurveSortedContext = context.snCurveSorted();
            if (snCurveSortedContext != null)
            {
                return AssignSnCurveSortedCommand(snCurveSortedContext);
            }

            var stressTypeKFactors = context.stressTypeKFactors();
            if (stressTypeKFactors != null)
            {
                return AssignStressTypeKFactorsCommand(stressTypeKFactors);
            }

            var weldNormalLine = context.weldNormalLine();
            if (weldNormalLine != null)
            {
                return AssignWeldNormalLineCommand(weldNormalLine);
            }

            var weldNormalLineMethod = context.weldNormalLineMethod();
            if (weldNormalLineMethod != null)
            {
                return AssignWeldNormalLineMethodCommand(weldNormalLineMethod);
            }

            var bucklingLoadFactorsDirective = context.bucklingLoadFactorsDirective();
            if (bucklingLoadFactorsDirective is not null)
            {
                return AssignBucklingLoadFactorsCommand(bucklingLoadFactorsDirective);
            }

            var materialFactorAssignContext = context.materialFactorDirective();
            if (materialFactorAssignContext is not null)
            {
                return AssignMaterialFactorCommand(materialFactorAssignContext);
            }

            var yieldStressFactorDirective = context.yieldStressFactorDirective();
            if (yieldStressFactorDirective is not null)
            {
                return AssignYieldStressFactorCommand(yieldStressFactorDirective);
            }

            // Do nothing
            return null;
        }

        /// <summary>
        /// Assigns the sn curve command.
        /// </summary>
        /// <param name="snCurveContext">The sn curve context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignSnCurveCommand(SnCurveContext snCurveContext)
        {
            // Execute directive
            return new Assign(new Func<Assign, SnCurve>((a) =>
            {
                // The file path is resolved only when the Assign runs the delegate, not during
                // parsing, so errors in it show up at execution time.
                var filePath = a.VisitorResult<string>(snCurveContext.snCurveFilePath());

                return new SnCurve(filePath);
            }));
        }

        /// <summary>
        /// Assigns the sn curve sorted command.
        /// </summary>
        /// <param name="snCurveSortedContext">The sn curve sorted context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignSnCurveSortedCommand(SnCurveSortedContext snCurveSortedContext)
        {
            // Execute directive
            return new Assign(delegate(Assign a)
            {
                var filePath = a.VisitorResult<string>(snCurveSortedContext.snCurveFilePath());

                return new SnCurveSorted(filePath);
            });
        }

        /// <summary>
        /// Assigns the stress type k factors command.
        /// </summary>
        /// <param name="stressTypeKFactorsContext">The stress type k factors context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignStressTypeKFactorsCommand(StressTypeKFactorsContext stressTypeKFactorsContext)
        {
            // Execute directive
            return new Assign(delegate(Assign a)
            {
                var filePath = a.VisitorResult<string>(stressTypeKFactorsContext.stressTypeKFactorsFilePath());

                return new StressTypeKFactors(filePath);
            });
        }

        /// <summary>
        /// Assigns the weld normal line command.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignWeldNormalLineCommand(WeldNormalLineContext context)
        {
            // Execute directive
            return new Assign(delegate(Assign a)
            {
                var filePath = a.VisitorResult<string>(context.weldNormalLineFilePath());

                return new WeldNormalLine(filePath);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignWeldNormalLineMethodCommand(WeldNormalLineMethodContext context)
        {
            // Execute directive
            return new Assign(delegate (Assign a)
            {
                // The STRESS token is read as a double through the Assign's visitor.
                var stress = a.VisitorResult<double>(context.STRESS());

                var hotspotNameContexts = context.hotspotName();

                var hotspots = new List<string>();
                // Hotspot names keep their source order, and duplicates are kept.
                foreach (var hsNameContext in hotspotNameContexts)
                {
                    var hs = a.VisitorResult<string>(hsNameContext);
                    hotspots.Add(hs);
                }

                return new WeldNormalLineMethod(stress, hotspots);
            });
        }

        /// <summary>
        /// Assigns the buckling load factors.
        /// </summary>
        /// <param name="bucklingLoadFactorsContext">The buckling load factors context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignBucklingLoadFactorsCommand(BucklingLoadFactorsDirectiveContext bucklingLoadFactorsContext)
        {
            // Execute directive
            return new Assign(delegate (Assign a) 
            {
                var filePath = a.VisitorResult<string>(bucklingLoadFactorsContext.bucklingLoadFactorsFilePath());

                return new BucklingLoadFactors(filePath);
            });
        }

        /// <summary>
        /// Assigns the material factor.
        /// </summary>
        /// <param name="materialFactorContext">The material factor context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignMaterialFactorCommand(MaterialFactorDirectiveContext materialFactorContext)
        {
            // Execute directive
            return new Assign(delegate (Assign a)
            {
                // The number is resolved as a double only when the directive runs.
                double value = a.VisitorResult<double>(materialFactorContext.number());

                return new MaterialFactor(value);
            });
        }

        /// <summary>
        /// Assigns the yield stress factor.
        /// </summary>
        /// <param name="yieldStressFactorContext">The yield stress factor context.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction AssignYieldStressFactorCommand(YieldStressFactorDirectiveContext yieldStressFactorContext)
        {
            // Execute directive
            return new Assign(delegate (Assign a)
            {
                double value = a.VisitorResult<double>(yieldStressFactorContext.number());
                return new YieldStressFactor(value);
            });
        }

        /// <summary>
        /// Throws an assign exception.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ex"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IExecutionAction ThrowAssignException<T>(Exception ex) where T : ExecutionDirective<IAssignable>, new()
        {
            // Always throws, wrapping the cause together with a fresh T so the error names the
            // directive type.
            throw new ExecutionDirectiveException(new T(), ex);
        }
    }
}
