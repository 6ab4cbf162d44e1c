namespace JnlParser;

using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;
using System.CodeDom.Compiler;
using System.Diagnostics;


/// <summary>
/// This class provides an empty implementation of <see cref="IJnlListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[GeneratedCode("ANTLR", "4.13.1")]
[DebuggerNonUserCode]
[System.CLSCompliant(false)]
public class JnlBaseListener : IJnlListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.command"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCommand([NotNull] JnlParser.CommandContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.command"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCommand([NotNull] JnlParser.CommandContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStatement([NotNull] JnlParser.StatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.statement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStatement([NotNull] JnlParser.StatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.defineStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefineStatement([NotNull] JnlParser.DefineStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.defineStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefineStatement([NotNull] JnlParser.DefineStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.defineParams"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefineParams([NotNull] JnlParser.DefineParamsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.defineParams"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefineParams([NotNull] JnlParser.DefineParamsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fatigueDamageToFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFatigueDamageToFile([NotNull] JnlParser.FatigueDamageToFileContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fatigueDamageToFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFatigueDamageToFile([NotNull] JnlParser.FatigueDamageToFileContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fatigueDamageToFileParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFatigueDamageToFileParam([NotNull] JnlParser.FatigueDamageToFileParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fatigueDamageToFileParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFatigueDamageToFileParam([NotNull] JnlParser.FatigueDamageToFileParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeSeriesOnFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeSeriesOnFile([NotNull] JnlParser.TimeSeriesOnFileContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeSeriesOnFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeSeriesOnFile([NotNull] JnlParser.TimeSeriesOnFileContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fatigueResultsDump"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFatigueResultsDump([NotNull] JnlParser.FatigueResultsDumpContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fatigueResultsDump"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFatigueResultsDump([NotNull] JnlParser.FatigueResultsDumpContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileNameParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileNameParam([NotNull] JnlParser.FileNameParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileNameParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileNameParam([NotNull] JnlParser.FileNameParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileStatus"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileStatus([NotNull] JnlParser.FileStatusContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileStatus"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileStatus([NotNull] JnlParser.FileStatusContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeFatigueDamage"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeFatigueDamage([NotNull] JnlParser.TimeFatigueDamageContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeFatigueDamage"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeFatigueDamage([NotNull] JnlParser.TimeFatigueDamageContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fatigueStressTimeSeries"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFatigueStressTimeSeries([NotNull] JnlParser.FatigueStressTimeSeriesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fatigueStressTimeSeries"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFatigueStressTimeSeries([NotNull] JnlParser.FatigueStressTimeSeriesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeSeriesStressRanges"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeSeriesStressRanges([NotNull] JnlParser.TimeSeriesStressRangesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeSeriesStressRanges"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeSeriesStressRanges([NotNull] JnlParser.TimeSeriesStressRangesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fatigueStressTimeSeriesValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFatigueStressTimeSeriesValue([NotNull] JnlParser.FatigueStressTimeSeriesValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fatigueStressTimeSeriesValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFatigueStressTimeSeriesValue([NotNull] JnlParser.FatigueStressTimeSeriesValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeSeriesStressRangesValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeSeriesStressRangesValue([NotNull] JnlParser.TimeSeriesStressRangesValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeSeriesStressRangesValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeSeriesStressRangesValue([NotNull] JnlParser.TimeSeriesStressRangesValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileStatusValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileStatusValue([NotNull] JnlParser.FileStatusValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileStatusValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileStatusValue([NotNull] JnlParser.FileStatusValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeStatusValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeStatusValue([NotNull] JnlParser.TimeStatusValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeStatusValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeStatusValue([NotNull] JnlParser.TimeStatusValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.worstHotspot"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWorstHotspot([NotNull] JnlParser.WorstHotspotContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.worstHotspot"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWorstHotspot([NotNull] JnlParser.WorstHotspotContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.allHotspots"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAllHotspots([NotNull] JnlParser.AllHotspotsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.allHotspots"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAllHotspots([NotNull] JnlParser.AllHotspotsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeHistoryFatigueTime"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeHistoryFatigueTime([NotNull] JnlParser.TimeHistoryFatigueTimeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeHistoryFatigueTime"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeHistoryFatigueTime([NotNull] JnlParser.TimeHistoryFatigueTimeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeHistoryBucklingTimeDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeHistoryBucklingTimeDirective([NotNull] JnlParser.TimeHistoryBucklingTimeDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeHistoryBucklingTimeDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeHistoryBucklingTimeDirective([NotNull] JnlParser.TimeHistoryBucklingTimeDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeHistoryYieldTimeDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeHistoryYieldTimeDirective([NotNull] JnlParser.TimeHistoryYieldTimeDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeHistoryYieldTimeDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeHistoryYieldTimeDirective([NotNull] JnlParser.TimeHistoryYieldTimeDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.unitTime"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnitTime([NotNull] JnlParser.UnitTimeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.unitTime"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnitTime([NotNull] JnlParser.UnitTimeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeSeriesDuration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeSeriesDuration([NotNull] JnlParser.TimeSeriesDurationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeSeriesDuration"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeSeriesDuration([NotNull] JnlParser.TimeSeriesDurationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.unitYear"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnitYear([NotNull] JnlParser.UnitYearContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.unitYear"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnitYear([NotNull] JnlParser.UnitYearContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.targetFatigueLife"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTargetFatigueLife([NotNull] JnlParser.TargetFatigueLifeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.targetFatigueLife"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTargetFatigueLife([NotNull] JnlParser.TargetFatigueLifeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.userTime"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUserTime([NotNull] JnlParser.UserTimeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.userTime"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUserTime([NotNull] JnlParser.UserTimeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeStart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeStart([NotNull] JnlParser.TimeStartContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeStart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeStart([NotNull] JnlParser.TimeStartContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeEnd"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeEnd([NotNull] JnlParser.TimeEndContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeEnd"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeEnd([NotNull] JnlParser.TimeEndContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.years"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYears([NotNull] JnlParser.YearsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.years"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYears([NotNull] JnlParser.YearsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.timeStepInterval"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTimeStepInterval([NotNull] JnlParser.TimeStepIntervalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.timeStepInterval"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTimeStepInterval([NotNull] JnlParser.TimeStepIntervalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.bucklingGirderCheckSimplified"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBucklingGirderCheckSimplified([NotNull] JnlParser.BucklingGirderCheckSimplifiedContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.bucklingGirderCheckSimplified"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBucklingGirderCheckSimplified([NotNull] JnlParser.BucklingGirderCheckSimplifiedContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.bucklingSupportType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBucklingSupportType([NotNull] JnlParser.BucklingSupportTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.bucklingSupportType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBucklingSupportType([NotNull] JnlParser.BucklingSupportTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.bucklingSupportTypeOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBucklingSupportTypeOption([NotNull] JnlParser.BucklingSupportTypeOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.bucklingSupportTypeOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBucklingSupportTypeOption([NotNull] JnlParser.BucklingSupportTypeOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yieldElementResultPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYieldElementResultPoints([NotNull] JnlParser.YieldElementResultPointsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yieldElementResultPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYieldElementResultPoints([NotNull] JnlParser.YieldElementResultPointsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yieldElementResultPointsOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYieldElementResultPointsOption([NotNull] JnlParser.YieldElementResultPointsOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yieldElementResultPointsOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYieldElementResultPointsOption([NotNull] JnlParser.YieldElementResultPointsOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementScreeningIntermediateOutput"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementScreeningIntermediateOutput([NotNull] JnlParser.ElementScreeningIntermediateOutputContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementScreeningIntermediateOutput"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementScreeningIntermediateOutput([NotNull] JnlParser.ElementScreeningIntermediateOutputContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.intermediateOutputLevel"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIntermediateOutputLevel([NotNull] JnlParser.IntermediateOutputLevelContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.intermediateOutputLevel"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIntermediateOutputLevel([NotNull] JnlParser.IntermediateOutputLevelContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.intermediateOutputTextFormat"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIntermediateOutputTextFormat([NotNull] JnlParser.IntermediateOutputTextFormatContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.intermediateOutputTextFormat"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIntermediateOutputTextFormat([NotNull] JnlParser.IntermediateOutputTextFormatContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.beamSplit"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBeamSplit([NotNull] JnlParser.BeamSplitContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.beamSplit"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBeamSplit([NotNull] JnlParser.BeamSplitContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.beamSplitStructureOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBeamSplitStructureOption([NotNull] JnlParser.BeamSplitStructureOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.beamSplitStructureOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBeamSplitStructureOption([NotNull] JnlParser.BeamSplitStructureOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selectStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectStatement([NotNull] JnlParser.SelectStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selectStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectStatement([NotNull] JnlParser.SelectStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selectSetElements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectSetElements([NotNull] JnlParser.SelectSetElementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selectSetElements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectSetElements([NotNull] JnlParser.SelectSetElementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selectElements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectElements([NotNull] JnlParser.SelectElementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selectElements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectElements([NotNull] JnlParser.SelectElementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsSelectionParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsSelectionParam([NotNull] JnlParser.ElementsSelectionParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsSelectionParam"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsSelectionParam([NotNull] JnlParser.ElementsSelectionParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementSelectionType([NotNull] JnlParser.ElementSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementSelectionType([NotNull] JnlParser.ElementSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementSelectionCriteria"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementSelectionCriteria([NotNull] JnlParser.ElementSelectionCriteriaContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementSelectionCriteria"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementSelectionCriteria([NotNull] JnlParser.ElementSelectionCriteriaContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selectLoadCase"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectLoadCase([NotNull] JnlParser.SelectLoadCaseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selectLoadCase"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectLoadCase([NotNull] JnlParser.SelectLoadCaseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.loadCaseSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLoadCaseSelectionType([NotNull] JnlParser.LoadCaseSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.loadCaseSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLoadCaseSelectionType([NotNull] JnlParser.LoadCaseSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.loadCaseSelectionCriteria"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLoadCaseSelectionCriteria([NotNull] JnlParser.LoadCaseSelectionCriteriaContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.loadCaseSelectionCriteria"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLoadCaseSelectionCriteria([NotNull] JnlParser.LoadCaseSelectionCriteriaContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.loadCaseName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLoadCaseName([NotNull] JnlParser.LoadCaseNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.loadCaseName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLoadCaseName([NotNull] JnlParser.LoadCaseNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.currentLoadCase"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCurrentLoadCase([NotNull] JnlParser.CurrentLoadCaseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.currentLoadCase"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCurrentLoadCase([NotNull] JnlParser.CurrentLoadCaseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementSetName([NotNull] JnlParser.ElementSetNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementSetName([NotNull] JnlParser.ElementSetNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementGroup"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementGroup([NotNull] JnlParser.ElementGroupContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementGroup"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementGroup([NotNull] JnlParser.ElementGroupContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsContainedInPlane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsContainedInPlane([NotNull] JnlParser.ElementsContainedInPlaneContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsContainedInPlane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsContainedInPlane([NotNull] JnlParser.ElementsContainedInPlaneContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsContainedInVolume"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsContainedInVolume([NotNull] JnlParser.ElementsContainedInVolumeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsContainedInVolume"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsContainedInVolume([NotNull] JnlParser.ElementsContainedInVolumeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsConnectedToNode"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsConnectedToNode([NotNull] JnlParser.ElementsConnectedToNodeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsConnectedToNode"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsConnectedToNode([NotNull] JnlParser.ElementsConnectedToNodeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsOfElementType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsOfElementType([NotNull] JnlParser.ElementsOfElementTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsOfElementType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsOfElementType([NotNull] JnlParser.ElementsOfElementTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsMatchingToMaterial"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsMatchingToMaterial([NotNull] JnlParser.ElementsMatchingToMaterialContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsMatchingToMaterial"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsMatchingToMaterial([NotNull] JnlParser.ElementsMatchingToMaterialContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsMatchingToThickness"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsMatchingToThickness([NotNull] JnlParser.ElementsMatchingToThicknessContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsMatchingToThickness"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsMatchingToThickness([NotNull] JnlParser.ElementsMatchingToThicknessContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementsMatchingToSnCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementsMatchingToSnCurve([NotNull] JnlParser.ElementsMatchingToSnCurveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementsMatchingToSnCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementsMatchingToSnCurve([NotNull] JnlParser.ElementsMatchingToSnCurveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.xLowHighPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterXLowHighPair([NotNull] JnlParser.XLowHighPairContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.xLowHighPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitXLowHighPair([NotNull] JnlParser.XLowHighPairContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yLowHighPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYLowHighPair([NotNull] JnlParser.YLowHighPairContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yLowHighPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYLowHighPair([NotNull] JnlParser.YLowHighPairContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.zLowHighPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterZLowHighPair([NotNull] JnlParser.ZLowHighPairContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.zLowHighPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitZLowHighPair([NotNull] JnlParser.ZLowHighPairContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.groupFirstElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroupFirstElement([NotNull] JnlParser.GroupFirstElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.groupFirstElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroupFirstElement([NotNull] JnlParser.GroupFirstElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.groupLastElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroupLastElement([NotNull] JnlParser.GroupLastElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.groupLastElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroupLastElement([NotNull] JnlParser.GroupLastElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.groupElementStep"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterGroupElementStep([NotNull] JnlParser.GroupElementStepContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.groupElementStep"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitGroupElementStep([NotNull] JnlParser.GroupElementStepContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementTypeName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementTypeName([NotNull] JnlParser.ElementTypeNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementTypeName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementTypeName([NotNull] JnlParser.ElementTypeNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.setSelectionName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSetSelectionName([NotNull] JnlParser.SetSelectionNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.setSelectionName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSetSelectionName([NotNull] JnlParser.SetSelectionNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.setName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSetName([NotNull] JnlParser.SetNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.setName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSetName([NotNull] JnlParser.SetNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.nodeId"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNodeId([NotNull] JnlParser.NodeIdContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.nodeId"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNodeId([NotNull] JnlParser.NodeIdContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.materialName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMaterialName([NotNull] JnlParser.MaterialNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.materialName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMaterialName([NotNull] JnlParser.MaterialNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementThickness"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementThickness([NotNull] JnlParser.ElementThicknessContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementThickness"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementThickness([NotNull] JnlParser.ElementThicknessContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.snCurveName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSnCurveName([NotNull] JnlParser.SnCurveNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.snCurveName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSnCurveName([NotNull] JnlParser.SnCurveNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.numberPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNumberPair([NotNull] JnlParser.NumberPairContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.numberPair"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNumberPair([NotNull] JnlParser.NumberPairContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.lowerPart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLowerPart([NotNull] JnlParser.LowerPartContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.lowerPart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLowerPart([NotNull] JnlParser.LowerPartContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.higherPart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHigherPart([NotNull] JnlParser.HigherPartContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.higherPart"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHigherPart([NotNull] JnlParser.HigherPartContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.only"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOnly([NotNull] JnlParser.OnlyContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.only"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOnly([NotNull] JnlParser.OnlyContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.include"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInclude([NotNull] JnlParser.IncludeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.include"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInclude([NotNull] JnlParser.IncludeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.exclude"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExclude([NotNull] JnlParser.ExcludeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.exclude"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExclude([NotNull] JnlParser.ExcludeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.currentElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCurrentElement([NotNull] JnlParser.CurrentElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.currentElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCurrentElement([NotNull] JnlParser.CurrentElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.allElements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAllElements([NotNull] JnlParser.AllElementsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.allElements"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAllElements([NotNull] JnlParser.AllElementsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.nodes"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNodes([NotNull] JnlParser.NodesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.nodes"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNodes([NotNull] JnlParser.NodesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.tolerance"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTolerance([NotNull] JnlParser.ToleranceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.tolerance"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTolerance([NotNull] JnlParser.ToleranceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selectCodeOfPractice"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectCodeOfPractice([NotNull] JnlParser.SelectCodeOfPracticeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selectCodeOfPractice"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectCodeOfPractice([NotNull] JnlParser.SelectCodeOfPracticeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.codeOfPracticeName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCodeOfPracticeName([NotNull] JnlParser.CodeOfPracticeNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.codeOfPracticeName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCodeOfPracticeName([NotNull] JnlParser.CodeOfPracticeNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunStatement([NotNull] JnlParser.RunStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunStatement([NotNull] JnlParser.RunStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runFatigueCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunFatigueCheck([NotNull] JnlParser.RunFatigueCheckContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runFatigueCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunFatigueCheck([NotNull] JnlParser.RunFatigueCheckContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runBucklingCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunBucklingCheck([NotNull] JnlParser.RunBucklingCheckContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runBucklingCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunBucklingCheck([NotNull] JnlParser.RunBucklingCheckContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runYieldCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunYieldCheck([NotNull] JnlParser.RunYieldCheckContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runYieldCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunYieldCheck([NotNull] JnlParser.RunYieldCheckContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runMemberCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunMemberCheck([NotNull] JnlParser.RunMemberCheckContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runMemberCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunMemberCheck([NotNull] JnlParser.RunMemberCheckContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.defaultPlaceholder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefaultPlaceholder([NotNull] JnlParser.DefaultPlaceholderContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.defaultPlaceholder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefaultPlaceholder([NotNull] JnlParser.DefaultPlaceholderContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selCon"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelCon([NotNull] JnlParser.SelConContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selCon"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelCon([NotNull] JnlParser.SelConContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selLcs"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelLcs([NotNull] JnlParser.SelLcsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selLcs"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelLcs([NotNull] JnlParser.SelLcsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runBucklingCheckOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunBucklingCheckOption([NotNull] JnlParser.RunBucklingCheckOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runBucklingCheckOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunBucklingCheckOption([NotNull] JnlParser.RunBucklingCheckOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runBucklingType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunBucklingType([NotNull] JnlParser.RunBucklingTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runBucklingType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunBucklingType([NotNull] JnlParser.RunBucklingTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunName([NotNull] JnlParser.RunNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunName([NotNull] JnlParser.RunNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runDescription"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunDescription([NotNull] JnlParser.RunDescriptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runDescription"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunDescription([NotNull] JnlParser.RunDescriptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.memberCheckElementSelection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMemberCheckElementSelection([NotNull] JnlParser.MemberCheckElementSelectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.memberCheckElementSelection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMemberCheckElementSelection([NotNull] JnlParser.MemberCheckElementSelectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.memberCheckLoadCaseSelection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMemberCheckLoadCaseSelection([NotNull] JnlParser.MemberCheckLoadCaseSelectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.memberCheckLoadCaseSelection"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMemberCheckLoadCaseSelection([NotNull] JnlParser.MemberCheckLoadCaseSelectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.memberCheckSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMemberCheckSelectionType([NotNull] JnlParser.MemberCheckSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.memberCheckSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMemberCheckSelectionType([NotNull] JnlParser.MemberCheckSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.memberCheckSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMemberCheckSetName([NotNull] JnlParser.MemberCheckSetNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.memberCheckSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMemberCheckSetName([NotNull] JnlParser.MemberCheckSetNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.memberCheckScope"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMemberCheckScope([NotNull] JnlParser.MemberCheckScopeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.memberCheckScope"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMemberCheckScope([NotNull] JnlParser.MemberCheckScopeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runCalculationType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunCalculationType([NotNull] JnlParser.RunCalculationTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runCalculationType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunCalculationType([NotNull] JnlParser.RunCalculationTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.runSaveResult"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRunSaveResult([NotNull] JnlParser.RunSaveResultContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.runSaveResult"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRunSaveResult([NotNull] JnlParser.RunSaveResultContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateStatement([NotNull] JnlParser.CreateStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateStatement([NotNull] JnlParser.CreateStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createFatigueCheckPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateFatigueCheckPoints([NotNull] JnlParser.CreateFatigueCheckPointsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createFatigueCheckPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateFatigueCheckPoints([NotNull] JnlParser.CreateFatigueCheckPointsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementCheck([NotNull] JnlParser.ElementCheckContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementCheck([NotNull] JnlParser.ElementCheckContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotCheck([NotNull] JnlParser.HotspotCheckContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotCheck"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotCheck([NotNull] JnlParser.HotspotCheckContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotSelectionType([NotNull] JnlParser.HotspotSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotSelectionType([NotNull] JnlParser.HotspotSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotName([NotNull] JnlParser.HotspotNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotName([NotNull] JnlParser.HotspotNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotDescription"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotDescription([NotNull] JnlParser.HotspotDescriptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotDescription"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotDescription([NotNull] JnlParser.HotspotDescriptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotPointIdentification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotPointIdentification([NotNull] JnlParser.HotspotPointIdentificationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotPointIdentification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotPointIdentification([NotNull] JnlParser.HotspotPointIdentificationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.pointIdentification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPointIdentification([NotNull] JnlParser.PointIdentificationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.pointIdentification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPointIdentification([NotNull] JnlParser.PointIdentificationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.identificationTypeNode"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIdentificationTypeNode([NotNull] JnlParser.IdentificationTypeNodeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.identificationTypeNode"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIdentificationTypeNode([NotNull] JnlParser.IdentificationTypeNodeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.identificationTypeCoordinates"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIdentificationTypeCoordinates([NotNull] JnlParser.IdentificationTypeCoordinatesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.identificationTypeCoordinates"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIdentificationTypeCoordinates([NotNull] JnlParser.IdentificationTypeCoordinatesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.identificationTypeElementCoordinates"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIdentificationTypeElementCoordinates([NotNull] JnlParser.IdentificationTypeElementCoordinatesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.identificationTypeElementCoordinates"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIdentificationTypeElementCoordinates([NotNull] JnlParser.IdentificationTypeElementCoordinatesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotAuxiliaryPoint([NotNull] JnlParser.HotspotAuxiliaryPointContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotAuxiliaryPoint([NotNull] JnlParser.HotspotAuxiliaryPointContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotAuxiliaryPointType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotAuxiliaryPointType([NotNull] JnlParser.HotspotAuxiliaryPointTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotAuxiliaryPointType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotAuxiliaryPointType([NotNull] JnlParser.HotspotAuxiliaryPointTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.skipAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSkipAuxiliaryPoint([NotNull] JnlParser.SkipAuxiliaryPointContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.skipAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSkipAuxiliaryPoint([NotNull] JnlParser.SkipAuxiliaryPointContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.enterAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnterAuxiliaryPoint([NotNull] JnlParser.EnterAuxiliaryPointContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.enterAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnterAuxiliaryPoint([NotNull] JnlParser.EnterAuxiliaryPointContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.enterAuxiliaryPointType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEnterAuxiliaryPointType([NotNull] JnlParser.EnterAuxiliaryPointTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.enterAuxiliaryPointType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEnterAuxiliaryPointType([NotNull] JnlParser.EnterAuxiliaryPointTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.externalNodeAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExternalNodeAuxiliaryPoint([NotNull] JnlParser.ExternalNodeAuxiliaryPointContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.externalNodeAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExternalNodeAuxiliaryPoint([NotNull] JnlParser.ExternalNodeAuxiliaryPointContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.coordinatesAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCoordinatesAuxiliaryPoint([NotNull] JnlParser.CoordinatesAuxiliaryPointContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.coordinatesAuxiliaryPoint"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCoordinatesAuxiliaryPoint([NotNull] JnlParser.CoordinatesAuxiliaryPointContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.externalElementNumber"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExternalElementNumber([NotNull] JnlParser.ExternalElementNumberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.externalElementNumber"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExternalElementNumber([NotNull] JnlParser.ExternalElementNumberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotXCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotXCoordinate([NotNull] JnlParser.HotspotXCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotXCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotXCoordinate([NotNull] JnlParser.HotspotXCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotYCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotYCoordinate([NotNull] JnlParser.HotspotYCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotYCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotYCoordinate([NotNull] JnlParser.HotspotYCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotZCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotZCoordinate([NotNull] JnlParser.HotspotZCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotZCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotZCoordinate([NotNull] JnlParser.HotspotZCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.externalNodeNumber"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExternalNodeNumber([NotNull] JnlParser.ExternalNodeNumberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.externalNodeNumber"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExternalNodeNumber([NotNull] JnlParser.ExternalNodeNumberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.xiCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterXiCoordinate([NotNull] JnlParser.XiCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.xiCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitXiCoordinate([NotNull] JnlParser.XiCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yiCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYiCoordinate([NotNull] JnlParser.YiCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yiCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYiCoordinate([NotNull] JnlParser.YiCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.ziCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterZiCoordinate([NotNull] JnlParser.ZiCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.ziCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitZiCoordinate([NotNull] JnlParser.ZiCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.xCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterXCoordinate([NotNull] JnlParser.XCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.xCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitXCoordinate([NotNull] JnlParser.XCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYCoordinate([NotNull] JnlParser.YCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYCoordinate([NotNull] JnlParser.YCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.zCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterZCoordinate([NotNull] JnlParser.ZCoordinateContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.zCoordinate"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitZCoordinate([NotNull] JnlParser.ZCoordinateContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementStressPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementStressPoints([NotNull] JnlParser.ElementStressPointsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementStressPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementStressPoints([NotNull] JnlParser.ElementStressPointsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementSurfaces"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementSurfaces([NotNull] JnlParser.ElementSurfacesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementSurfaces"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementSurfaces([NotNull] JnlParser.ElementSurfacesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementCorners"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementCorners([NotNull] JnlParser.ElementCornersContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementCorners"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementCorners([NotNull] JnlParser.ElementCornersContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.centreStressPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCentreStressPoints([NotNull] JnlParser.CentreStressPointsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.centreStressPoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCentreStressPoints([NotNull] JnlParser.CentreStressPointsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.centreSurfacePoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCentreSurfacePoints([NotNull] JnlParser.CentreSurfacePointsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.centreSurfacePoints"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCentreSurfacePoints([NotNull] JnlParser.CentreSurfacePointsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementMiddlePlane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementMiddlePlane([NotNull] JnlParser.ElementMiddlePlaneContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementMiddlePlane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementMiddlePlane([NotNull] JnlParser.ElementMiddlePlaneContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementMembrane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementMembrane([NotNull] JnlParser.ElementMembraneContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementMembrane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementMembrane([NotNull] JnlParser.ElementMembraneContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.centroidElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCentroidElement([NotNull] JnlParser.CentroidElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.centroidElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCentroidElement([NotNull] JnlParser.CentroidElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.centroidMembrane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCentroidMembrane([NotNull] JnlParser.CentroidMembraneContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.centroidMembrane"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCentroidMembrane([NotNull] JnlParser.CentroidMembraneContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.checkPointsSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCheckPointsSelectionType([NotNull] JnlParser.CheckPointsSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.checkPointsSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCheckPointsSelectionType([NotNull] JnlParser.CheckPointsSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.coordinateSystem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCoordinateSystem([NotNull] JnlParser.CoordinateSystemContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.coordinateSystem"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCoordinateSystem([NotNull] JnlParser.CoordinateSystemContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.bothSides"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBothSides([NotNull] JnlParser.BothSidesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.bothSides"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBothSides([NotNull] JnlParser.BothSidesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.negativeZSide"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNegativeZSide([NotNull] JnlParser.NegativeZSideContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.negativeZSide"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNegativeZSide([NotNull] JnlParser.NegativeZSideContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.positiveZSide"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPositiveZSide([NotNull] JnlParser.PositiveZSideContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.positiveZSide"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPositiveZSide([NotNull] JnlParser.PositiveZSideContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.currentSuperElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCurrentSuperElement([NotNull] JnlParser.CurrentSuperElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.currentSuperElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCurrentSuperElement([NotNull] JnlParser.CurrentSuperElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.topLevelSuperElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTopLevelSuperElement([NotNull] JnlParser.TopLevelSuperElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.topLevelSuperElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTopLevelSuperElement([NotNull] JnlParser.TopLevelSuperElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createSnCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateSnCurve([NotNull] JnlParser.CreateSnCurveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createSnCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateSnCurve([NotNull] JnlParser.CreateSnCurveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createWaveSpreadingFunction"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateWaveSpreadingFunction([NotNull] JnlParser.CreateWaveSpreadingFunctionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createWaveSpreadingFunction"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateWaveSpreadingFunction([NotNull] JnlParser.CreateWaveSpreadingFunctionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createWaveStatistics"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateWaveStatistics([NotNull] JnlParser.CreateWaveStatisticsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createWaveStatistics"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateWaveStatistics([NotNull] JnlParser.CreateWaveStatisticsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createWeldNormalLine"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateWeldNormalLine([NotNull] JnlParser.CreateWeldNormalLineContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createWeldNormalLine"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateWeldNormalLine([NotNull] JnlParser.CreateWeldNormalLineContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.weldNormalLineCoordinates"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWeldNormalLineCoordinates([NotNull] JnlParser.WeldNormalLineCoordinatesContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.weldNormalLineCoordinates"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWeldNormalLineCoordinates([NotNull] JnlParser.WeldNormalLineCoordinatesContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.weldNormalLineName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWeldNormalLineName([NotNull] JnlParser.WeldNormalLineNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.weldNormalLineName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWeldNormalLineName([NotNull] JnlParser.WeldNormalLineNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.x1"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterX1([NotNull] JnlParser.X1Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.x1"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitX1([NotNull] JnlParser.X1Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.y1"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterY1([NotNull] JnlParser.Y1Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.y1"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitY1([NotNull] JnlParser.Y1Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.z1"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterZ1([NotNull] JnlParser.Z1Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.z1"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitZ1([NotNull] JnlParser.Z1Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.x2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterX2([NotNull] JnlParser.X2Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.x2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitX2([NotNull] JnlParser.X2Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.y2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterY2([NotNull] JnlParser.Y2Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.y2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitY2([NotNull] JnlParser.Y2Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.z2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterZ2([NotNull] JnlParser.Z2Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.z2"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitZ2([NotNull] JnlParser.Z2Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.createElementScreeningCheckpointSet"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCreateElementScreeningCheckpointSet([NotNull] JnlParser.CreateElementScreeningCheckpointSetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.createElementScreeningCheckpointSet"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCreateElementScreeningCheckpointSet([NotNull] JnlParser.CreateElementScreeningCheckpointSetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.checkpointSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCheckpointSetName([NotNull] JnlParser.CheckpointSetNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.checkpointSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCheckpointSetName([NotNull] JnlParser.CheckpointSetNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.checkpointIdToken"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCheckpointIdToken([NotNull] JnlParser.CheckpointIdTokenContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.checkpointIdToken"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCheckpointIdToken([NotNull] JnlParser.CheckpointIdTokenContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.assignStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAssignStatement([NotNull] JnlParser.AssignStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.assignStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAssignStatement([NotNull] JnlParser.AssignStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementScreeningMethodDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementScreeningMethodDirective([NotNull] JnlParser.ElementScreeningMethodDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementScreeningMethodDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementScreeningMethodDirective([NotNull] JnlParser.ElementScreeningMethodDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementScreeningSectorMethodDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementScreeningSectorMethodDirective([NotNull] JnlParser.ElementScreeningSectorMethodDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementScreeningSectorMethodDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementScreeningSectorMethodDirective([NotNull] JnlParser.ElementScreeningSectorMethodDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.snCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSnCurve([NotNull] JnlParser.SnCurveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.snCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSnCurve([NotNull] JnlParser.SnCurveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.snCurveSorted"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSnCurveSorted([NotNull] JnlParser.SnCurveSortedContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.snCurveSorted"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSnCurveSorted([NotNull] JnlParser.SnCurveSortedContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotSnCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotSnCurve([NotNull] JnlParser.HotspotSnCurveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotSnCurve"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotSnCurve([NotNull] JnlParser.HotspotSnCurveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotSnCurveLevel"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotSnCurveLevel([NotNull] JnlParser.HotspotSnCurveLevelContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotSnCurveLevel"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotSnCurveLevel([NotNull] JnlParser.HotspotSnCurveLevelContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotSnCurveAlgorithm"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotSnCurveAlgorithm([NotNull] JnlParser.HotspotSnCurveAlgorithmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotSnCurveAlgorithm"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotSnCurveAlgorithm([NotNull] JnlParser.HotspotSnCurveAlgorithmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.stressTypeKFactors"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStressTypeKFactors([NotNull] JnlParser.StressTypeKFactorsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.stressTypeKFactors"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStressTypeKFactors([NotNull] JnlParser.StressTypeKFactorsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.hotspotStressTypeKFactors"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHotspotStressTypeKFactors([NotNull] JnlParser.HotspotStressTypeKFactorsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.hotspotStressTypeKFactors"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHotspotStressTypeKFactors([NotNull] JnlParser.HotspotStressTypeKFactorsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.snCurveSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSnCurveSelectionType([NotNull] JnlParser.SnCurveSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.snCurveSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSnCurveSelectionType([NotNull] JnlParser.SnCurveSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.melvenixSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMelvenixSelectionType([NotNull] JnlParser.MelvenixSelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.melvenixSelectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMelvenixSelectionType([NotNull] JnlParser.MelvenixSelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.stressConcentrationFactors"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStressConcentrationFactors([NotNull] JnlParser.StressConcentrationFactorsContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.stressConcentrationFactors"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStressConcentrationFactors([NotNull] JnlParser.StressConcentrationFactorsContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.classification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterClassification([NotNull] JnlParser.ClassificationContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.classification"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitClassification([NotNull] JnlParser.ClassificationContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.selectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectionType([NotNull] JnlParser.SelectionTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.selectionType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectionType([NotNull] JnlParser.SelectionTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.snName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSnName([NotNull] JnlParser.SnNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.snName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSnName([NotNull] JnlParser.SnNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.weldNormalLineToElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWeldNormalLineToElement([NotNull] JnlParser.WeldNormalLineToElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.weldNormalLineToElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWeldNormalLineToElement([NotNull] JnlParser.WeldNormalLineToElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.weldNormalLineToCheckpointSet"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWeldNormalLineToCheckpointSet([NotNull] JnlParser.WeldNormalLineToCheckpointSetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.weldNormalLineToCheckpointSet"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWeldNormalLineToCheckpointSet([NotNull] JnlParser.WeldNormalLineToCheckpointSetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.checkpointSetTarget"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCheckpointSetTarget([NotNull] JnlParser.CheckpointSetTargetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.checkpointSetTarget"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCheckpointSetTarget([NotNull] JnlParser.CheckpointSetTargetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.materialFactorDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMaterialFactorDirective([NotNull] JnlParser.MaterialFactorDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.materialFactorDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMaterialFactorDirective([NotNull] JnlParser.MaterialFactorDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.materialFactorValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMaterialFactorValue([NotNull] JnlParser.MaterialFactorValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.materialFactorValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMaterialFactorValue([NotNull] JnlParser.MaterialFactorValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.bucklingLoadFactorsDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBucklingLoadFactorsDirective([NotNull] JnlParser.BucklingLoadFactorsDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.bucklingLoadFactorsDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBucklingLoadFactorsDirective([NotNull] JnlParser.BucklingLoadFactorsDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.factorG"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFactorG([NotNull] JnlParser.FactorGContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.factorG"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFactorG([NotNull] JnlParser.FactorGContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.factorQ"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFactorQ([NotNull] JnlParser.FactorQContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.factorQ"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFactorQ([NotNull] JnlParser.FactorQContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.factorE"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFactorE([NotNull] JnlParser.FactorEContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.factorE"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFactorE([NotNull] JnlParser.FactorEContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.factorD"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFactorD([NotNull] JnlParser.FactorDContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.factorD"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFactorD([NotNull] JnlParser.FactorDContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.factorP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFactorP([NotNull] JnlParser.FactorPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.factorP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFactorP([NotNull] JnlParser.FactorPContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yieldStressFactorDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYieldStressFactorDirective([NotNull] JnlParser.YieldStressFactorDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yieldStressFactorDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYieldStressFactorDirective([NotNull] JnlParser.YieldStressFactorDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.yieldStressFactorValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterYieldStressFactorValue([NotNull] JnlParser.YieldStressFactorValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.yieldStressFactorValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitYieldStressFactorValue([NotNull] JnlParser.YieldStressFactorValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.effectiveWidthMethodDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEffectiveWidthMethodDirective([NotNull] JnlParser.EffectiveWidthMethodDirectiveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.effectiveWidthMethodDirective"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEffectiveWidthMethodDirective([NotNull] JnlParser.EffectiveWidthMethodDirectiveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.effectiveWidthMethodValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterEffectiveWidthMethodValue([NotNull] JnlParser.EffectiveWidthMethodValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.effectiveWidthMethodValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitEffectiveWidthMethodValue([NotNull] JnlParser.EffectiveWidthMethodValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.filePrefix"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFilePrefix([NotNull] JnlParser.FilePrefixContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.filePrefix"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFilePrefix([NotNull] JnlParser.FilePrefixContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileName([NotNull] JnlParser.FileNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileName([NotNull] JnlParser.FileNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileFormat"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileFormat([NotNull] JnlParser.FileFormatContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileFormat"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileFormat([NotNull] JnlParser.FileFormatContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementName([NotNull] JnlParser.ElementNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementName([NotNull] JnlParser.ElementNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.nodeName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNodeName([NotNull] JnlParser.NodeNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.nodeName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNodeName([NotNull] JnlParser.NodeNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.onOrOff"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOnOrOff([NotNull] JnlParser.OnOrOffContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.onOrOff"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOnOrOff([NotNull] JnlParser.OnOrOffContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.newOrOld"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNewOrOld([NotNull] JnlParser.NewOrOldContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.newOrOld"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNewOrOld([NotNull] JnlParser.NewOrOldContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.on"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOn([NotNull] JnlParser.OnContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.on"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOn([NotNull] JnlParser.OnContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.off"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOff([NotNull] JnlParser.OffContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.off"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOff([NotNull] JnlParser.OffContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.@new"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNew([NotNull] JnlParser.NewContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.@new"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNew([NotNull] JnlParser.NewContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.old"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOld([NotNull] JnlParser.OldContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.old"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOld([NotNull] JnlParser.OldContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.sorted"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSorted([NotNull] JnlParser.SortedContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.sorted"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSorted([NotNull] JnlParser.SortedContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.unsorted"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnsorted([NotNull] JnlParser.UnsortedContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.unsorted"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnsorted([NotNull] JnlParser.UnsortedContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileStatement([NotNull] JnlParser.FileStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileStatement([NotNull] JnlParser.FileStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.exitModule"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExitModule([NotNull] JnlParser.ExitModuleContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.exitModule"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExitModule([NotNull] JnlParser.ExitModuleContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.openFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOpenFile([NotNull] JnlParser.OpenFileContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.openFile"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOpenFile([NotNull] JnlParser.OpenFileContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.transferSuperElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTransferSuperElement([NotNull] JnlParser.TransferSuperElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.transferSuperElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTransferSuperElement([NotNull] JnlParser.TransferSuperElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.fileType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileType([NotNull] JnlParser.FileTypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.fileType"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileType([NotNull] JnlParser.FileTypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.sinDirectAccess"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSinDirectAccess([NotNull] JnlParser.SinDirectAccessContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.sinDirectAccess"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSinDirectAccess([NotNull] JnlParser.SinDirectAccessContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.capacityModel"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCapacityModel([NotNull] JnlParser.CapacityModelContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.capacityModel"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCapacityModel([NotNull] JnlParser.CapacityModelContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.superElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSuperElement([NotNull] JnlParser.SuperElementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.superElement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSuperElement([NotNull] JnlParser.SuperElementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.superElementName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSuperElementName([NotNull] JnlParser.SuperElementNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.superElementName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSuperElementName([NotNull] JnlParser.SuperElementNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.loadSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLoadSetName([NotNull] JnlParser.LoadSetNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.loadSetName"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLoadSetName([NotNull] JnlParser.LoadSetNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.description"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDescription([NotNull] JnlParser.DescriptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.description"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDescription([NotNull] JnlParser.DescriptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.setStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSetStatement([NotNull] JnlParser.SetStatementContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.setStatement"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSetStatement([NotNull] JnlParser.SetStatementContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.csvSeparator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCsvSeparator([NotNull] JnlParser.CsvSeparatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.csvSeparator"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCsvSeparator([NotNull] JnlParser.CsvSeparatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.separatorValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSeparatorValue([NotNull] JnlParser.SeparatorValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.separatorValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSeparatorValue([NotNull] JnlParser.SeparatorValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.writeToCsv"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWriteToCsv([NotNull] JnlParser.WriteToCsvContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.writeToCsv"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWriteToCsv([NotNull] JnlParser.WriteToCsvContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOption([NotNull] JnlParser.OptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.option"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOption([NotNull] JnlParser.OptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.useWeldNormalLine"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUseWeldNormalLine([NotNull] JnlParser.UseWeldNormalLineContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.useWeldNormalLine"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUseWeldNormalLine([NotNull] JnlParser.UseWeldNormalLineContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.weldNormalLineOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterWeldNormalLineOption([NotNull] JnlParser.WeldNormalLineOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.weldNormalLineOption"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitWeldNormalLineOption([NotNull] JnlParser.WeldNormalLineOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.sectorAngle"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSectorAngle([NotNull] JnlParser.SectorAngleContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.sectorAngle"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSectorAngle([NotNull] JnlParser.SectorAngleContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.sectorAngleValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSectorAngleValue([NotNull] JnlParser.SectorAngleValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.sectorAngleValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSectorAngleValue([NotNull] JnlParser.SectorAngleValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.elementScreeningCheckpointSet"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElementScreeningCheckpointSet([NotNull] JnlParser.ElementScreeningCheckpointSetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.elementScreeningCheckpointSet"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElementScreeningCheckpointSet([NotNull] JnlParser.ElementScreeningCheckpointSetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="JnlParser.checkpointSetNameValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCheckpointSetNameValue([NotNull] JnlParser.CheckpointSetNameValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="JnlParser.checkpointSetNameValue"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCheckpointSetNameValue([NotNull] JnlParser.CheckpointSetNameValueContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <para>The default implementation does nothing.</para>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
