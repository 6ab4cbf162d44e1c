/*
 * Turns one parsed define statement from a jnl file into a deferred define action.
 * VisitDefineStatement looks at the statement's parameters and passes the first recognised
 * alternative to one private builder. Each builder reads option words, numbers or file names from
 * its parse-tree node and returns the result of MELVENIX.Sesam.Core.Commands.Define, which takes a
 * delegate that yields the directive object. Some builders read the tree inside that delegate;
 * others read it first, using the visitor, and capture the finished directive. The visitor's time,
 * year and file-prefix methods supply the numeric and text values.
 */
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;

using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;

using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using JnlParser;

using static JnlParser.JnlParser;
using YieldElementResultPointsDirective = MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define.YieldElementResultPointsDirective;
namespace OBBEBEX.Sesam.Core.Jnl.Parser.Commands
{
    /// <summary>
    /// Contains the methods to process every define command within the jnl file.
    /// </summary>
    public class DefineCommand(){

        /// <summary>
        /// Visits any of the define statement.
        /// </summary>
        /// <param name="context"><see cref="DefineStatementContext"/> containing the parameters of the defined statement.</param>
        public static IExecutionAction VisitDefineStatement([NotNull] DefineStatementContext context, IJnlVisitor<object> visitor) {
            // The alternatives are tested in this fixed order and the first one present wins.
            // defineParams() is evaluated again for every test, and the null-conditional lets a
            // statement without parameters fall through each test.
            if (context.defineParams()?.fatigueDamageToFile() is { } fatigueDamageToFileContext) {
                return DefineFatigueDamageToFileCommand(fatigueDamageToFileContext, visitor);
            }
            if (context.defineParams()?.fatigueResultsDump() is { } fatigueResultsDumpContext) {
                return DefineFatigueResultsDumpCommand(fatigueResultsDumpContext, visitor);
            }
            if (context.defineParams()?.timeHistoryFatigueTime() is { } timeHistoryFatigueTimeContext) {
                return DefineTimeFatigueDamageContextCommand(timeHistoryFatigueTimeContext, visitor);
            }
            if (context.defineParams()?.timeHistoryBucklingTimeDirective() is { } timeHistoryBucklingTimeDirectiveContext) {
                return DefineTimeHistoryBucklingTimeDirectiveContextCommand(timeHistoryBucklingTimeDirectiveContext, visitor);
            }
            if (context.defineParams()?.timeHistoryYieldTimeDirective() is { } timeHistoryYieldTimeDirectiveContext) {
                return DefineTimeHistoryYieldTimeDirectiveContextCommand(timeHistoryYieldTimeDirectiveContext, visitor);
            }
            if (context.defineParams()?.bucklingSupportType() is { } bucklingSupportTypeContext) {
                return DefineBucklingSupportTypeContextCommand(bucklingSupportTypeContext, visitor);
            }
            if (context.defineParams()?.yieldElementResultPoints() is { } yieldElementResultPointsContext) {
                return DefineYieldElementResultPointsContextCommand(yieldElementResultPointsContext, visitor);
            }
            if (context.defineParams()?.elementScreeningIntermediateOutput() is { } elementScreeningIntermediateOutputContext) {
                return DefineElementScreeningIntermediateOutputCommand(elementScreeningIntermediateOutputContext, visitor);
            }
            if (context.defineParams()?.beamSplit() is { } beamSplitContext) {
                return DefineBeamSplitContextCommand(beamSplitContext, visitor);
            }
            // Null is returned when defineParams() is null or none of the nine alternatives is
            // present, so callers must handle a null action.
            return null;
        }
        /// <summary>
        /// Builds the directive inside the delegate, so the option text is read only when Define
        /// invokes that delegate, not while the statement is visited.
        /// </summary>
        private static IExecutionAction DefineYieldElementResultPointsContextCommand(YieldElementResultPointsContext parserRuleContext, IJnlVisitor<object> visitor) {
            return MELVENIX.Sesam.Core.Commands.Define<YieldElementResultPointsDirective>(_ => {
                var yieldElementResultPointsDirective = new YieldElementResultPointsDirective();
                // GetText concatenates the option's token text and the match is exact and case
                // sensitive. A missing option node, or text other than the two listed words, gives
                // ElementCentroid, the same result as writing ELEMENT-CENTROID.
                yieldElementResultPointsDirective.YieldElementResultPointsOptions = parserRuleContext?.yieldElementResultPointsOption()?.GetText() switch {
                    "ELEMENT-CENTROID" => YieldElementResultPointsOptions.ElementCentroid,
                    "ELEMENT-STRESS-POINTS" => YieldElementResultPointsOptions.ElementStressPoints,
                    _ => YieldElementResultPointsOptions.ElementCentroid
                };
                return yieldElementResultPointsDirective;
            });
        }
        /// <summary>
        /// Sets two independent settings, an output level and a text format, and each falls back to
        /// None on its own.
        /// </summary>
        private static IExecutionAction DefineElementScreeningIntermediateOutputCommand(ElementScreeningIntermediateOutputContext parserRuleContext, IJnlVisitor<object> visitor) {
            return MELVENIX.Sesam.Core.Commands.Define<MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define.ElementScreeningIntermediateOutput>(_ => {
                var elementScreeningIntermediateOutput = new MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define.ElementScreeningIntermediateOutput();

                // For example, a statement that gives STRESS-RANGES-ONLY but no text format yields
                // Level StressRangesOnly with TextFormat None. An absent level node also yields
                // None.
                elementScreeningIntermediateOutput.Level = (parserRuleContext?.intermediateOutputLevel()?.GetText() switch {
                    "NONE" => CheckPointAnalysisDataOptions.None,
                    "ALL" => CheckPointAnalysisDataOptions.All,
                    "STRESS-RANGES-ONLY" => CheckPointAnalysisDataOptions.StressRangesOnly,
                    "STRESS-HISTORIES-ONLY" => CheckPointAnalysisDataOptions.StressHistoriesOnly,
                    "TURNING-POINT-HISTORIES-ONLY" => CheckPointAnalysisDataOptions.TurningPointHistoriesOnly,
                    _ => CheckPointAnalysisDataOptions.None,
                });

                // Only NONE, CSV and DAT are recognised; any other text, or a missing node, gives
                // IntermediateOutputTextFormat.None.
                elementScreeningIntermediateOutput.TextFormat = parserRuleContext?.intermediateOutputTextFormat()?.GetText() switch {
                    "NONE" => IntermediateOutputTextFormat.None,
                    "CSV" => IntermediateOutputTextFormat.Csv,
                    "DAT" => IntermediateOutputTextFormat.Dat,
                    _ => IntermediateOutputTextFormat.None,
                };

                return elementScreeningIntermediateOutput;
            });
        }

