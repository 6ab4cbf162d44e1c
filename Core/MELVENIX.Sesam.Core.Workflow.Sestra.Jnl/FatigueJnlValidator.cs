/*
 * Validates a sequence of fatigue JNL commands and gathers every semantic error instead of
 * stopping at the first. Each command is checked on its own, then unit-time time history
 * definitions are checked, then the optional screening and hotspot rules chosen at construction.
 * The result is valid only if every stage passes. With both flags set, no sequence can pass:
 * screening requires an element-screening RUN, and the hotspot rules reject one.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;

using Actions;

using FatigueAnalysis.Directives.Assign;
using FatigueAnalysis.Directives.Define;
using FatigueAnalysis.Directives.Run;

public class FatigueJnlValidator : ICommandValidator
{
    /// <summary>
    /// Set once in the constructor; when true, ValidateCommands adds the screening sequence rules.
    /// </summary>
    private readonly bool validateForScreening;

    /// <summary>
    /// Set once in the constructor; when true, ValidateCommands adds the hotspot sequence rules.
    /// </summary>
    private readonly bool validateForHotspot;


    public FatigueJnlValidator(bool validateForScreeningCheck, bool validateForHotSpotCheck)
    {
            validateForScreening = validateForScreeningCheck;
            validateForHotspot = validateForHotSpotCheck;
        }

    /// <summary>
    /// True if the validation shuold fail when encountering unsupported commands.
    /// </summary>
#pragma warning disable CS0108, CS0114 // Remove unnecessary hiding keyword
    public bool FailOnUnSupportedCommands { get; set; } = false;
#pragma warning restore CS0108, CS0114 // Remove unnecessary hiding keyword

    /// <summary>
    /// Builds a validator with FailOnUnSupportedCommands already set, so callers can validate in a
    /// single call.
    /// </summary>
    public static CommandsValidationResult ValidateCommandSequence(
        bool validateForScreeningCheck,
        bool validateForHotSpotCheck,
        IEnumerable<IExecutionAction> commands,
        bool failOnUnsupportedCommand = false)
    {
        var validator = new FatigueJnlValidator(validateForScreeningCheck, validateForHotSpotCheck)
        {
            FailOnUnSupportedCommands = failOnUnsupportedCommand
        };

        return validator.ValidateCommands(commands);
    }

    public CommandsValidationResult ValidateCommands(
        IEnumerable<IExecutionAction> commands)
    {
        var isValidates = true;
        // Materialised once because the sequence is scanned again by each later Any and Where.
        var commandSequence = commands.ToList();
        var errors = new List<CommandSemanticError>();

        foreach (var command in commandSequence)
        {
            // A valid command comes back with a null error, which is why only failures are added.
            var (isCommandValid, validationError) = CommandIsValid(command);

            if (isCommandValid)
            {
                continue;
            }

            isValidates = false;
            errors.Add(validationError);
        }

        // Shared constraints run whatever the screening and hotspot flags are.
        var (isValid, constraintsErrors) = CheckSharedConstraints(commandSequence);

        if (!isValid)
        {
            isValidates = false;
            errors.AddRange(constraintsErrors);
        }

        if (validateForScreening)
        {
            var (isFit, screeningErrors) = CommandSequenceIsFitForScreening(commandSequence);

            if (!isFit)
            {
                isValidates = false;
                errors.AddRange(screeningErrors);
            }
        }

        if (validateForHotspot)
        {
            var (isFit3, hotspotErrors) = CommandSequenceIsFitForHotSpot(commandSequence);

            if (!isFit3)
            {
                isValidates = false;
                errors.AddRange(hotspotErrors);
            }
        }

        // Errors keep stage order: per-command errors first, then time history, screening and
        // hotspot errors.
        return new CommandsValidationResult(isValidates, errors);
    }



    /// <summary>
    /// Adds errors straight to the caller's list. It checks only Define commands whose directive is
    /// a unit-time TimeHistoryFatigueTime and skips other selections. One command can add two
    /// errors.
    /// </summary>
    private static bool CheckTimeHistory(
        List<IExecutionAction> commandSequence,
        List<CommandSemanticError> errors)
    {
        var isValid = true;

        var timeHistoryCommands = commandSequence
            .Where(c => c is Define
            {
                Directive: TimeHistoryFatigueTime
                {
                    Selection: TimeHistoryFatigueTimeSelection.UnitTime
                }
            }
            );

        foreach (var timeHistoryCommand in timeHistoryCommands)
        {
            var timeHistory = (TimeHistoryFatigueTime)timeHistoryCommand.Directive;
            var start = timeHistory.TimeStart;
            var end = timeHistory.TimeEnd;
            var step = timeHistory.TimeStepInterval;

            // A step of 0 or any negative value is rejected.
            if (step <= 0)
            {
                isValid = false;

                var message = $"The given time step interval {step} is invalid. It must be an integer greater than zero.";
                errors.Add(new(message, timeHistoryCommand.CommandContext));
            }

            // Equal values fail as well: start 10 and end 10 gives an error.
            if (start >= end)
            {
                isValid = false;

                var message =$"Start time {start:F2} is not less than end time {end}.";
                errors.Add(new (message, timeHistoryCommand.CommandContext));
            }
        }

        return isValid;
    }

    /// <summary>
    /// Gives the time history check its own error list so the result matches the other sequence
    /// checks.
    /// </summary>
    private (bool, IEnumerable<CommandSemanticError>) CheckSharedConstraints(
        List<IExecutionAction> commandSequence)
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

    private (bool, IEnumerable<CommandSemanticError>) CommandSequenceIsFitForScreening(
        List<IExecutionAction> commandSequence)
    {
        var isValid = true;
        var errors = new List<CommandSemanticError>();

        // Looks only for a default SN curve assignment anywhere in the sequence; its position
        // relative to RUN commands is not checked.
        var hasAssignedDefaultSnCurve = commandSequence.Any(c => c is Assign { Directive: SnCurve { Selection: SnCurveSelection.Default } });
        if (!hasAssignedDefaultSnCurve)
        {
            isValid = false;

            var message = "No default SN curve has been assigned. A " +
                          "screening checks requires a default SN curve to be assigned. Please " +
                          "add an ASSIGN SN-CURVE DEFAULT statement to the " +
                          "JNL before the first RUN commmand.";
            errors.Add(new(message));
        }

        // Despite the variable name, this requires at least one RUN FATIGUE-CHECK of type
        // ElementFatigueCheck, the element-screening run.
        var hotSpotCheckIsPresent = commandSequence.Any(c => c is Run
        {
            Directive: FatigueCheck
            {
                RunCalculationType: RunCalculationType.ElementFatigueCheck
            }
        });
        if (!hotSpotCheckIsPresent)
        {
            isValid = false;

            var message = "No RUN command for screening has been specified. Please " +
                          "add an RUN FATIGUE-CHECK statement with the " +
                          "ELEMENT-SCREENING option to the JNL.";
            errors.Add(new(message));
        }

        // Any RUN with IsHotspotCheck set fails screening, even when a screening run is also
        // present.
        var containsHotspotCheck = commandSequence.Any(c => c is Run { Directive: FatigueCheck { IsHotspotCheck : true } });
        if (containsHotspotCheck)
        {
            isValid = false;

            var message = "A RUN command for hotspot check can not occur in a JNL file for screening " +
                          "check. Please remove any RUN FATIGUE-CHECK statement with the " +
                          "HOTSPOT-PLATE, HOTSPOT-MULTIAXIAL, or HOTSPOT-PLATE-MULTIDIR options from the JNL.";
            errors.Add(new(message));
        }

        return (isValid, errors);
    }
    
    private (bool, IEnumerable<CommandSemanticError>) CommandSequenceIsFitForHotSpot(
        List<IExecutionAction> commandSequence)
    {
        var isValid = true;
        var errors = new List<CommandSemanticError>();

        // Requires at least one RUN FATIGUE-CHECK whose IsHotspotCheck is true.
        var hotSpotCheckIsPresent = commandSequence.Any(c => c is Run { Directive: FatigueCheck { IsHotspotCheck : true } });
        if (!hotSpotCheckIsPresent)
        {
            isValid = false;

            var message = "No RUN command for hotspot check has been specified. Please " +
                          "add an RUN FATIGUE-CHECK statement with the " +
                          "HOTSPOT-PLATE, HOTSPOT-MULTIAXIAL, or HOTSPOT-PLATE-MULTIDIR options to the JNL.";
            errors.Add(new(message));
        }

        // Any element-screening RUN fails the hotspot check, whatever other runs exist.
        var onlyScreeningCheckCommand = commandSequence.Any(c => c is Run
        {
            Directive: FatigueCheck
            {
                RunCalculationType: RunCalculationType.ElementFatigueCheck
            }
        });
        if (onlyScreeningCheckCommand)
        {
            isValid = false;

            var message = "A RUN command for element screening check can not occur in a JNL file for hotspot " +
                          "check. Please remove any RUN FATIGUE-CHECK statement with the " +
                          "ELEMENT-SCREENING option from the JNL.";
            errors.Add(new(message));
        }

        return (isValid, errors);
    }

    /// <summary>
    /// Sends known command types to their overloads; any other type falls to the default branch.
    /// </summary>
    private (bool, CommandSemanticError) CommandIsValid(IExecutionAction command)
    {
        switch (command)
        {
            case Assign c:
                return ValidateCommand(c);

            case Define c:
                return ValidateCommand(c);

            case Run c:
                return ValidateCommand(c);

            default:
                CommandSemanticError? unsupportedCommandError = null;

                // An unknown command type passes with a null error unless
                // FailOnUnSupportedCommands is true. In that case it fails with an error tied to
                // the command's context.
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
    /// Accepts every Assign command; only the sequence-level rules look at assignments.
    /// </summary>
    private (bool, CommandSemanticError) ValidateCommand(Assign assign)
    {
        return (true, null);
    }


    /// <summary>
    /// Accepts every Define command here; time history values are checked later by
    /// CheckTimeHistory.
    /// </summary>
    private (bool, CommandSemanticError) ValidateCommand(Define define)
    {
        return (true, null);
    }

    /// <summary>
    /// Accepts every Run command here; the screening and hotspot rules check runs across the whole
    /// sequence.
    /// </summary>
    private (bool, CommandSemanticError) ValidateCommand(Run run)
    {
        return (true, null);
    }
}
