/*
 * Turns a parsed JNL select statement into a deferred Select action, dispatching on the
 * statement's second child. A set-level selection combines element criteria by union, intersection
 * or difference. A plain element selection applies named options. VisitElementSelectionCriteria
 * builds one criteria object per rule alternative, then sets its match type and sign from the
 * classification keyword and the POSITIVE token. ParseNumberPair is also used by CreateCommand for
 * hotspot line parameters.
 */
using Antlr4.Runtime.Misc;
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;
using MELVENIX.Sesam.Core.STAADPro;
using JnlParser;
using System;
using Int = System.Int32;
using static MELVENIX.Sesam.Core.Extensions;
using static JnlParser.JnlParser;
using TreeNode = Antlr4.Runtime.Tree.ITree;
using TermNode = Antlr4.Runtime.Tree.ITerminalNode;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Antlr4.Runtime.Tree;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands
{
    // This class encapsulates commands  
    // defined in JNL 'select_statement' rule
    public class SelectCommand
    {
        /// <summary>
        /// The second child carries the kind of selection; any other rule there throws
        /// NotImplementedException with its text.
        /// </summary>
        public static IExecutionAction VisitSelectStatement([NotNull] JnlParser.JnlParser.SelectStatementContext context, IJnlVisitor<object> visitor)
        {
            var childContext = context.children[1];
            return childContext switch
            {
                SelectSetElementsContext slctCtx => SelectSetElementsCommand(slctCtx, visitor),
                SelectElementsContext slctCtx => SelectElementsCommand(slctCtx, visitor),
                _ => throw new NotImplementedException($"Unsupported JNL select command ({childContext.GetText()}).")
            };
        }

        /// <summary>
        /// The object handed to the action must be SetElements. Union, intersect and minus are
        /// tested independently, in that order, so each operator present is applied with the same
        /// criteria.
        /// </summary>
        static IExecutionAction SelectSetElementsCommand(
            SelectSetElementsContext setElementsContext,
            IJnlVisitor<object> visitor)
        {
            return new Select(o =>
            {
                var ses = (SetElements) o;
                // The criteria are rebuilt for each operator, so a separate criteria object goes
                // to each call.
                if (setElementsContext.Union() is { })
                    ses.Union(VisitElementSelectionCriteria(setElementsContext.ElementSelectionCriteria()));
                if (setElementsContext.Intersect() is { })
                    ses.Intersect(VisitElementSelectionCriteria(setElementsContext.ElementSelectionCriteria()));
                if (setElementsContext.Minus() is { })
                    ses.Minus(VisitElementSelectionCriteria(setElementsContext.ElementSelectionCriteria()));
            });
        }

        /// <summary>
        /// Applies each named option to an Elements object; no option list means the action does
        /// nothing.
        /// </summary>
        static IExecutionAction SelectElementsCommand(
            SelectElementsContext elementsContext,
            IJnlVisitor<object> visitor)
        {
            return new Select(o =>
            {
                var es = (Elements) o;
                if (elementsContext.ElementOptAddSet() is { } atr)
                {
                    // The visitor is expected to return the option names as a sequence of strings;
                    // another result type makes the cast throw.
                    var ea = (IEnumerable<string>) visitor.Visit(atr);

                    foreach (var name in ea)
                    {
                        // Names match case-sensitively, and one unknown name throws, which stops
                        // any options that follow it.
                        switch (name)
                        {
                            case "1Noded":
                                es.ElementsOptRelsr1D();
                                break;
                            case "2Noded":
                                es.ElementsOptRelsr2D();
                                break;
                            case "BlueBook":
                                es.ElementsOptRelsrBlueBook();
                                break;
                            default:
                                throw new InvalidOperationException($"Unknown option: {name}");
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Builds a selection from the rule alternative in child position 1, then adjusts it from
        /// the classification in ElementSelectionType.
        /// </summary>
        static IElementsSelection VisitElementSelectionCriteria(ElementSelectionCriteriaContext elementSelectionContext)
        {
            var elementSelection = VisitElementSelectionType(elementSelectionContext.ElementSelectionType());
            var selection = elementSelectionContext.children[1] switch
            {
                ElementNameContext c => VisitElementName(c),
                CurrentElementContext c => VisitCurrentElement(c),
                AllElementsContext c => VisitAllElements(c),
                ElementSetNameContext c => VisitElementSetName(c),
                ElementGroupContext c => VisitElementGroup(c),
                ElementsContainedInPlaneContext c => VisitElementsContainedInPlane(c),
                ElementsContainedInVolumeContext c => VisitElementsContainedInVolume(c),
                ElementsConnectedToNodeContext c => VisitElementsConnectedToNode(c),
                ElementsOfElementTypeContext c => VisitElementsOfElementType(c),
                ElementsMatchingToMaterialContext c => VisitElementsMatchingToMaterial(c),
                ElementsMatchingToThicknessContext c => VisitElementsMatchingToThickness(c),
                ElementsMatchingToSnCurveContext c => VisitElementsMatchingToSnCurve(c),
                _ => throw new NotSupportedException($"Unsupported element selection '{elementSelectionContext.children[1].GetText()}'.")
            };
            // Only MatchCriteria takes a match type, and only the Thickness and Material
            // classifications set one; other classifications leave it as it was.
            if (selection is MatchCriteria)
            {
                switch (elementSelection)
                {
                    case ElementsFilterType.Thickness:
                        (selection as ICriteria).SetMatchType(TypeMatching.Thickness);
                        break;
                    case ElementsFilterType.Material:
                        (selection as ICriteria).SetMatchType(TypeMatching.Material);
                        break;
                    default:
                        break;
                }
            }

            // Group and set-name selections keep their default sign; every other selection is
            // positive only when the POSITIVE token is present.
            if (selection is not SelectByGroup and not SelectByElementSetName)
            {
                (selection as ICriteria).IsPositiveSelection = elementSelectionContext.POSITIVE() is not null
                    ? true
                    : false; // if negative or notspecified then false
            }

            return selection;
        }

        /// <summary>
        /// The first child's text is compared upper-cased, so "thickness" and "THICKNESS" both map
        /// to Thickness; unknown words throw.
        /// </summary>
        static ElementsFilterType VisitElementSelectionType([NotNull] ElementSelectionTypeContext context) =>
            context.children[0].GetText().ToUpper() switch
            {
                "NON_CONFORMANCE" => ElementsFilterType.NonConformance,
                "NON_FATIGUE" => ElementsFilterType.NonFatigue,
                "PRIMARY" => ElementsFilterType.Primary,
                "SECONDARY" => ElementsFilterType.Secondary,
                "TERTIARY" => ElementsFilterType.Tertiary,
                "OTHER" => ElementsFilterType.Other,
                "MAT_NO" => ElementsFilterType.Material,
                "THICKNESS" => ElementsFilterType.Thickness,
                _ => throw new NotSupportedException($"Unknown element classification '{context.children[0].GetText()}'.")
            };

        /// <summary>
        /// Text that TryParseNum accepts as a number selects by element number; anything else is
        /// treated as an element id after Unwrap.
        /// </summary>
        static IElementsSelection VisitElementName([NotNull] ElementNameContext context) => TryParseNum(context.GetText(), out Int n)
            ? new SelectByElementNumber(n)
            : new SelectByElementId(context.GetText().Unwrap());

        static IElementsSelection VisitCurrentElement([NotNull] CurrentElementContext context) => new SelectCurrentElement();

        static IElementsSelection VisitAllElements([NotNull] AllElementsContext context) => new SelectAllElements();

        static IElementsSelection VisitElementSetName([NotNull] ElementSetNameContext context) => new SelectByElementSetName(context.GetText().Unwrap());

        static IElementsSelection VisitElementGroup([NotNull] ElementGroupContext context) => new SelectByGroup(context.GetText().Unwrap());

        /// <summary>
        /// Reads three numeric children (positions 3, 5 and 7) from each of three number-pair
        /// nodes, giving three points in the invariant culture.
        /// </summary>
        static IElementsSelection VisitElementsContainedInPlane([NotNull] ElementsContainedInPlaneContext context) =>
            new ElementsInsidePlane((ValueTuple.Create(
                                        float.Parse(context.NumberPair(0).children[3].GetText(), CultureInfo.InvariantCulture),
                                        float.Parse(context.NumberPair(0).children[5].GetText(), CultureInfo.InvariantCulture),
                                        float.Parse(context.NumberPair(0).children[7].GetText(), CultureInfo.InvariantCulture)),
                                    (float.Parse(context.NumberPair(1).children[3].GetText(), CultureInfo.InvariantCulture),
                                        float.Parse(context.NumberPair(1).children[5].GetText(), CultureInfo.InvariantCulture),
                                        float.Parse(context.NumberPair(1).children[7].GetText(), CultureInfo.InvariantCulture)),
                                    (float.Parse(context.NumberPair(2).children[3].GetText(), CultureInfo.InvariantCulture),
                                        float.Parse(context.NumberPair(2).children[5].GetText(), CultureInfo.InvariantCulture),
                                        float.Parse(context.NumberPair(2).children[7].GetText(), CultureInfo.InvariantCulture))));

        /// <summary>
        /// Same three-point parse as the plane selection, passed to ElementsInsideVolume.
        /// </summary>
        static IElementsSelection VisitElementsContainedInVolume([NotNull] ElementsContainedInVolumeContext context) =>
            new ElementsInsideVolume((ValueTuple.Create(
                                         float.Parse(context.NumberPair(0).children[3].GetText(), CultureInfo.InvariantCulture),
                                         float.Parse(context.NumberPair(0).children[5].GetText(), CultureInfo.InvariantCulture),
                                         float.Parse(context.NumberPair(0).children[7].GetText(), CultureInfo.InvariantCulture)),
                                     (float.Parse(context.NumberPair(1).children[3].GetText(), CultureInfo.InvariantCulture),
                                         float.Parse(context.NumberPair(1).children[5].GetText(), CultureInfo.InvariantCulture),
                                         float.Parse(context.NumberPair(1).children[7].GetText(), CultureInfo.InvariantCulture)),
                                     (float.Parse(context.NumberPair(2).children[3].GetText(), CultureInfo.InvariantCulture),
                                         float.Parse(context.NumberPair(2).children[5].GetText(), CultureInfo.InvariantCulture),
                                         float.Parse(context.NumberPair(2).children[7].GetText(), CultureInfo.InvariantCulture))));

        /// <summary>
        /// The node number comes from child position 4; text that TryParseNum rejects throws
        /// NotSupportedException.
        /// </summary>
        static IElementsSelection VisitElementsConnectedToNode([NotNull] ElementsConnectedToNodeContext context) =>
            TryParseNum(context.children[4].GetText(), out Int nodeNum)
                ? new ElementsConnectedToNode(nodeNum)
                : throw new NotSupportedException($"Node number expected instead of '{context.children[4].GetText()}'.");

        static IElementsSelection VisitElementsOfElementType([NotNull] ElementsOfElementTypeContext context)
        {
            // A numeric element type wins over a name; a name must parse as an ElementType value
            // through Enum.TryParse, otherwise this throws.
            if (context.ElementTypeNumber() != null)
            {
                return new ElementsOfType(int.Parse(context.ElementTypeNumber().GetText()));
            }
            else if (context.ElementTypeName() is var elTypeStr && elTypeStr is not null
                && Enum.TryParse(context.ElementTypeName().GetText(), out ElementType t))
            {
                return new ElementsOfType(t);
            }         
            else throw new NotSupportedException($"Invalid ELEMENT_TYPE name value.");            
        }

        /// <summary>
        /// The relational operator is required here; without it GetText is called on null and
        /// throws.
        /// </summary>
        static IElementsSelection VisitElementsMatchingToMaterial([NotNull] ElementsMatchingToMaterialContext context) =>
            new MatchCriteria(
                criteriaSelector: context.relOp().GetText().Unwrap(),
                value: context.MAT_NO().GetText().Unwrap(),
                criteriaNegation: context.NotKeyword() is not null);

        /// <summary>
        /// Unlike the material form, a missing operator defaults to "EQ".
        /// </summary>
        static IElementsSelection VisitElementsMatchingToThickness([NotNull] ElementsMatchingToThicknessContext context) =>
            new MatchCriteria(
                criteriaSelector: context.relOp()?.GetText() ?? "EQ",
                value: context.Float().GetText().Unwrap(),
                criteriaNegation: context.NotKeyword() is not null);

        static IElementsSelection VisitElementsMatchingToSnCurve([NotNull] ElementsMatchingToSnCurveContext context)
        {
            // SN curve ids are checked before SN curve indices; with neither keyword the criterion
            // is rejected.
            if (context.SN_CURVE_IDS() is var sncKw && sncKw != null)
            {                
                return new MatchSnCurveIdCriteria(criteriaNegation: context.NotKeyword() is not null,
                    value: context.SnCurveValues().GetText().Unwrap());
            }

            if (context.SN_CURVE_INDICES() is var sncikw && sncikw != null)
            {                
                return new MatchSnCurveIndexCriteria(criteriaNegation: context.NotKeyword() is not null,
                    value: context.SnCurveIndices().GetText().Unwrap());
            }
            throw new NotSupportedException("Invalid SN_CURVE filter criterion.");
        }

        /// <summary>
        /// Takes the numbers at child positions 3 and 5 of a number pair, parsed with the invariant
        /// culture.
        /// </summary>
        internal static (float, float) ParseNumberPair(NumberPairContext numPairContext) =>
            (float.Parse(numPairContext.children[3].GetText(), CultureInfo.InvariantCulture),
             float.Parse(numPairContext.children[5].GetText(), CultureInfo.InvariantCulture));
    }
}