        /// <summary>
        /// A missing or unrecognised support type gives Continuous, the same result as writing
        /// SHEARED.
        /// </summary>
        private static IExecutionAction DefineBucklingSupportTypeContextCommand(BucklingSupportTypeContext parserRuleContext, IJnlVisitor<object> visitor) {
            return MELVENIX.Sesam.Core.Commands.Define<BucklingSupportTypeDirective>(_ => {
                var defineCommand = new BucklingSupportTypeDirective();
                // SHEARED and the default branch share the Continuous value, so only the exact
                // word SNIPED selects Sniped.
                defineCommand.BucklingSupportTypeOption = parserRuleContext?.bucklingSupportTypeOption()?.GetText() switch {
                    "SHEARED" => BucklingSupportTypeOptions.Continuous,
                    "SNIPED" => BucklingSupportTypeOptions.Sniped,
                    _ => BucklingSupportTypeOptions.Continuous,
                };
                return defineCommand;
            });
        }

        /// <summary>
        /// Unlike the option builders, this one reads the values through the visitor before
        /// creating the action and captures the finished directive. Every invocation of the
        /// delegate then returns the same instance.
        /// </summary>
        private static IExecutionAction DefineTimeHistoryBucklingTimeDirectiveContextCommand(TimeHistoryBucklingTimeDirectiveContext timeHistoryDirectiveContext, IJnlVisitor<object> visitor) {
            // The casts unbox the visitor's object results. They succeed only if VisitTimeStart
            // and VisitTimeEnd return a boxed double and VisitTimeStepInterval a boxed int; any
            // other boxed type throws InvalidCastException while the statement is visited.
            var timeHistoryDirective = new TimeHistoryBucklingTimeDirective {
                TimeStart = (double)visitor.VisitTimeStart(timeHistoryDirectiveContext.timeStart()),
                TimeEnd = (double)visitor.VisitTimeEnd(timeHistoryDirectiveContext.timeEnd()),
                TimeStepInterval = (int)visitor.VisitTimeStepInterval(timeHistoryDirectiveContext.timeStepInterval()),
            };
            // Selection is changed only when the unitTime node is present; otherwise it keeps
            // whatever value the directive's constructor gave it.
            if (timeHistoryDirectiveContext.unitTime() != null) {
                timeHistoryDirective.Selection = TimeHistoryBucklingTimeSelection.UnitTime;
            }
            // The delegate ignores its argument and hands back the directive built above.
            return MELVENIX.Sesam.Core.Commands.Define(_ => {
                return timeHistoryDirective;
            });
        }

