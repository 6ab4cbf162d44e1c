using System;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;

namespace JnlParser
{
    using System;
    using Antlr4.Runtime.Misc;
    using IToken = Antlr4.Runtime.IToken;

    /// <summary>
    /// This class provides an empty implementation of <see cref="Antlr4.Runtime.Tree.IParseTreeVisitor{Result}"/>, which can be
    /// extended to create a visitor which only needs to handle a subset of the available methods.
    /// </summary>
    /// <typeparam name="Result">The return type of the visit operation. Use <see cref="object"/> for
    /// operations with no return type.</typeparam>
    [System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.13.1")]
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CLSCompliant(false)]
    public class JnlBaseVisitor<Result> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<Result>, Antlr4.Runtime.Tree.IParseTreeVisitor<Result>
    {
    
	/// <summary>
	/// Visit a parse tree produced by the <c>Command</c>
	/// labeled alternative in <see cref="JnlParser.command"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCommand([NotNull] JnlParser.CommandContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by the <c>Statement</c>
	/// labeled alternative in <see cref="JnlParser.command"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitStatement([NotNull] JnlParser.StatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.defineStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitDefineStatement([NotNull] JnlParser.DefineStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.defineParams"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitDefineParams([NotNull] JnlParser.DefineParamsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fatigueDamageToFile"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFatigueDamageToFile([NotNull] JnlParser.FatigueDamageToFileContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fatigueDamageToFileParam"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFatigueDamageToFileParam([NotNull] JnlParser.FatigueDamageToFileParamContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeSeriesOnFile"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeSeriesOnFile([NotNull] JnlParser.TimeSeriesOnFileContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fatigueResultsDump"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFatigueResultsDump([NotNull] JnlParser.FatigueResultsDumpContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileNameParam"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileNameParam([NotNull] JnlParser.FileNameParamContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileStatus"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileStatus([NotNull] JnlParser.FileStatusContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeFatigueDamage"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeFatigueDamage([NotNull] JnlParser.TimeFatigueDamageContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fatigueStressTimeSeries"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFatigueStressTimeSeries([NotNull] JnlParser.FatigueStressTimeSeriesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeSeriesStressRanges"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeSeriesStressRanges([NotNull] JnlParser.TimeSeriesStressRangesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fatigueStressTimeSeriesValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFatigueStressTimeSeriesValue([NotNull] JnlParser.FatigueStressTimeSeriesValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeSeriesStressRangesValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeSeriesStressRangesValue([NotNull] JnlParser.TimeSeriesStressRangesValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileStatusValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileStatusValue([NotNull] JnlParser.FileStatusValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeStatusValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeStatusValue([NotNull] JnlParser.TimeStatusValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.worstHotspot"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWorstHotspot([NotNull] JnlParser.WorstHotspotContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.allHotspots"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitAllHotspots([NotNull] JnlParser.AllHotspotsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeHistoryFatigueTime"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeHistoryFatigueTime([NotNull] JnlParser.TimeHistoryFatigueTimeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeHistoryBucklingTimeDirective"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeHistoryBucklingTimeDirective([NotNull] JnlParser.TimeHistoryBucklingTimeDirectiveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeHistoryYieldTimeDirective"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeHistoryYieldTimeDirective([NotNull] JnlParser.TimeHistoryYieldTimeDirectiveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.unitTime"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitUnitTime([NotNull] JnlParser.UnitTimeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeSeriesDuration"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeSeriesDuration([NotNull] JnlParser.TimeSeriesDurationContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.unitYear"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitUnitYear([NotNull] JnlParser.UnitYearContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.targetFatigueLife"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTargetFatigueLife([NotNull] JnlParser.TargetFatigueLifeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.userTime"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitUserTime([NotNull] JnlParser.UserTimeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeStart"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeStart([NotNull] JnlParser.TimeStartContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeEnd"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeEnd([NotNull] JnlParser.TimeEndContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.years"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYears([NotNull] JnlParser.YearsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.timeStepInterval"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTimeStepInterval([NotNull] JnlParser.TimeStepIntervalContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.bucklingGirderCheckSimplified"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitBucklingGirderCheckSimplified([NotNull] JnlParser.BucklingGirderCheckSimplifiedContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.bucklingSupportType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitBucklingSupportType([NotNull] JnlParser.BucklingSupportTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.bucklingSupportTypeOption"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitBucklingSupportTypeOption([NotNull] JnlParser.BucklingSupportTypeOptionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yieldElementResultPoints"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYieldElementResultPoints([NotNull] JnlParser.YieldElementResultPointsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yieldElementResultPointsOption"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYieldElementResultPointsOption([NotNull] JnlParser.YieldElementResultPointsOptionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.selectStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSelectStatement([NotNull] JnlParser.SelectStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.selectSetElements"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSelectSetElements([NotNull] JnlParser.SelectSetElementsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.selectElements"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSelectElements([NotNull] JnlParser.SelectElementsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsSelectionParam"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsSelectionParam([NotNull] JnlParser.ElementsSelectionParamContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementSelectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementSelectionType([NotNull] JnlParser.ElementSelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementSelectionCriteria"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementSelectionCriteria([NotNull] JnlParser.ElementSelectionCriteriaContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementSetName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementSetName([NotNull] JnlParser.ElementSetNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementGroup"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementGroup([NotNull] JnlParser.ElementGroupContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsContainedInPlane"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsContainedInPlane([NotNull] JnlParser.ElementsContainedInPlaneContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsContainedInVolume"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsContainedInVolume([NotNull] JnlParser.ElementsContainedInVolumeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsConnectedToNode"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsConnectedToNode([NotNull] JnlParser.ElementsConnectedToNodeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsOfElementType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsOfElementType([NotNull] JnlParser.ElementsOfElementTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsMatchingToMaterial"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsMatchingToMaterial([NotNull] JnlParser.ElementsMatchingToMaterialContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsMatchingToThickness"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsMatchingToThickness([NotNull] JnlParser.ElementsMatchingToThicknessContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementsMatchingToSnCurve"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementsMatchingToSnCurve([NotNull] JnlParser.ElementsMatchingToSnCurveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.xLowHighPair"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitXLowHighPair([NotNull] JnlParser.XLowHighPairContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yLowHighPair"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYLowHighPair([NotNull] JnlParser.YLowHighPairContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.zLowHighPair"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitZLowHighPair([NotNull] JnlParser.ZLowHighPairContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.groupFirstElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitGroupFirstElement([NotNull] JnlParser.GroupFirstElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.groupLastElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitGroupLastElement([NotNull] JnlParser.GroupLastElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.groupElementStep"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitGroupElementStep([NotNull] JnlParser.GroupElementStepContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementTypeName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementTypeName([NotNull] JnlParser.ElementTypeNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.setSelectionName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSetSelectionName([NotNull] JnlParser.SetSelectionNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.setName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSetName([NotNull] JnlParser.SetNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.nodeId"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNodeId([NotNull] JnlParser.NodeIdContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.materialName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitMaterialName([NotNull] JnlParser.MaterialNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementThickness"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementThickness([NotNull] JnlParser.ElementThicknessContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.snCurveName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSnCurveName([NotNull] JnlParser.SnCurveNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.numberPair"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNumberPair([NotNull] JnlParser.NumberPairContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.lowerPart"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitLowerPart([NotNull] JnlParser.LowerPartContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.higherPart"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHigherPart([NotNull] JnlParser.HigherPartContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.only"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOnly([NotNull] JnlParser.OnlyContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.include"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitInclude([NotNull] JnlParser.IncludeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.exclude"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitExclude([NotNull] JnlParser.ExcludeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.currentElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCurrentElement([NotNull] JnlParser.CurrentElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.allElements"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitAllElements([NotNull] JnlParser.AllElementsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.nodes"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNodes([NotNull] JnlParser.NodesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.tolerance"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTolerance([NotNull] JnlParser.ToleranceContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunStatement([NotNull] JnlParser.RunStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runFatigueCheck"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunFatigueCheck([NotNull] JnlParser.RunFatigueCheckContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runBucklingCheck"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunBucklingCheck([NotNull] JnlParser.RunBucklingCheckContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runYieldCheck"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunYieldCheck([NotNull] JnlParser.RunYieldCheckContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runBucklingCheckOption"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunBucklingCheckOption([NotNull] JnlParser.RunBucklingCheckOptionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runBucklingType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunBucklingType([NotNull] JnlParser.RunBucklingTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunName([NotNull] JnlParser.RunNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runDescription"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunDescription([NotNull] JnlParser.RunDescriptionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runCalculationType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunCalculationType([NotNull] JnlParser.RunCalculationTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.runSaveResult"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitRunSaveResult([NotNull] JnlParser.RunSaveResultContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.createStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCreateStatement([NotNull] JnlParser.CreateStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.createFatigueCheckPoints"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCreateFatigueCheckPoints([NotNull] JnlParser.CreateFatigueCheckPointsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementCheck"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementCheck([NotNull] JnlParser.ElementCheckContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotCheck"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotCheck([NotNull] JnlParser.HotspotCheckContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotSelectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotSelectionType([NotNull] JnlParser.HotspotSelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotName([NotNull] JnlParser.HotspotNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotDescription"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotDescription([NotNull] JnlParser.HotspotDescriptionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotPointIdentification"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotPointIdentification([NotNull] JnlParser.HotspotPointIdentificationContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.pointIdentification"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitPointIdentification([NotNull] JnlParser.PointIdentificationContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.identificationTypeNode"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitIdentificationTypeNode([NotNull] JnlParser.IdentificationTypeNodeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.identificationTypeCoordinates"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitIdentificationTypeCoordinates([NotNull] JnlParser.IdentificationTypeCoordinatesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.identificationTypeElementCoordinates"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitIdentificationTypeElementCoordinates([NotNull] JnlParser.IdentificationTypeElementCoordinatesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotAuxiliaryPoint"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotAuxiliaryPoint([NotNull] JnlParser.HotspotAuxiliaryPointContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotAuxiliaryPointType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotAuxiliaryPointType([NotNull] JnlParser.HotspotAuxiliaryPointTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.skipAuxiliaryPoint"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSkipAuxiliaryPoint([NotNull] JnlParser.SkipAuxiliaryPointContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.enterAuxiliaryPoint"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitEnterAuxiliaryPoint([NotNull] JnlParser.EnterAuxiliaryPointContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.enterAuxiliaryPointType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitEnterAuxiliaryPointType([NotNull] JnlParser.EnterAuxiliaryPointTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.externalNodeAuxiliaryPoint"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitExternalNodeAuxiliaryPoint([NotNull] JnlParser.ExternalNodeAuxiliaryPointContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.coordinatesAuxiliaryPoint"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCoordinatesAuxiliaryPoint([NotNull] JnlParser.CoordinatesAuxiliaryPointContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.externalElementNumber"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitExternalElementNumber([NotNull] JnlParser.ExternalElementNumberContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotXCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotXCoordinate([NotNull] JnlParser.HotspotXCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotYCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotYCoordinate([NotNull] JnlParser.HotspotYCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspotZCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspotZCoordinate([NotNull] JnlParser.HotspotZCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.externalNodeNumber"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitExternalNodeNumber([NotNull] JnlParser.ExternalNodeNumberContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.xiCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitXiCoordinate([NotNull] JnlParser.XiCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yiCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYiCoordinate([NotNull] JnlParser.YiCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.ziCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitZiCoordinate([NotNull] JnlParser.ZiCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.xCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitXCoordinate([NotNull] JnlParser.XCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYCoordinate([NotNull] JnlParser.YCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.zCoordinate"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitZCoordinate([NotNull] JnlParser.ZCoordinateContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementStressPoints"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementStressPoints([NotNull] JnlParser.ElementStressPointsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementSurfaces"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementSurfaces([NotNull] JnlParser.ElementSurfacesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementCorners"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementCorners([NotNull] JnlParser.ElementCornersContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.centreStressPoints"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCentreStressPoints([NotNull] JnlParser.CentreStressPointsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.centreSurfacePoints"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCentreSurfacePoints([NotNull] JnlParser.CentreSurfacePointsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementMiddlePlane"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementMiddlePlane([NotNull] JnlParser.ElementMiddlePlaneContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementMembrane"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementMembrane([NotNull] JnlParser.ElementMembraneContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.centroidElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCentroidElement([NotNull] JnlParser.CentroidElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.centroidMembrane"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCentroidMembrane([NotNull] JnlParser.CentroidMembraneContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.checkPointsSelectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCheckPointsSelectionType([NotNull] JnlParser.CheckPointsSelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.coordinateSystem"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCoordinateSystem([NotNull] JnlParser.CoordinateSystemContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.bothSides"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitBothSides([NotNull] JnlParser.BothSidesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.negativeZSide"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNegativeZSide([NotNull] JnlParser.NegativeZSideContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.positiveZSide"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitPositiveZSide([NotNull] JnlParser.PositiveZSideContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.currentSuperElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCurrentSuperElement([NotNull] JnlParser.CurrentSuperElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.topLevelSuperElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTopLevelSuperElement([NotNull] JnlParser.TopLevelSuperElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.createSnCurve"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCreateSnCurve([NotNull] JnlParser.CreateSnCurveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.createWaveSpreadingFunction"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCreateWaveSpreadingFunction([NotNull] JnlParser.CreateWaveSpreadingFunctionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.createWaveStatistics"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCreateWaveStatistics([NotNull] JnlParser.CreateWaveStatisticsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.createWeldNormalLine"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCreateWeldNormalLine([NotNull] JnlParser.CreateWeldNormalLineContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineSelectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineSelectionType([NotNull] JnlParser.WeldNormalLineSelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineMethodParam"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineMethodParam([NotNull] JnlParser.WeldNormalLineMethodParamContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineNodes"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineNodes([NotNull] JnlParser.WeldNormalLineNodesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineCoordinates"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineCoordinates([NotNull] JnlParser.WeldNormalLineCoordinatesContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.coordinateType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCoordinateType([NotNull] JnlParser.CoordinateTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineAlpha"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineAlpha([NotNull] JnlParser.WeldNormalLineAlphaContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineName([NotNull] JnlParser.WeldNormalLineNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineText"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineText([NotNull] JnlParser.WeldNormalLineTextContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.node1"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNode1([NotNull] JnlParser.Node1Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.node2"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNode2([NotNull] JnlParser.Node2Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.x1"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitX1([NotNull] JnlParser.X1Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.y1"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitY1([NotNull] JnlParser.Y1Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.z1"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitZ1([NotNull] JnlParser.Z1Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.x2"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitX2([NotNull] JnlParser.X2Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.y2"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitY2([NotNull] JnlParser.Y2Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.z2"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitZ2([NotNull] JnlParser.Z2Context context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.assignStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitAssignStatement([NotNull] JnlParser.AssignStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.snCurve"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSnCurve([NotNull] JnlParser.SnCurveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.snCurveSorted"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSnCurveSorted([NotNull] JnlParser.SnCurveSortedContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.stressTypeKFactors"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitStressTypeKFactors([NotNull] JnlParser.StressTypeKFactorsContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.snCurveSelectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSnCurveSelectionType([NotNull] JnlParser.SnCurveSelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.melvenixSelectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitMelvenixSelectionType([NotNull] JnlParser.MelvenixSelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.stressSet"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitStressSet([NotNull] JnlParser.StressSetContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.classification"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitClassification([NotNull] JnlParser.ClassificationContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.selectionType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSelectionType([NotNull] JnlParser.SelectionTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.snName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSnName([NotNull] JnlParser.SnNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLine"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLine([NotNull] JnlParser.WeldNormalLineContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineOffSwitch"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineOffSwitch([NotNull] JnlParser.WeldNormalLineOffSwitchContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineOnSwitch"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineOnSwitch([NotNull] JnlParser.WeldNormalLineOnSwitchContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.element"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElement([NotNull] JnlParser.ElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.hotspot"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitHotspot([NotNull] JnlParser.HotspotContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.weldNormalLineMethod"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWeldNormalLineMethod([NotNull] JnlParser.WeldNormalLineMethodContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.materialFactorDirective"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitMaterialFactorDirective([NotNull] JnlParser.MaterialFactorDirectiveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.materialFactorValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitMaterialFactorValue([NotNull] JnlParser.MaterialFactorValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.bucklingLoadFactorsDirective"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitBucklingLoadFactorsDirective([NotNull] JnlParser.BucklingLoadFactorsDirectiveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.factorG"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFactorG([NotNull] JnlParser.FactorGContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.factorQ"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFactorQ([NotNull] JnlParser.FactorQContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.factorE"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFactorE([NotNull] JnlParser.FactorEContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.factorD"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFactorD([NotNull] JnlParser.FactorDContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.factorP"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFactorP([NotNull] JnlParser.FactorPContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yieldStressFactorDirective"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYieldStressFactorDirective([NotNull] JnlParser.YieldStressFactorDirectiveContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.yieldStressFactorValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitYieldStressFactorValue([NotNull] JnlParser.YieldStressFactorValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.filePrefix"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFilePrefix([NotNull] JnlParser.FilePrefixContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileName([NotNull] JnlParser.FileNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileFormat"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileFormat([NotNull] JnlParser.FileFormatContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.elementName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitElementName([NotNull] JnlParser.ElementNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.onOrOff"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOnOrOff([NotNull] JnlParser.OnOrOffContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.newOrOld"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNewOrOld([NotNull] JnlParser.NewOrOldContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.on"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOn([NotNull] JnlParser.OnContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.off"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOff([NotNull] JnlParser.OffContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.new"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitNew([NotNull] JnlParser.NewContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.old"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOld([NotNull] JnlParser.OldContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.sorted"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSorted([NotNull] JnlParser.SortedContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.unsorted"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitUnsorted([NotNull] JnlParser.UnsortedContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileStatement([NotNull] JnlParser.FileStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.exitModule"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitExitModule([NotNull] JnlParser.ExitModuleContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.openFile"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOpenFile([NotNull] JnlParser.OpenFileContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.transferSuperElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitTransferSuperElement([NotNull] JnlParser.TransferSuperElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.fileType"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitFileType([NotNull] JnlParser.FileTypeContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.sinDirectAccess"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSinDirectAccess([NotNull] JnlParser.SinDirectAccessContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.capacityModel"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCapacityModel([NotNull] JnlParser.CapacityModelContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.superElement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSuperElement([NotNull] JnlParser.SuperElementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.superElementName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSuperElementName([NotNull] JnlParser.SuperElementNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.loadSetName"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitLoadSetName([NotNull] JnlParser.LoadSetNameContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.description"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitDescription([NotNull] JnlParser.DescriptionContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.setStatement"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSetStatement([NotNull] JnlParser.SetStatementContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.csvSeparator"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitCsvSeparator([NotNull] JnlParser.CsvSeparatorContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.separatorValue"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitSeparatorValue([NotNull] JnlParser.SeparatorValueContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.writeToCsv"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitWriteToCsv([NotNull] JnlParser.WriteToCsvContext context) { return VisitChildren(context); }

	/// <summary>
	/// Visit a parse tree produced by <see cref="JnlParser.option"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{Result}.VisitChildren"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public virtual Result VisitOption([NotNull] JnlParser.OptionContext context) { return VisitChildren(context); }
}
} // namespace JnlParser
