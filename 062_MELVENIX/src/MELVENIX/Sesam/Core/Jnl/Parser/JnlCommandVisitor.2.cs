using MELVENIX.Sesam.Core.FatigueAnalysis;
using MELVENIX.Sesam.Core.Jnl.Parser.Commands;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives;
using MELVENIX.Sesam.Core.Cm;
using MELVENIX.Sesam.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using JnlParser;
using static JnlParser.JnlParser;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using System.Globalization;
using System.Runtime.CompilerServices;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Yield;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.File;
using OBBEBEX.Sesam.Core.Jnl.Parser.Commands;
using MELVENIX.Sesam.Core.Actions;
using Antlr4.Runtime;
using OBBEBEX.Sesam.Core.Jnl.Parser;

namespace MELVENIX.Sesam.Core.Jnl.Parser;

/// <summary>
/// JnlCommandVisitor.
/// </summary>
/// <seealso cref="JnlParser.JnlBaseVisitor{System.Object}" />
public class JnlCommandVisitor : JnlBaseVisitor<object>
{
    /// <summary>
    /// Commands.
    /// </summary>    
    public List<IExecutionAction> Commands { get; } = [];

    /// <summary>
    /// Visits a number and returns its value as output type T.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static T VisitNumber<T>(ITerminalNode numberTerminalNode)
    {
        // Numbers are parsed with the invariant culture, so "1.5" reads the same whatever the
        // machine locale; text that does not fit the type throws FormatException or
        // OverflowException.
        if (typeof(T) == typeof(int))
        {
            var intValue = int.Parse(numberTerminalNode.GetText(), CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(intValue, typeof(int));
        }
        else if (typeof(T) == typeof(double))
        {
            var doubleValue = double.Parse(numberTerminalNode.GetText(), CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(doubleValue, typeof(double));
        }

        // Only int and double are supported; any other T throws.
        throw new NotImplementedException($"Type {typeof(T)} not implemented in {nameof(JnlCommandVisitor)}");
    }

    /// <summary>
    /// Visit a statement.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitStatement([NotNull] StatementContext context)
    {
        // Parse name definition
        var defineStatementContext = context.defineStatement();
        if (defineStatementContext != null)
        {
            // The direct cast result is dereferenced without a null check, so VisitDefineStatement
            // must always return an action.
            var command = VisitDefineStatement(defineStatementContext) as IExecutionAction;

            // Add jnl command to list of commands
            var jnlCommandContext = new JnlCommandContext(defineStatementContext);
            // The command context keeps the source line number so later errors can point back to
            // the journal line.
            command.CommandContext = jnlCommandContext;
            this.Commands.Add(command);
        }

        // Parse assignments
        var assignContext = context.assignStatement();
        if (assignContext != null)
        {
            // Assign, file and run handlers may return null for alternatives they do not
            // recognize; those statements add nothing to Commands.
            var command = AssignCommand.VisitAssignStatement(assignContext, this);

            if (command != null)
            {
                var jnlCommandContext = new JnlCommandContext(assignContext);
                command.CommandContext = jnlCommandContext;
                this.Commands.Add(command);
            }
        }

        // Parse select directive
        var selectStatementContext = context.selectStatement();
        if (selectStatementContext != null)
        {
            // VisitSelectStatement must return an action, because its result is used without a
            // null check.
            var command = VisitSelectStatement(selectStatementContext) as IExecutionAction;

            var jnlCommandContext = new JnlCommandContext(selectStatementContext);
            command.CommandContext = jnlCommandContext;
            this.Commands.Add(command);
        }

        // Parse file directive
        var fileStatementContext = context.fileStatement();
        if (fileStatementContext != null)
        {
            var command = FileCommand.VisitFileStatement(fileStatementContext, this);

            // Add jnl command to list of commands
            if (command != null)
            {
                var jnlCommandContext = new JnlCommandContext(fileStatementContext);
                command.CommandContext = jnlCommandContext;
                this.Commands.Add(command);
            }
        }

        // Parse run directive
        var runStatementContext = context.runStatement();
        if (runStatementContext != null)
        {
            var command = RunCommand.VisitRunStatement(runStatementContext, this);

            // Add jnl command to list of commands
            if (command != null)
            {
                var jnlCommandContext = new JnlCommandContext(runStatementContext);
                command.CommandContext = jnlCommandContext;
                this.Commands.Add(command);
            }
        }

        // Results are collected in Commands, not returned from the visit.
        return null;
    }

    /// <summary>
    /// Visit assign statement.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitAssignStatement([NotNull] AssignStatementContext context)
    {
        return AssignCommand.VisitAssignStatement(context, this);
    }

    /// <summary>
    /// Visit file transfer statement.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitFileStatement([NotNull] FileStatementContext context)
    {
        return null;
    }

    /// <summary>
    /// Visits a file prefix.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitFilePrefix([NotNull] FilePrefixContext context)
    {
        var value = context.STRING_VALUE();
        // Removes single quotes from both ends only, e.g. 'abc' becomes abc; a quote inside the
        // string is kept.
        var result = value.GetText().Trim('\'');
        return result;
    }

    /// <summary>
    /// Visit a super element.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitSuperElement([NotNull] SuperElementContext context)
    {
        var filePath = this.Visit(context.filePath()) as string;

        return filePath;
    }

    /// <summary>
    /// Visit a define statement.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitDefineStatement([NotNull] DefineStatementContext context)
    {
        var varOrList = this.Visit(context.defineStatementLhsVarOrList()) as VarOfFile;

        // If one or more timeseries numbers are set, create list else set single value
        var timeStartContext = context.timeStart();
        List<string> timeSeriesList = null;
        if (timeStartContext != null)
        {
            // The start value comes first, and any values listed on file are appended after it in
            // parse order.
            timeSeriesList = [$"{this.Visit(timeStartContext.number())}"];
            var timeSeriesOnFileContext = timeStartContext.timeSeriesOnFile();
            if (timeSeriesOnFileContext != null)
            {
                var list = this.Visit(timeSeriesOnFileContext) as List<string>;
                // If the on-file visit does not yield a List<string>, list is null and Concat
                // throws.
                timeSeriesList = timeSeriesList.Concat(list).ToList();
            }
        }

        string lhsValue = context.defineStatementLhsValue()?.GetText();
        string rhsValue = context.defineStatementRhsValue()?.GetText();

        // The lhs and rhs values are the raw token text with whitespace tokens removed, or null
        // when absent.
        return new DefineOfVariableOrList(varOrList, timeSeriesList, Statement: context.GetText(), LHSvalue: lhsValue, RHSValue: rhsValue);
    }

    /// <summary>
    /// Visit a definition of a list of timeseries. Eg. see OFFSET.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitTimeSeriesOnFile([NotNull] TimeSeriesOnFileContext context)
    {
        // Produces one string per nested start value, keeping their source order.
        return context.timeStart().Select(x => this.Visit(x) as string).ToList();
    }

    /// <summary>
    /// Visit timeseries Start.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitTimeStart([NotNull] TimeStartContext context)
    {
        var number = context.number();
        var numberValue = this.Visit(number);
        var timeSeriesOnFileContext = context.timeSeriesOnFile();
        if (timeSeriesOnFileContext != null)
        {
            var stringList = this.Visit(timeSeriesOnFileContext) as List<string>;
            var timeSeries = "";
            foreach (var item in stringList)
            {
                // Each item is appended with a leading comma, e.g. start 1 with items 2 and 3
                // gives "1,2,3".
                timeSeries = timeSeries + $",{item}";
            }

            return $"{numberValue}{timeSeries}";
        }
        else
        {
            return $"{numberValue}";
        }
    }

    /// <summary>
    /// Visit timeseries End.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitTimeEnd([NotNull] TimeEndContext context)
    {
        var number = context.number();
        var numberValue = this.Visit(number);

        return $"{numberValue}";
    }

    /// <summary>
    /// Visits the year.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitYears([NotNull] YearsContext context)
    {
        return null;
    }

    /// <summary>
    /// Visit timeseries step.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitTimeStepInterval([NotNull] TimeStepIntervalContext context)
    {
        var numberStart = this.Visit(context.timeSeriesStep().number());
        // The end value comes from inside timeEnd, while the step is the second number directly
        // under timeSeriesEnd.
        var numberEnd = this.Visit(context.timeSeriesEnd().timeEnd().number());
        var numberStep = this.Visit(context.timeSeriesEnd().number(1));

        // Gives "start:end:step", e.g. 0, 100 and 5 give "0:100:5".
        return $"{numberStart}:{numberEnd}:{numberStep}";
    }

    /// <summary>
    /// Visit select statement.
    /// </summary>
    /// <param name="context">Current context. This method is called with the name <code>context</code>.</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitSelectStatement([NotNull] SelectStatementContext context)
    {
        var varList = this.Visit(context.selectStatementLhsVarList()) as List<VarOfFile>;
        // The visitor's result is passed on as the on-file time series list.
        var timeSeriesList = this.Visit(context.timeSeriesOnFile()) as List<string>;

        return new Select(varList, timeSeriesList, context.GetText());
    }

    /// <summary>
    /// Visits the run statement.
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitRunStatement([NotNull] RunStatementContext context)
    {
        return RunCommand.VisitRunStatement(context, this);
    }

    /// <summary>
    /// Visit the create statement.
    /// </summary>
    /// <param name="context">The designated context for <see cref="CreateStatementContext"/>.</param>
    /// <returns>The return value is not used.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitCreateStatement([NotNull] CreateStatementContext context)
    {
        return null;
    }

    /// <summary>
    /// Visit the set statement.
    /// </summary>
    /// <param name="context">The designated context for <see cref="SetStatementContext"/>.</param>
    /// <returns>The return value is not used.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override object VisitSetStatement([NotNull] SetStatementContext context)
    {
        return null;
    }
}