        /// <summary>
        /// Follows the same steps as the buckling-time builder: visitor values are read and unboxed
        /// first, then the finished directive is captured by the delegate.
        /// </summary>
        private static IExecutionAction DefineTimeHistoryYieldTimeDirectiveContextCommand(TimeHistoryYieldTimeDirectiveContext timeHistoryDirectiveContext, IJnlVisitor<object> visitor) {
            var timeHistoryDirective = new TimeHistoryYieldTimeDirective {
                TimeStart = (double)visitor.VisitTimeStart(timeHistoryDirectiveContext.timeStart()),
                TimeEnd = (double)visitor.VisitTimeEnd(timeHistoryDirectiveContext.timeEnd()),
                TimeStepInterval = (int)visitor.VisitTimeStepInterval(timeHistoryDirectiveContext.timeStepInterval()),
            };
            // When the unitTime node is present, the Selection is set to UnitTime; with no such
            // node the constructor's value stays.
            if (timeHistoryDirectiveContext.unitTime() != null) {
                timeHistoryDirective.Selection = TimeHistoryBucklingTimeSelection.UnitTime;
            }
            return MELVENIX.Sesam.Core.Commands.Define(_ => {
                return timeHistoryDirective;
            });
        }

        /// <summary>
        /// All four values are read before the action is created. fileName() and fileFormat() are
        /// dereferenced without a null check, so the parse node must contain both.
        /// </summary>
        private static IExecutionAction DefineFatigueDamageToFileCommand(FatigueDamageToFileContext fatigueDamageToFileContext, IJnlVisitor<object> visitor) {
            var fatigueDamageToFileParamContext = fatigueDamageToFileContext.fatigueDamageToFileParam();
            // The direct cast requires VisitTimeSeriesOnFile to return a boxed bool; a null result
            // throws NullReferenceException here.
            var timeSeriesOnFile = (bool)visitor.VisitTimeSeriesOnFile(fatigueDamageToFileParamContext.timeSeriesOnFile());
            // The as operator turns a null or non-string result into a null FilePrefix instead of
            // throwing.
            var filePrefix = visitor.VisitFilePrefix(fatigueDamageToFileParamContext.filePrefix()) as string;
            // The file name and format are kept as raw token text, not mapped to an enum.
            var fileName = fatigueDamageToFileParamContext.fileName().GetText();
            var fileFormat = fatigueDamageToFileParamContext.fileFormat().GetText();

            // The captured local values, not the parse context, are used to build a new
            // FatigueDamageToFile each time the delegate is invoked.
            return MELVENIX.Sesam.Core.Commands.Define(a => {
                return new FatigueDamageToFile {
                    TimeSeriesOnFile = timeSeriesOnFile,
                    FilePrefix = filePrefix,
                    FileName = fileName,
                    FileFormat = fileFormat,
                };
            });
        }

