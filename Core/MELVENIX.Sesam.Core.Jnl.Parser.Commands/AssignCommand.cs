/*
 * Turns a parsed ASSIGN statement from a JNL script into an execution action that later assigns a
 * directive. VisitAssignStatement checks the statement's sub-rules in a fixed order and hands the
 * first one present to its own builder. Each builder reads token text from its parse-tree context,
 * converts and checks the values, and wraps a directive either in a Core.Commands.Assign<T>
 * factory lambda or directly in Actions.Assign. Bad input is reported as a JnlParserException
 * carrying errors, as an ArgumentException for unknown method keywords, or as a plain Exception
 * from ThrowAssignException. Every member is static and no state is shared, so statements can be
 * handled in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Directives;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands
{
    /// <summary>
    /// Holds no fields, so each call depends only on the context passed in and builds a new action
    /// each time.
    /// </summary>
    public class AssignCommand
    {
        /// <summary>
        /// Tries each assign form in grammar order and returns the action for the first one
        /// present; returns null when none matches.
        /// </summary>
        public static IExecutionAction VisitAssignStatement(
            [NotNull] JnlParser.JnlParser.AssignStatementContext context,
            JnlParser.IJnlVisitor<object> visitor)
        {
            // Each generated accessor returns null when the statement does not contain that
            // sub-rule, so the null checks select the form and the first non-null context in this
            // order decides the builder.
            ParserRuleContext? actionContext = context.snCurve();
            if (actionContext != null)
            {
                // The cast always succeeds because actionContext was just taken from the typed
                // accessor; reusing one ParserRuleContext variable only lets every check share it.
                var snCurveContext = (JnlParser.JnlParser.SnCurveContext)actionContext;
                return AssignSnCurveCommand(snCurveContext);
            }

            // The sorted form uses its own builder because it also carries a selection type and
            // possibly a classification.
            actionContext = context.snCurveSorted();
            if (actionContext != null)
            {
                var snCurveContext = (JnlParser.JnlParser.SnCurveSortedContext)actionContext;
                return AssignSnCurveSortedCommand(snCurveContext);
            }

            actionContext = context.hotspotSnCurve();
            if (actionContext != null)
            {
                var snCurveContext = (JnlParser.JnlParser.HotspotSnCurveContext)actionContext;
                return AssignHotspotSnCurveCommand(snCurveContext);
            }

            // The element and hotspot SCF forms share the same 15-value and minimum-value rules
            // but target an element name and a node name respectively.
            actionContext = context.stressTypeKFactors();
            if (actionContext != null)
            {
                var stressTypeKFactorsContext = (JnlParser.JnlParser.StressTypeKFactorsContext)actionContext;
                return AssignStressTypeKFactorsCommand(stressTypeKFactorsContext);
            }

            actionContext = context.hotspotStressTypeKFactors();
            if (actionContext != null)
            {
                var stressTypeKFactorsContext = (JnlParser.JnlParser.HotspotStressTypeKFactorsContext)actionContext;
                return AssignHotSpotStressTypeKFactorsCommand(stressTypeKFactorsContext);
            }

            actionContext = context.materialFactorDirective();
            if (actionContext != null)
            {
                var materialFactorContext = (JnlParser.JnlParser.MaterialFactorDirectiveContext)actionContext;
                return AssignMaterialFactorCommand(materialFactorContext);
            }

            // Buckling, material, yield and effective-width forms build their directive
            // immediately rather than through a factory lambda.
            actionContext = context.bucklingLoadFactorsDirective();
            if (actionContext != null)
            {
                var bucklingLoadFactorsContext = (JnlParser.JnlParser.BucklingLoadFactorsDirectiveContext)actionContext;
                return AssignBucklingLoadFactorsCommand(bucklingLoadFactorsContext);
            }

            actionContext = context.yieldStressFactorDirective();
            if (actionContext != null)
            {
                var yieldStressFactorContext = (JnlParser.JnlParser.YieldStressFactorDirectiveContext)actionContext;
                return AssignYieldStressFactorCommand(yieldStressFactorContext);
            }

            actionContext = context.effectiveWidthMethodDirective();
            if (actionContext != null)
            {
                var effectiveWidthMethodContext = (JnlParser.JnlParser.EffectiveWidthMethodDirectiveContext)actionContext;
                return EffectiveWidthMethodCommand(effectiveWidthMethodContext);
            }

            actionContext = context.elementScreeningMethodDirective();
            if (actionContext != null)
            {
                var elementScreeningMethodContext =
                    (JnlParser.JnlParser.ElementScreeningMethodDirectiveContext)actionContext;
                return AssignElementScreeningMethodCommand(elementScreeningMethodContext);
            }

            actionContext = context.elementScreeningSectorMethodDirective();
            if (actionContext != null)
            {
                var elementScreeningSectorMethodContext =
                    (JnlParser.JnlParser.ElementScreeningSectorMethodDirectiveContext)actionContext;
                return AssignElementScreeningSectorMethodCommand(elementScreeningSectorMethodContext);
            }

            // The two weld normal line forms differ only in their target, an element or a
            // checkpoint set.
            actionContext = context.weldNormalLineToElement();
            if (actionContext != null)
            {
                var weldNormalLineToElementContext = (JnlParser.JnlParser.WeldNormalLineToElementContext)actionContext;
                return AssignWeldNormalLineToElementCommand(weldNormalLineToElementContext);
            }

            actionContext = context.weldNormalLineToCheckpointSet();
            if (actionContext != null)
            {
                var weldNormalLineToCPSContext =
                    (JnlParser.JnlParser.WeldNormalLineToCheckpointSetContext)actionContext;
                return AssignWeldNormalLineToCheckpointSetCommand(weldNormalLineToCPSContext);
            }

            // Reached only when the statement holds none of the known assign forms.
            return null;
        }

        private static IExecutionAction AssignSnCurveCommand(JnlParser.JnlParser.SnCurveContext snCurveContext)
        {
            // The ?. operator turns a missing sub-rule into a null name rather than an exception,
            // and that null is passed into the directive unchanged.
            string elementName = snCurveContext.elementName()?.GetText();
            string snName = snCurveContext.snName()?.GetText();

            // The values are captured before the factory lambda is built, so the action does not
            // read the parse tree later.
            IExecutionAction snCurveAction = Core.Commands.Assign<SnCurve>(a =>
            {
                // The factory's argument is not used; each call of the factory returns a new
                // SnCurve built from the captured names.
                return new SnCurve
                {
                    ElementName = elementName,
                    SnName = snName,
                };
            });
            return snCurveAction;
        }

        private static IExecutionAction AssignSnCurveSortedCommand(
            JnlParser.JnlParser.SnCurveSortedContext snCurveSortedContext)
        {
            string elementName = snCurveSortedContext.elementName()?.GetText();
            string snName = snCurveSortedContext.snName()?.GetText();
            var typeContext = snCurveSortedContext.snCurveSelectionType();
            // typeContext is dereferenced without ?., so this code needs snCurveSelectionType to
            // be present; only its selectionType child may be null, which happens when the
            // MELVENIX alternative was written.
            string snCurveSelectionType = typeContext.selectionType()?.GetText();
            // Classification stays empty unless the MELVENIX form is used, and may become null if
            // that form has no classification.
            string classification = string.Empty;
            // An explicit selection type takes precedence; the MELVENIX branch is consulted only
            // when no plain selection type was given.
            if (string.IsNullOrEmpty(snCurveSelectionType))
            {
                var melvenixContext = typeContext.melvenixSelectionType();
                if (melvenixContext != null)
                {
                    // The MELVENIX form is stored under a fixed selection-type name, with its
                    // classification carried separately.
                    snCurveSelectionType = "MELVENIX";
                    classification = melvenixContext.classification()?.GetText();
                }
            }

            // Examples: a plain selection type S gives SelectionType S and Classification empty;
            // the MELVENIX form with classification C gives SelectionType "MELVENIX" and
            // Classification C; with neither, SelectionType stays null and Classification empty.
            IExecutionAction snCurveAction = Core.Commands.Assign<SnCurveSorted>(a =>
                new SnCurveSorted()
                {
                    ElementName = elementName,
                    SnName = snName,
                    SelectionType = snCurveSelectionType,
                    Classification = classification
                });
            return snCurveAction;
        }

        private static IExecutionAction AssignHotspotSnCurveCommand(
            JnlParser.JnlParser.HotspotSnCurveContext hotspotSnCurveContext)
        {
            // The level sub-rule may be absent; levelName is then null and string.Equals returns
            // false, so the level becomes High.
            var levelContext = hotspotSnCurveContext.hotspotSnCurveLevel();
            string levelName = levelContext?.GetText();
            string snName = hotspotSnCurveContext.snName()?.GetText();
            // Only "LOW" in any letter case selects the low level; any other text, or a missing
            // level, falls back to High.
            var level = string.Equals(levelName, "LOW", StringComparison.OrdinalIgnoreCase)
                ? HotspotSnCurveLevel.Low
                : HotspotSnCurveLevel.High;

            // The algorithm is fixed to HotspotMultiaxial; nothing in the statement can select
            // another one.
            IExecutionAction snCurveAction = Core.Commands.Assign<HotspotSnCurve>(a =>
            {
                return new HotspotSnCurve
                {
                    Level = level,
                    Algorithm = HotspotSnCurveAlgorithm.HotspotMultiaxial,
                    SnName = snName
                };
            });
            return snCurveAction;
        }

        private static IExecutionAction AssignStressTypeKFactorsCommand(
            JnlParser.JnlParser.StressTypeKFactorsContext stressTypeKFactorsContext)
        {
            string elementName = stressTypeKFactorsContext.elementName()?.GetText();
            var factorsContext = stressTypeKFactorsContext.stressConcentrationFactors();
            // factorsContext is dereferenced directly, and each Number token is parsed with the
            // invariant culture, so "1.5" means one and a half; a token double.Parse cannot read
            // throws FormatException, not a JnlParserException.
            List<double>
                stressConcentrationFactors = factorsContext.Number().Select(stress => double.Parse(stress.GetText(), CultureInfo.InvariantCulture))
                    .ToList();
            // The SCF list must hold exactly 15 values; 14 or 16 raises a parse error here, before
            // the minimum-value check runs.
            if (stressConcentrationFactors.Count != 15)
            {
                // Example: 14 factors produce the message ending "Illegal number of SCFs = 14.";
                // the count is formatted with the invariant culture.
                var parserError = new JnlParserError()
                {
                    Message =
                        $"Command ASSIGN STRESS-TYPE-K-FACTORS: Illegal number of SCFs = {stressConcentrationFactors.Count.ToString(CultureInfo.InvariantCulture)}."
                };

                // The factory captures the same list object that was counted, so the attached
                // action holds exactly the rejected values.
                var parserAction = Core.Commands.Assign<StressTypeKFactors>(a =>
                {
                    return new StressTypeKFactors
                    {
                        ElementName = elementName,
                        StressConcentrationFactors = stressConcentrationFactors
                    };
                });
                // The exception carries an action built from the rejected list, so a caller that
                // catches it still receives the would-be assignment alongside the error.
                var exception = new JnlParserException(
                    new List<JnlParserError>() { parserError },
                    new List<IExecutionAction> { parserAction });
                throw exception;
            }

            // Only checked once the count is 15; any single factor below 1.0, for example 0.95,
            // rejects the whole list.
            if (stressConcentrationFactors.Any(factor => factor < 1.0))
            {
                // This message does not say which factor is too small; all factors are rejected
                // together.
                var parserError = new JnlParserError()
                {
                    Message = $"Command ASSIGN STRESS-TYPE-K-FACTORS: One or more SCF values are less than 1.0."
                };
                var parserAction = Core.Commands.Assign<StressTypeKFactors>(a =>
                {
                    return new StressTypeKFactors
                    {
                        ElementName = elementName,
                        StressConcentrationFactors = stressConcentrationFactors
                    };
                });
                var exception = new JnlParserException(
                    new List<JnlParserError>() { parserError },
                    new List<IExecutionAction> { parserAction });
                throw exception;
            }

            // Reached only when the list has 15 values all at least 1.0; a factor of exactly 1.0
            // passes because the check is strictly less-than.
            IExecutionAction snCurveAction = Core.Commands.Assign<StressTypeKFactors>(a =>
            {
                return new StressTypeKFactors
                {
                    ElementName = elementName,
                    StressConcentrationFactors = stressConcentrationFactors
                };
            });
            return snCurveAction;
        }

        private static IExecutionAction AssignHotSpotStressTypeKFactorsCommand(
            JnlParser.JnlParser.HotspotStressTypeKFactorsContext stressTypeKFactorsContext)
        {
            // The hotspot form is keyed by a node name instead of an element name; a missing node
            // name stays null.
            string nodeName = stressTypeKFactorsContext.nodeName()?.GetText();
            var factorsContext = stressTypeKFactorsContext.stressConcentrationFactors();
            List<double>
                stressConcentrationFactors = factorsContext.Number().Select(stress => double.Parse(stress.GetText(), CultureInfo.InvariantCulture)).ToList();
            // Same rule as for element SCFs: exactly 15 values, or a parse error that still
            // carries the built action.
            if (stressConcentrationFactors.Count != 15)
            {
                // Example: 16 factors produce "Illegal number of SCFs = 16." with the
                // HOTSPOT-STRESS-TYPE-K-FACTORS command name.
                var parserError = new JnlParserError()
                {
                    Message =
                        $"Command ASSIGN HOTSPOT-STRESS-TYPE-K-FACTORS: Illegal number of SCFs = {stressConcentrationFactors.Count.ToString(CultureInfo.InvariantCulture)}."
                };

                var parserAction = Core.Commands.Assign<HotSpotStressTypeKFactors>(a =>
                {
                    return new HotSpotStressTypeKFactors
                    {
                        NodeName = nodeName,
                        StressConcentrationFactors = stressConcentrationFactors
                    };
                });
                var exception = new JnlParserException(
                    new List<JnlParserError>() { parserError },
                    new List<IExecutionAction> { parserAction });
                throw exception;
            }

            // Any node factor below 1.0 rejects the whole list; the action is still attached to
            // the exception.
            if (stressConcentrationFactors.Any(factor => factor < 1.0))
            {
                var parserError = new JnlParserError()
                {
                    Message = $"Command ASSIGN HOTSPOT-STRESS-TYPE-K-FACTORS: One or more SCF values are less than 1.0."
                };
                var parserAction = Core.Commands.Assign<HotSpotStressTypeKFactors>(a =>
                {
                    return new HotSpotStressTypeKFactors
                    {
                        NodeName = nodeName,
                        StressConcentrationFactors = stressConcentrationFactors
                    };
                });
                var exception = new JnlParserException(
                    new List<JnlParserError>() { parserError },
                    new List<IExecutionAction> { parserAction });
                throw exception;
            }

            // Reached only after both checks pass, so the returned action always holds 15 factors
            // each at least 1.0.
            IExecutionAction snCurveAction = Core.Commands.Assign<HotSpotStressTypeKFactors>(a =>
            {
                return new HotSpotStressTypeKFactors
                {
                    NodeName = nodeName,
                    StressConcentrationFactors = stressConcentrationFactors
                };
            });
            return snCurveAction;
        }

        private static IExecutionAction AssignElementScreeningMethodCommand(
            JnlParser.JnlParser.ElementScreeningMethodDirectiveContext context)
        {
            // Matching is on the upper-cased token, so the script keyword is case-insensitive; an
            // unknown or missing token throws ArgumentException rather than a parser error.
            SesamFatigueCheckPointElementMethod method = context.ElementScreeningMethodType()?.GetText()?.ToUpper() switch
            {
                "SCREENING2D" => SesamFatigueCheckPointElementMethod.Screening2D,
                "MAX-PRINCIPAL-STRESS" => SesamFatigueCheckPointElementMethod.MaxPrincipalStress,
                _ => throw new ArgumentException(
                    $"Unknown element screening method: '{context.ElementScreeningMethodType()?.GetText()}'")
            };

            // Reached only with a resolved enum value, since the switch above throws for anything
            // else; the factory copies that value into each new directive.
            IExecutionAction action = Core.Commands.Assign<ElementScreeningMethod>(a =>
            {
                return new ElementScreeningMethod
                {
                    Method = method
                };
            });
            return action;
        }

        private static IExecutionAction AssignElementScreeningSectorMethodCommand(
            JnlParser.JnlParser.ElementScreeningSectorMethodDirectiveContext context)
        {
            // Case-insensitive as above; anything other than AREA or SECTOR throws
            // ArgumentException.
            SesamFatigueSectorMethod method = context.ElementScreeningSectorMethodType()?.GetText()?.ToUpper() switch
            {
                "AREA" => SesamFatigueSectorMethod.Area,
                "SECTOR" => SesamFatigueSectorMethod.Sector,
                _ => throw new ArgumentException(
                    $"Unknown element screening sector method: '{context.ElementScreeningSectorMethodType()?.GetText()}'")
            };

            // As above, an unknown sector keyword has already thrown, so the factory only ever
            // sees Area or Sector.
            IExecutionAction action = Core.Commands.Assign<ElementScreeningSectorMethod>(a =>
            {
                return new ElementScreeningSectorMethod
                {
                    Method = method
                };
            });
            return action;
        }

        private static IExecutionAction AssignWeldNormalLineToElementCommand(
            JnlParser.JnlParser.WeldNormalLineToElementContext context)
        {
            string elementName = context.elementName()?.GetText();
            string wnlName = context.weldNormalLineName()?.GetText();
            // Neither name is checked here; a missing element or weld normal line name is passed
            // into the directive as null.
            IExecutionAction action = Core.Commands.Assign<WeldNormalLineToElementDirective>(a =>
            {
                return new WeldNormalLineToElementDirective
                {
                    ElementName = elementName,
                    WnlName = wnlName
                };
            });
            return action;
        }

        private static IExecutionAction AssignWeldNormalLineToCheckpointSetCommand(
            JnlParser.JnlParser.WeldNormalLineToCheckpointSetContext context)
        {
            // The checkpoint set target text becomes CheckpointSetName verbatim, including any
            // letter case used in the script.
            string target = context.checkpointSetTarget()?.GetText();
            string wnlName = context.weldNormalLineName()?.GetText();
            IExecutionAction action = Core.Commands.Assign<WeldNormalLineToCheckpointSetDirective>(a =>
            {
                return new WeldNormalLineToCheckpointSetDirective
                {
                    CheckpointSetName = target,
                    WnlName = wnlName
                };
            });
            return action;
        }

        private static IExecutionAction AssignBucklingLoadFactorsCommand(
            JnlParser.JnlParser.BucklingLoadFactorsDirectiveContext bucklingLoadFactorsContext)
        {
            // Each of the five factors is required: a missing one gives null text, and the parse
            // then throws, which is not caught in this method.
            string gText = bucklingLoadFactorsContext.factorG()?.GetText();
            // NumberStyles.Any accepts signs, exponents, thousands separators and surrounding
            // white space under the invariant culture.
            double g = double.Parse(gText, NumberStyles.Any, CultureInfo.InvariantCulture);

            // Factors are parsed in the order G, Q, E, D, P, so the first missing or malformed one
            // decides which exception leaves the method and the later ones are never read.
            string qText = bucklingLoadFactorsContext.factorQ()?.GetText();
            double q = double.Parse(qText, NumberStyles.Any, CultureInfo.InvariantCulture);

            string eText = bucklingLoadFactorsContext.factorE()?.GetText();
            double e = double.Parse(eText, NumberStyles.Any, CultureInfo.InvariantCulture);

            string dText = bucklingLoadFactorsContext.factorD()?.GetText();
            double d = double.Parse(dText, NumberStyles.Any, CultureInfo.InvariantCulture);

            string pText = bucklingLoadFactorsContext.factorP()?.GetText();
            double p = double.Parse(pText, NumberStyles.Any, CultureInfo.InvariantCulture);

            // Example: a G text of "1,000.5" parses to 1000.5 and "-2.5E1" to -25, because
            // NumberStyles.Any allows thousands separators, signs and exponents; no range is
            // checked on any factor.
            return new Actions.Assign(
                new BucklingLoadFactorsDirective()
                {
                    G = g,
                    Q = q,
                    E = e,
                    D = d,
                    P = p
                }
            );
        }

        private static IExecutionAction AssignMaterialFactorCommand(
            JnlParser.JnlParser.MaterialFactorDirectiveContext materialFactorContext)
        {
            // Any failure, including a missing or malformed value, is replaced by a generic
            // exception naming the directive's moniker; the original message is dropped.
            try
            {
                string gammaText = materialFactorContext.materialFactorValue()?.GetText();
                // A missing value gives null text, and double.Parse then throws
                // ArgumentNullException, which the catch below handles like any malformed number.
                double gammaValue = double.Parse(gammaText, NumberStyles.Any, CultureInfo.InvariantCulture);

                return new Actions.Assign(
                    new MaterialFactorDirective()
                    {
                        Gamma = gammaValue
                    }
                );
            }
            catch (Exception ex)
            {
                // ThrowAssignException always throws, so this return never completes; it only
                // satisfies the compiler's need for a value on every path.
                return ThrowAssignException<MaterialFactorDirective>(ex);
            }
        }

        private static IExecutionAction AssignYieldStressFactorCommand(
            JnlParser.JnlParser.YieldStressFactorDirectiveContext yieldStressFactorContext)
        {
            // Failures here are reported the same way as for the material factor, by the
            // directive's moniker only.
            try
            {
                string yieldStressFactorText = yieldStressFactorContext.yieldStressFactorValue()?.GetText();
                double yieldStressFactor =
                    double.Parse(yieldStressFactorText, NumberStyles.Any, CultureInfo.InvariantCulture);
                // ElementName is read inside the try but a missing element name is not a failure;
                // it is simply stored as null.
                return new Actions.Assign(
                    new YieldStressFactorDirective()
                    {
                        UsageFactorScaling = yieldStressFactor,
                        ElementName = yieldStressFactorContext.elementName()?.GetText()
                    }
                );
            }
            catch (Exception ex)
            {
                // Any parse failure for the yield stress factor is replaced here by the generic
                // ASSIGN exception for YieldStressFactorDirective.
                return ThrowAssignException<YieldStressFactorDirective>(ex);
            }
        }

        /// <summary>
        /// Unlike the material and yield builders, failures here become a JnlParserException that
        /// records the script line and column where the directive starts.
        /// </summary>
        private static IExecutionAction EffectiveWidthMethodCommand(
            JnlParser.JnlParser.EffectiveWidthMethodDirectiveContext effectiveWidthMethodContext)
        {
            try
            {
                // A missing value gives null text, which int.TryParse rejects without throwing, so
                // it follows the same path as malformed text.
                string effectiveWidthMethodText = effectiveWidthMethodContext.effectiveWidthMethodValue()?.GetText();

                // The value must be a plain integer; "1.0" or "one" fails here and is reported
                // through the catch block as an EFFECTIVE-WIDTH-METHOD error.
                if (!int.TryParse(effectiveWidthMethodText, NumberStyles.Integer, CultureInfo.InvariantCulture,
                        out int method))
                {
                    // This FormatException is caught by the block below and rewrapped, so callers
                    // see it only as a JnlParserException.
                    throw new FormatException(
                        $"Invalid effective width method value: '{effectiveWidthMethodText}'. Must be an integer.");
                }

                // Only methods 1 and 2 are accepted; the error records the script line and column
                // where the directive starts.
                if (method != 1 && method != 2)
                {
                    // Example: a value of 3 passes the integer parse but fails here with the
                    // message "...must be either 1 or 2, but was 3".
                    var jnlParserError = new JnlParserError
                    {
                        Line = effectiveWidthMethodContext.Start.Line,
                        Position = effectiveWidthMethodContext.Start.Column,
                        Message = $"The effective width method must be either 1 or 2, but was {method}"
                    };
                    // No action is attached, unlike the SCF errors, so a caller gets nothing to
                    // run for a rejected method number.
                    var emptyActionList = new List<IExecutionAction>();
                    var jnlParserException =
                        new JnlParserException(new List<JnlParserError> { jnlParserError }, emptyActionList);
                    throw jnlParserException;
                }

                // Reached only for 1 or 2, which are stored as the integer Method value.
                return new Actions.Assign(
                    new EffectiveWidthMethodDirective
                    {
                        Method = method,
                    }
                );
            }
            catch (Exception ex)
            {
                // A parser exception raised above is rethrown unchanged so it is not wrapped a
                // second time with a generic message.
                if (ex is JnlParserException)
                {
                    throw;
                }

                // Any other failure is turned into a parser error at the directive's start
                // position, with no actions attached.
                var error = new JnlParserError
                {
                    Line = effectiveWidthMethodContext.Start.Line,
                    Position = effectiveWidthMethodContext.Start.Column,
                    Message = $"Error in EFFECTIVE-WIDTH-METHOD: {ex.Message}"
                };

                // The wrapping parser exception keeps ex.Message in its text but not ex itself as
                // an inner exception.
                var exception = new JnlParserException(
                    new List<JnlParserError> { error },
                    new List<IExecutionAction>());
                // JnlFile is set only on this wrapped path; the range error thrown earlier is
                // rethrown without it.
                exception.JnlFile = "Command line input";

                throw exception;
            }
        }

        /// <summary>
        /// Never returns normally; the return type lets callers write it as a return statement
        /// inside catch blocks.
        /// </summary>
        private static IExecutionAction ThrowAssignException<T>(Exception ex) where T : ExecutionDirective<IAssignable>, new()
        {
            // A new instance is created only to read its moniker for the message.
            var moniker = new T().GetMoniker();
            // The thrown type is plain Exception, not JnlParserException, so a catch clause for
            // JnlParserException does not match it, and the message names only the directive
            // moniker.
            throw new Exception($"Error interpreting the ASSIGN {moniker} command from JNL");
        }
    }
}
