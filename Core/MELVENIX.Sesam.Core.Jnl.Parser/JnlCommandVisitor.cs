/*
 * Walks the JNL parse tree and collects one execution action for each recognised statement into
 * Commands, in visit order. The statement visitors hand the work to static command factories and
 * pass this visitor along, so a factory can call back into the small value visitors (prefix, super
 * element, times, interval). Those value visitors turn leaf text into typed values. Every action
 * that is added gets a JnlCommandContext that points to its statement. Numbers are parsed with the
 * invariant culture and become zero when parsing fails.
 */
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Jnl.Parser.Commands;
using OBBEBEX.Sesam.Core.Jnl.Parser.Commands;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.Sesam.Core.Jnl.Parser
{
    /// <summary>
    /// The result type is object because visitors return bools, numbers, strings or command
    /// instances, depending on the rule.
    /// </summary>
    public class JnlCommandVisitor : JnlParser.JnlBaseVisitor<object>
    {
        public JnlCommandVisitor()
        {
            Commands = new List<IExecutionAction>();
        }

        /// <summary>
        /// Commands is filled during visiting and is never cleared, so reusing one visitor for a
        /// second tree appends to the same list.
        /// </summary>
        public List<IExecutionAction> Commands { get; }

        /// <summary>
        /// Handles only int, float and double; for any other T the method returns zero converted to
        /// T. A null node gives null text, so TryParse fails and the result is 0. NumberStyles.Any
        /// accepts thousands separators, so "1,000" becomes 1000, while "abc" becomes 0.
        /// </summary>
        public static T VisitNumber<T>(ITerminalNode numberTerminalNode)
        {
            if (typeof(T) == typeof(int))
            {
                return (T)Convert.ChangeType(int.TryParse(numberTerminalNode?.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var integerValue) ? integerValue : 0, typeof(T));
            }

            if (typeof(T) == typeof(float))
            {
                return (T)Convert.ChangeType(float.TryParse(numberTerminalNode?.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var floatValue) ? floatValue : 0, typeof(T));
            }

            if (typeof(T) == typeof(double))
            {
                return (T)Convert.ChangeType(double.TryParse(numberTerminalNode?.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleValue) ? doubleValue : 0, typeof(T));
            }

            return (T)Convert.ChangeType(0, typeof(T));
        }

        public override object VisitStatement([NotNull] JnlParser.JnlParser.StatementContext context)
        {
            return VisitChildren(context) ?? VisitChildren(context);
        }

        /// <summary>
        /// A null result from the factory means the statement was not recognised; in that case
        /// nothing is added and false is returned.
        /// </summary>
        public override object VisitAssignStatement([NotNull] JnlParser.JnlParser.AssignStatementContext context)
        {
            var cmd = AssignCommand.VisitAssignStatement(context, this);
            if (cmd == null)
            {
                return false;
            }

            // The context is attached after the factory builds the command, so every stored action
            // can be traced back to its source line and text.
            cmd.CommandContext = new JnlCommandContext(context);
            Commands.Add(cmd);
            return true;
        }

        public override object VisitFileStatement([NotNull] JnlParser.JnlParser.FileStatementContext context)
        {
            var cmd = FileCommand.VisitFileStatement(context, this);
            if (cmd == null)
            {
                return false;
            }

            cmd.CommandContext = new JnlCommandContext(context);
            Commands.Add(cmd);
            return true;
        }

        /// <summary>
        /// The two-quote literal '' means an empty prefix; any other prefix is returned with its
        /// quotes, and FileCommand trims them later.
        /// </summary>
        public override object VisitFilePrefix([NotNull] JnlParser.JnlParser.FilePrefixContext context)
        {
            var prefix = context.GetText();
            if (prefix.Equals("''"))
            {
                return string.Empty;
            }

            return prefix;
        }

        public override object VisitSuperElement([NotNull] JnlParser.JnlParser.SuperElementContext context)
        {
            // Non-numeric text gives 0 instead of an exception; FileCommand casts this result
            // straight to int.
            return int.TryParse(context.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var superElement) ? superElement : 0;
        }

        /// <summary>
        /// Unlike the assign, file and create visitors, this one does not check for null, so the
        /// factory result is used directly.
        /// </summary>
        public override object VisitDefineStatement([NotNull] JnlParser.JnlParser.DefineStatementContext context)
        {
            var cmd = DefineCommand.VisitDefineStatement(context, this);
            cmd.CommandContext = new JnlCommandContext(context);
            Commands.Add(cmd);
            return true;
        }

        public override object VisitTimeSeriesOnFile([NotNull] JnlParser.JnlParser.TimeSeriesOnFileContext context)
        {
            // Only the text "ON" (in any case) gives true; every other value gives false.
            return context.GetText().Equals("ON", StringComparison.OrdinalIgnoreCase);
        }

        public override object VisitTimeStart([NotNull] JnlParser.JnlParser.TimeStartContext context)
        {
            // Time start, time end and years all parse as double and fall back to 0 on bad text.
            return double.TryParse(context.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public override object VisitTimeEnd([NotNull] JnlParser.JnlParser.TimeEndContext context)
        {
            return double.TryParse(context.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public override object VisitYears([NotNull] JnlParser.JnlParser.YearsContext context)
        {
            return double.TryParse(context.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public override object VisitTimeStepInterval([NotNull] JnlParser.JnlParser.TimeStepIntervalContext context)
        {
            // The interval is parsed as an integer, so fractional input such as "2.5" fails and
            // gives 0.
            return int.TryParse(context.GetText(), NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        public override object VisitSelectStatement([NotNull] JnlParser.JnlParser.SelectStatementContext context)
        {
            var cmd = SelectCommand.VisitSelectStatement(context, this);
            cmd.CommandContext = new JnlCommandContext(context);
            Commands.Add(cmd);
            return true;
        }

        public override object VisitRunStatement([NotNull] JnlParser.JnlParser.RunStatementContext context)
        {
            var cmd = RunCommand.VisitRunStatement(context, this);
            cmd.CommandContext = new JnlCommandContext(context);
            Commands.Add(cmd);
            return true;
        }

        public override object VisitCreateStatement([NotNull] JnlParser.JnlParser.CreateStatementContext context)
        {
            var cmd = CreateCommand.VisitCreateStatement(context, this);

            if (cmd == null)
            {
                return false;
            }

            cmd.CommandContext = new JnlCommandContext(context);
            Commands.Add(cmd);
            return true;
        }

        /// <summary>
        /// Returns the command itself, or null, instead of the bool that the other statement
        /// visitors return.
        /// </summary>
        public override object VisitSetStatement([NotNull] JnlParser.JnlParser.SetStatementContext context)
        {
            var cmd = SetCommand.VisitSetStatement(context, this);

            if (cmd != null)
            {
                cmd.CommandContext = new JnlCommandContext(context);
                Commands.Add(cmd);
            }

            return cmd;
        }
    }
}