        /// <summary>
        /// One dump object records which single setting the statement carries, through Selection,
        /// plus that setting's value. Only the first matching branch of the else-if chain runs.
        /// </summary>
        private static IExecutionAction DefineFatigueResultsDumpCommand(FatigueResultsDumpContext fatigueResultsDumpContext, IJnlVisitor<object> visitor) {
            FatigueResultsDump fatigueDamage = new FatigueResultsDump();

            // Branch order sets priority: file name, then file status, then time fatigue damage,
            // then stress time series, then stress ranges.
            if (fatigueResultsDumpContext.fileNameParam() != null) {
                fatigueDamage.Selection = FatigueResultsDumpSelection.FileName;
                fatigueDamage.FileName = fatigueResultsDumpContext.fileNameParam()?.fileName()?.GetText();
            } else if (fatigueResultsDumpContext.fileStatus() != null) {
                fatigueDamage.Selection = FatigueResultsDumpSelection.FileStatus;
                // The chain of null-conditionals yields null whenever any link is missing.
                var newContext = fatigueResultsDumpContext.fileStatus()?.fileStatusValue()?.newOrOld()?.@new();
                // New is chosen only when the new token is found; an old token, or a missing
                // value, gives Old.
                fatigueDamage.FileStatus = newContext == null ? FileStatus.Old : FileStatus.New;
            } else if (fatigueResultsDumpContext.timeFatigueDamage() != null) {
                fatigueDamage.Selection = FatigueResultsDumpSelection.TimeFatigueDamage;
                var onContext = fatigueResultsDumpContext.timeFatigueDamage()?.timeStatusValue()?.onOrOff()?.on();
                // Likewise On needs the on token, and every other case gives Off.
                fatigueDamage.TimeFatigueDamage = onContext == null ? TimeFatigueDamage.Off : TimeFatigueDamage.On;
            } else if (fatigueResultsDumpContext.fatigueStressTimeSeries() != null) {
                fatigueDamage.Selection = FatigueResultsDumpSelection.FatigueStressTimeSeries;
                var fatigueStressTimeSeriesValueContext = fatigueResultsDumpContext.fatigueStressTimeSeries()?.fatigueStressTimeSeriesValue();
                // Three values are tested in order; if none of off, allHotspots or worstHotspot is
                // present, Selection is still set but the value property keeps its default.
                if (fatigueStressTimeSeriesValueContext?.off() != null)
                    fatigueDamage.FatigueStressTimeSeries = FatigueStressTimeSeries.Off;
                else if (fatigueStressTimeSeriesValueContext?.allHotspots() != null)
                    fatigueDamage.FatigueStressTimeSeries = FatigueStressTimeSeries.AllHotspots;
                else if (fatigueStressTimeSeriesValueContext?.worstHotspot() != null)
                    fatigueDamage.FatigueStressTimeSeries = FatigueStressTimeSeries.WorstHotspot;

            } else if (fatigueResultsDumpContext.timeSeriesStressRanges() != null) {
                // This branch records the stress-range choice the same way: off, sorted, then
                // unsorted are tested, and with none present the property keeps its default.
                fatigueDamage.Selection = FatigueResultsDumpSelection.TimeSeriesStressRanges;
                var timeSeriesStressRangesValueContext = fatigueResultsDumpContext.timeSeriesStressRanges()?.timeSeriesStressRangesValue();
                if (timeSeriesStressRangesValueContext?.off() != null)
                    fatigueDamage.TimeSeriesStressRange = TimeSeriesStressRange.Off;
                else if (timeSeriesStressRangesValueContext?.sorted() != null)
                    fatigueDamage.TimeSeriesStressRange = TimeSeriesStressRange.Sorted;
                else if (timeSeriesStressRangesValueContext?.unsorted() != null)
                    fatigueDamage.TimeSeriesStressRange = TimeSeriesStressRange.UnSorted;
            }


            // If no branch matched, the object keeps its constructed defaults and is still
            // returned as a define action.
            return MELVENIX.Sesam.Core.Commands.Define(_ => fatigueDamage);
        }

