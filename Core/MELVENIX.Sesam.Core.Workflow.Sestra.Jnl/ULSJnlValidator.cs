/*
 * Validates ULS JNL command sequences and can reorder them so RUN commands come last.
 * ValidateCommands materializes the input once and dispatches each command through CommandIsValid
 * to per-type checks. It then runs CheckSharedConstraints, which delegates to CheckTimeHistory to
 * range-check unit-time buckling time-history definitions. Errors from every stage go into one
 * CommandsValidationResult. ReSequenceOrderOfCommands is independent of validation and only groups
 * commands by whether they are RUN commands. FailOnUnSupportedCommands is the only instance state,
 * and it must be set before ValidateCommands is called.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;

using Actions;

using Core.Jnl.Uls.Directives.Assign;
using Core.Jnl.Uls.Directives.Define;

/// <summary>
/// Validates ULS JNL command sequences; only shared time-history constraints are enforced beyond
/// per-command checks.
/// </summary>
public class UlsJnlValidator : ICommandValidator
{
    /// <summary>
    /// Declaration order sets the output order in ReSequenceOrderOfCommands, since SortedDictionary
    /// sorts by enum value: AnyOrder first, then Run.
    /// </summary>
    enum OrderOfCommands
    {
        AnyOrder,
        Run
    }

    /// <summary>
    /// True if the validation shuold fail when encountering unsupported commands.
    /// </summary>
#pragma warning disable CS0108, CS0114 // Remove unnecessary hiding keyword
    public bool FailOnUnSupportedCommands { get; set; } = false;
#pragma warning restore CS0108, CS0114 // Remove unnecessary hiding keyword

    /// <summary>
    /// A fresh validator is built per call, so the unsupported-command setting never carries over
    /// between calls.
    /// </summary>
    public static CommandsValidationResult ValidateCommandSequence(
        IEnumerable<IExecutionAction> commands,
        bool failOnUnsupportedCommand = false)
    {
        var validator = new UlsJnlValidator()
        {
            FailOnUnSupportedCommands = failOnUnsupportedCommand
        };

        return validator.ValidateCommands(commands);
    }

    /// <summary>
    /// Moves all RUN commands after every other command while keeping the relative order within
    /// each group. An empty input gives an empty result.
    /// </summary>
    public static IEnumerable<IExecutionAction> ReSequenceOrderOfCommands(
        IEnumerable<IExecutionAction> commands)
    {
        // A group key is added only when the first command of that group arrives, so the map never
        // holds empty lists.
        var commandsMap = new SortedDictionary<OrderOfCommands, List<IExecutionAction>>();

        foreach (var command in commands)
        {
            switch (command)
            {
                // Only the Run type from the Actions namespace lands here. Assign, Define and
                // unsupported commands all fall into AnyOrder.
                case Actions.Run:
                    if (!commandsMap.TryGetValue(OrderOfCommands.Run, out var runCommands))
                    {
                        runCommands = [];
                        commandsMap[OrderOfCommands.Run] = runCommands;
                    }

                    runCommands.Add(command);
                    break;

                default:
                    if (!commandsMap.TryGetValue(OrderOfCommands.AnyOrder, out var anyOrderCommands))
                    {
                        anyOrderCommands = [];
                        commandsMap[OrderOfCommands.AnyOrder] = anyOrderCommands;
                    }

                    anyOrderCommands.Add(command);
                    break;
            }

        }

        // Example: input Define A, Run R1, Assign B, Run R2 gives Define A, Assign B, R1, R2.
        List<IExecutionAction> sorted = [];
        // Enumeration follows key order, so groups are emitted AnyOrder then Run; a missing group
        // is simply absent.
        foreach (var (type, list) in commandsMap)
        {
            sorted.AddRange(list);
        }

        return sorted;
    }


    public CommandsValidationResult ValidateCommands(IEnumerable<IExecutionAction> commands)
    {
        var isValidates = true;
        // The list is built once because CheckSharedConstraints enumerates it again, and a lazy
        // input would otherwise be enumerated twice.
        var commandSequence = commands.ToList();
        var errors = new List<CommandSemanticError>();

        foreach (var command in commandSequence)
        {
            var (isCommandValid, validationError) = CommandIsValid(command);

            if (isCommandValid)
            {
                continue;
            }

            isValidates = false;
            // The error is non-null here only when FailOnUnSupportedCommands is true, because
            // supported commands always report valid and skip this line.
            errors.Add(validationError);
        }

        // Shared constraints run even after per-command failures, so all errors are reported
        // together.
        var (isValid, constraintsErrors) = CheckSharedConstraints(commandSequence);

        if (!isValid)
        {
            isValidates = false;
            errors.AddRange(constraintsErrors);
        }

        return new(isValidates, errors);
    }

    private static bool CheckTimeHistory(
        List<IExecutionAction> commandSequence,
        List<CommandSemanticError> errors)
    {
        var isValid = true;

        // Only the UnitTime selection is range-checked; other selections of the buckling
        // time-history directive pass unchecked.
        var timeHistoryCommands = commandSequence
            .Where(
                c => c is Define
                {
                    Directive: TimeHistoryBucklingTimeDirective
                    {
                        Selection: TimeHistoryBucklingTimeSelection.UnitTime
                    }
                });

        foreach (var timeHistoryCommand in timeHistoryCommands)
        {
            // Redundant with the filter, but gives a typed variable without a cast.
            if (timeHistoryCommand.Directive is not TimeHistoryBucklingTimeDirective timeHistoryDirective)
                continue;

            var start = timeHistoryDirective.TimeStart;
            var end = timeHistoryDirective.TimeEnd;
            var step = timeHistoryDirective.TimeStepInterval;

            // A single command can add two errors. For example, step 0 with start 5 and end 5
            // fails both this check and the start/end check.
            if (step <= 0)
            {
                isValid = false;

                var message = $"The given time step interval {step} is invalid. It must be an integer greater than zero.";
                errors.Add(new(message, timeHistoryCommand.CommandContext));
            }

            // Equal start and end are rejected as well as start after end.
            if (start >= end)
            {
                isValid = false;

                // Start is formatted with two decimals while end uses its default format, so the
                // two values can look different in the message.
                var message = $"Start time {start:F2} is not less than end time {end}.";
                errors.Add(new(message, timeHistoryCommand.CommandContext));
            }
        }

        return isValid;
    }

    private (bool, CommandSemanticError) CommandIsValid(IExecutionAction command)
    {
        // Commands are dispatched by runtime type, and each supported type has its own
        // ValidateCommand overload.
        switch (command)
        {
            case Assign c:
                return ValidateCommand(c);

            case Define c:
                return ValidateCommand(c);

            case Actions.Run c:
                return ValidateCommand(c);

            default:
                CommandSemanticError? unsupportedCommandError = null;

                // Unsupported commands pass with a null error unless FailOnUnSupportedCommands is
                // set.
                var isSupported = !FailOnUnSupportedCommands;
                if (!isSupported)
                {
                    unsupportedCommandError = new CommandSemanticError("JNL command not supported. ",
                        command.CommandContext);
                }

                return (isSupported, unsupportedCommandError);
        }
    }

    /// <summary>
    /// The per-type checks accept every command with a null error, so only unsupported commands or
    /// time-history rules can make a sequence invalid.
    /// </summary>
    private (bool, CommandSemanticError) ValidateCommand(Assign assign)
    {
        return (true, null);
    }

    private (bool, CommandSemanticError) ValidateCommand(Define define)
    {
        return (true, null);
    }

    private (bool, CommandSemanticError) ValidateCommand(Actions.Run run)
    {
        return (true, null);
    }

    /// <summary>
    /// Errors are gathered in a local list that the caller appends only when the check fails;
    /// further shared checks would be added here.
    /// </summary>
    private (bool, IEnumerable<CommandSemanticError>) CheckSharedConstraints(List<IExecutionAction> commandSequence)
    {
        var isValid = true;
        var errors = new List<CommandSemanticError>();

        var timeHistoryCheckPassed = CheckTimeHistory(commandSequence, errors);
        if (!timeHistoryCheckPassed)
        {
            isValid = false;
        }

        return (isValid, errors);
    }
}
