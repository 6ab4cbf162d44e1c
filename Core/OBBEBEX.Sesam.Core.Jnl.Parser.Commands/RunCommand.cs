/*
 * Builds a RUN directive from a run statement by choosing among fatigue, yield, buckling and
 * member checks, based on which child rule is present and checked in that order. Each branch keeps
 * the run name as raw text, turns the description into an empty string for NONE or strips its
 * quotes otherwise, and maps keyword text to enums. It then creates the directive once and wraps
 * it in Commands.Run<T> with a lambda that returns that same instance. A run statement that
 * matches no branch throws NotImplementedException with the statement text, unlike FileCommand,
 * which returns null.
 */
using Antlr4.Runtime.Misc;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using JnlParser;
using System;

namespace OBBEBEX.Sesam.Core.Jnl.Parser.Commands
{
    public class RunCommand
    {

        public static IExecutionAction VisitRunStatement([NotNull] JnlParser.JnlParser.RunStatementContext context, IJnlVisitor<object> visitor)
        {
            switch (context)
            {
                case var _ when context.runFatigueCheck() != null:
                    var runFatigueCheckC = context.runFatigueCheck();
                    // Several keywords map to the same calculation type: "HOTSPOT-FATIGUE-CHECK"
                    // and "HOTSPOT-PLATE" both give HotspotFatigueCheckPlate, and "SCREENING" and
                    // "ELEMENT-SCREENING" both give ElementFatigueCheck. Matching is exact and
                    // case-sensitive, and any other text gives Unknown.
                    var runCalculationType = context.runFatigueCheck()?.runCalculationType()?.GetText() switch
                    {
                        "HOTSPOT-FATIGUE-CHECK" => RunCalculationType.HotspotFatigueCheckPlate,
                        "HOTSPOT-PLATE" => RunCalculationType.HotspotFatigueCheckPlate,
                        "HOTSPOT-MULTIAXIAL" => RunCalculationType.HotspotMultiaxial,
                        "HOTSPOT-PLATE-MULTIDIR" => RunCalculationType.HotspotFatigueCheckPlateMultiDir,
                        "ELEMENT-FATIGUE-CHECK" => RunCalculationType.ElementFatigueCheck,
                        "SCREENING" => RunCalculationType.ElementFatigueCheck,
                        "ELEMENT-SCREENING" => RunCalculationType.ElementFatigueCheck,
                        _ => RunCalculationType.Unknown
                    };
                    // Only the exact text "YES" turns saving on; "yes", any other value or a
                    // missing clause gives false.
                    var saveResults = runFatigueCheckC.runSaveResult()?.GetText() == "YES" ? true : false;
                    var descriptionText = runFatigueCheckC.runDescription()?.GetText();
                    string description;//can only be none or the help string
                    // A description of "none" in any case gives an empty string, a missing one
                    // gives null, and "'my run'" gives "my run".
                    if (descriptionText?.ToUpper() == "NONE")
                    {
                        description = string.Empty;
                    }
                    else
                    {
                        description = descriptionText?.Trim('\'');
                    }
                    var runFatigueCheck = new FatigueCheck()
                    {
                        RunName = runFatigueCheckC.runName()?.GetText(),
                        RunDescription = description,
                        RunCalculationType = runCalculationType,
                        SaveResults = saveResults
                    };
                    // The lambda ignores its argument and returns the same FatigueCheck instance
                    // every time.
                    return MELVENIX.Sesam.Core.Commands.Run<FatigueCheck>(o => runFatigueCheck);
                case var _ when context.runYieldCheck() != null:
                    var runYieldCheckC = context.runYieldCheck();
                    var descriptionTextYield = runYieldCheckC.runDescription()?.GetText();
                    string descriptionYield;//can only be none or the help string
                    if (descriptionTextYield?.ToUpper() == "NONE")
                    {
                        descriptionYield = string.Empty;
                    }
                    else
                    {
                        descriptionYield = descriptionTextYield?.Trim('\'');
                    }
                    var runYieldCheck = new YieldCheck()
                    {
                        RunName = runYieldCheckC.runName()?.GetText(),
                        RunDescription = descriptionYield,
                        HasSelCon = runYieldCheckC.selCon() != null,//true/false
                        LoadCaseSelection = runYieldCheckC.selLcs()?.GetText() switch
                        {
                            "CURRENT" => RunLoadCaseSelection.Current,
                            "ALL" => RunLoadCaseSelection.All,
                            _ => RunLoadCaseSelection.All
                        }
                    };
                    return MELVENIX.Sesam.Core.Commands.Run<YieldCheck>(o => runYieldCheck);
                case var _ when context.runBucklingCheck() != null:
                    var runBucklingCheckC = context.runBucklingCheck();

                    var runBucklingCheckOptionC = runBucklingCheckC.runBucklingCheckOption();
                    // A default placeholder gives Regular, and unrecognised text also gives
                    // Regular, so only an explicit "SIMPLIFIED" selects Simplified.
                    var runBucklingCheckOptionpER = runBucklingCheckOptionC?.defaultPlaceholder();
                    var runBucklingCheckOption = runBucklingCheckOptionpER != null ?
                        BucklingCheckOptions.Regular :
                        runBucklingCheckOptionC?.GetText() switch
                        {
                             "REGULAR" => BucklingCheckOptions.Regular,
                             "SIMPLIFIED" => BucklingCheckOptions.Simplified,
                            _ => BucklingCheckOptions.Regular,
                        };

                    var descriptionTextBuckling = runBucklingCheckC.runDescription()?.GetText();
                    string descriptionBuckling;//can only be none or the help string
                    if (descriptionTextBuckling?.ToUpper() == "NONE")
                    {
                        descriptionBuckling = string.Empty;
                    }
                    else
                    {
                        descriptionBuckling = descriptionTextBuckling?.Trim('\'');
                    }
                    var runBucklingType = runBucklingCheckC.runBucklingType();
                    var runBucklingCheckTypePER = runBucklingType?.defaultPlaceholder();
                    // Only the exact text "PLATE" gives BucklingType.Plate; a placeholder, a
                    // missing clause or any other text gives the enum's zero value.
                    var runBucklingCheckType = runBucklingCheckTypePER != null ?
                        default(BucklingType) :
                        runBucklingType?.GetText() == "PLATE" ?
                        BucklingType.Plate :
                        default(BucklingType);

                    // The placeholder and the fallback both give All, so for buckling checks too
                    // only "CURRENT" selects Current.
                    var runBucklingCheckLoadCaseSelectionPER = runBucklingCheckC.selLcs()?.defaultPlaceholder();
                    var runBucklingCheckLoadCaseSelection = runBucklingCheckLoadCaseSelectionPER != null ? 
                        RunLoadCaseSelection.All :
                        runBucklingCheckC.selLcs()?.GetText() switch
                    {
                        "CURRENT" => RunLoadCaseSelection.Current,
                        "ALL" => RunLoadCaseSelection.All,
                        _ => RunLoadCaseSelection.All,
                    };
                    var runBucklingCheck = new BucklingCheck()
                    {
                        RunName = runBucklingCheckC.runName()?.GetText(),
                        RunDescription = descriptionBuckling,
                        Option = runBucklingCheckOption,
                        Type = runBucklingCheckType,
                        HasSelCon = runBucklingCheckC.selCon() != null,//true/false
                        LoadCaseSelection = runBucklingCheckLoadCaseSelection
                    };
                    return MELVENIX.Sesam.Core.Commands.Run<BucklingCheck>(o => runBucklingCheck);
                case var _ when context.runMemberCheck() != null:
                    var runMemberCheckC = context.runMemberCheck();
                    var descriptionTextMember = runMemberCheckC.runDescription()?.GetText();
                    string descriptionMember;//can only be none or the help string
                    if (descriptionTextMember?.ToUpper() == "NONE")
                    {
                        descriptionMember = string.Empty;
                    }
                    else
                    {
                        descriptionMember = descriptionTextMember?.Trim('\'');
                    }
                    // Only the name and description are set on a member check; no options are read
                    // from the statement.
                    var runMemberCheck = new MemberCheckRunDirective()
                    {
                        RunName = runMemberCheckC.runName()?.GetText(),
                        RunDescription = descriptionMember,
                   };
                    return MELVENIX.Sesam.Core.Commands.Run<MemberCheckRunDirective>(o => runMemberCheck);
                default:
                    // Reached only when none of the four run kinds is present in the statement.
                    throw new NotImplementedException("Unknown JNL: " + context.GetText());
            }
        }
    }
}