        /// <summary>
        /// Reads the time window through the visitor, then picks how the fatigue time is chosen.
        /// The numeric values are unboxed during visiting, as in the time-history builders.
        /// </summary>
        private static IExecutionAction DefineTimeFatigueDamageContextCommand(TimeHistoryFatigueTimeContext timeHistoryFatigueTimeContext, IJnlVisitor<object> visitor) {
            var timeHistoryFatigueTime = new TimeHistoryFatigueTime {
                TimeStart = (double)visitor.VisitTimeStart(timeHistoryFatigueTimeContext.timeStart()),
                TimeEnd = (double)visitor.VisitTimeEnd(timeHistoryFatigueTimeContext.timeEnd()),
                TimeStepInterval = (int)visitor.VisitTimeStepInterval(timeHistoryFatigueTimeContext.timeStepInterval()),
            };

            // Only the first present marker counts. For example, a statement with both unitYear
            // and userTime selects UnitYear and ExposureInYears is never read.
            if (timeHistoryFatigueTimeContext.unitTime() != null) {
                timeHistoryFatigueTime.Selection = TimeHistoryFatigueTimeSelection.UnitTime;
            } else if (timeHistoryFatigueTimeContext.timeSeriesDuration() != null) {
                timeHistoryFatigueTime.Selection = TimeHistoryFatigueTimeSelection.TimeSeriesDuration;
            } else if (timeHistoryFatigueTimeContext.unitYear() != null) {
                timeHistoryFatigueTime.Selection = TimeHistoryFatigueTimeSelection.UnitYear;
            } else if (timeHistoryFatigueTimeContext.targetFatigueLife() != null) {
                timeHistoryFatigueTime.Selection = TimeHistoryFatigueTimeSelection.TargetFatigueLife;
            } else if (timeHistoryFatigueTimeContext.userTime() != null) {
                timeHistoryFatigueTime.Selection = TimeHistoryFatigueTimeSelection.UserTime;
                // Only the userTime case sets ExposureInYears, and VisitYears must return a boxed
                // double. With no marker at all, Selection and ExposureInYears keep their
                // defaults.
                timeHistoryFatigueTime.ExposureInYears = (double)visitor.VisitYears(timeHistoryFatigueTimeContext.userTime().years());
            }

            // The delegate returns the one instance built above on every call.
            return MELVENIX.Sesam.Core.Commands.Define(a => {
                return timeHistoryFatigueTime;
            });
        }

        /// <summary>
        /// Like the other option builders, the structure option is read inside the delegate.
        /// </summary>
        private static IExecutionAction DefineBeamSplitContextCommand(BeamSplitContext parserRuleContext, IJnlVisitor<object> visitor) {
            return MELVENIX.Sesam.Core.Commands.Define<BeamSplitDirective>(a => {
                var beamSplitDirective = new BeamSplitDirective();
                // Every text, including ALL, ALL-JOINTS and a missing option node, maps to
                // AllJoints, so the directive always carries that value.
                beamSplitDirective.BeamSplitStructureOption = parserRuleContext?.beamSplitStructureOption()?.GetText() switch {
                    "ALL-JOINTS" => BeamSplitStructureOptions.AllJoints,
                    "ALL" => BeamSplitStructureOptions.AllJoints,
                    _ => BeamSplitStructureOptions.AllJoints,
                };
                return beamSplitDirective;
            });
        }


    }
}
