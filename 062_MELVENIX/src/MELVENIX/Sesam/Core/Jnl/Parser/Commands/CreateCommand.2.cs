/*
 * Turns a parsed JNL create statement into a deferred create action. VisitCreateStatement picks a
 * builder by the type of the statement's first child. Each builder returns a Create action whose
 * lambda reads the parse tree and calls the matching method on the object it is handed. Because
 * the tree is read inside those lambdas, a malformed number or unknown keyword throws when the
 * action runs, not when the builder returns. Fatigue check points come from ElementCheck and
 * HotspotCheck, which share the hotspot identification, auxiliary point and coordinate helpers;
 * weld normal lines reuse the same coordinate helper.
 */
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using JnlParser;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands
{
    // This class encapsulates commands  
    // defined in JNL 'create_statement' rule
    public class CreateCommand
    {
        /// <summary>
        /// Entry point for a create statement: it only routes to a builder, and the returned action
        /// still has to be executed for anything to be created.
        /// </summary>
        public static IExecutionAction VisitCreateStatement([NotNull] JnlParser.JnlParser.CreateStatementContext context, IJnlVisitor<object> visitor)
        {            
            // The first child must be a parser rule; a bare token in that position fails the cast
            // and throws before any dispatch.
            var ruleContext = context.children[0].TryCast<ParserRuleContext>(out var ruleContextResult)
                ? ruleContextResult
                : throw new Exception("Unsupported create command.");

            // Dispatch is by the generated context type, so a new create rule needs its own arm
            // here; anything else throws NotImplementedException with the rule text.
            return ruleContext switch
            {
                JnlParser.JnlParser.CreateFatigueCheckPointsContext checkPntsContext => CreateFatigueCheckPointsCommand(checkPntsContext, visitor),
                JnlParser.JnlParser.CreateWeldNormalLineContext nrmlLineContext => CreateWeldNormalLineCommand(nrmlLineContext, visitor),
                JnlParser.JnlParser.CreateSnCurveContext sncCtx => CreateSnCurveCommand(sncCtx, visitor),
                JnlParser.JnlParser.CreateWaveStatisticsContext waveStatCtx => CreateWaveStatisticsCommand(waveStatCtx, visitor),
                JnlParser.JnlParser.CreateWaveSpreadingFunctionContext waveSpreadCtx => CreateWaveSpreadingFunctionCommand(waveSpreadCtx, visitor),
                _ => throw new NotImplementedException($"Unsupported create command ({ruleContext.GetText()})."),
            };
        }

        /// <summary>
        /// Collects every fatigue check of the statement into one array and hands it to the target
        /// in a single FatigueCheckPoints call.
        /// </summary>
        static IExecutionAction CreateFatigueCheckPointsCommand(
            JnlParser.JnlParser.CreateFatigueCheckPointsContext context,
            IJnlVisitor<object> visitor) => new Create(o =>
                                                       {
                                                           var checkPoints = new List<IFatigueCheckPoints>();
                                                           // Only FatigueCheck children are visited, in source
                                                           // order; keywords and separators among the children
                                                           // are skipped by OfType.
                                                           foreach (var checkContext in context.children.OfType<JnlParser.JnlParser.FatigueCheckContext>())
                                                           {
                                                               // The kind of check is decided by the check's first
                                                               // child alone; anything other than an element or
                                                               // hotspot check aborts the whole statement with
                                                               // NotImplementedException.
                                                               switch (checkContext.children[0])
                                                               {
                                                                   case JnlParser.JnlParser.ElementCheckContext elementCheckContext:
                                                                       checkPoints.Add(ElementCheck(elementCheckContext));
                                                                       break;
                                                                   case JnlParser.JnlParser.HotspotCheckContext hotspotCheckContext:
                                                                       checkPoints.Add(HotspotCheck(hotspotCheckContext));
                                                                       break;
                                                                   default:
                                                                       throw new NotImplementedException($"Unsupported fatigue check '{checkContext.children[0].GetText()}'");
                                                               }
                                                           }
                                                           // The target is called even when no checks were
                                                           // found, and then receives an empty array.
                                                           o.FatigueCheckPoints(checkPoints.ToArray());
                                                       });

        /// <summary>
        /// Registers an SN curve either by a single curve id or by a pair of user ids; the two
        /// tests are independent, so if both parts are present SnCurve is called twice.
        /// </summary>
        static IExecutionAction CreateSnCurveCommand(
            JnlParser.JnlParser.CreateSnCurveContext context,
            IJnlVisitor<object> visitor) => new Create(o =>
                                                       {
                                                           if (context.BeaconCurveId() is var curveId && curveId != null)
                                                           {
                                                               o.SnCurve(curveId.GetText());
                                                           }
                                                           if (context.UserCurveIds() is var curveIds && curveIds != null)
                                                           {
                                                               // The two ids are taken from child positions 0 and 4
                                                               // of the user-id rule; with fewer than five children
                                                               // ElementAtOrDefault yields null and GetText throws
                                                               // NullReferenceException.
                                                               o.SnCurve(curveIds.children.ElementAtOrDefault(0).GetText(),
                                                                         curveIds.children.ElementAtOrDefault(4).GetText());
                                                           }
                                                       });

        /// <summary>
        /// Builds a wave spreading function either by name or from seven explicit parameters, each
        /// parsed as a float with the invariant culture.
        /// </summary>
        static IExecutionAction CreateWaveSpreadingFunctionCommand(
            JnlParser.JnlParser.CreateWaveSpreadingFunctionContext context, IJnlVisitor<object> visitor)
        {
            return new Create(
                o =>
                {
                    // A name selects the short form; the return below keeps the explicit-parameter
                    // call from also running.
                    if (context.Name() is var name && name != null)
                    {
                        // In the named form only the relative reduction moment is read, so any
                        // other numeric terminals in the statement are ignored.
                        o.WaveSpreadingFunction(name: name.GetText(),
                                                relativeReductionMomentNorth: float.Parse(context.RelReductionMomentNorth().GetText(), CultureInfo.InvariantCulture));
                        return;
                    }

                    // float.Parse throws if any of these terminals is missing or not a number, and
                    // the target is then never called.
                    o.WaveSpreadingFunction(
                        alpha0: float.Parse(context.Alpha0().GetText(), CultureInfo.InvariantCulture),
                        s: float.Parse(context.SValue().GetText(), CultureInfo.InvariantCulture),
                        azimuthMin: float.Parse(context.AzimutMin().GetText(), CultureInfo.InvariantCulture),
                        azimuthMax: float.Parse(context.AzimutMax().GetText(), CultureInfo.InvariantCulture),
                        headingMin: float.Parse(context.HeadingMin().GetText(), CultureInfo.InvariantCulture),
                        headingMax: float.Parse(context.HeadingMax().GetText(), CultureInfo.InvariantCulture),
                        relativeReductionMomentNorth: float.Parse(context.RelReductionMomentNorth().GetText(), CultureInfo.InvariantCulture));
                });
        }

        /// <summary>
        /// Emits one WaveStatistics call per Hs pair and then one per Hmax pair, deriving alpha
        /// when the pair does not supply it.
        /// </summary>
        static IExecutionAction CreateWaveStatisticsCommand(
            JnlParser.JnlParser.CreateWaveStatisticsContext context, IJnlVisitor<object> visitor)
        {
            return new Create(
                o =>
                {
                    // Alpha from the fourth value of a pair: max squared divided by (ln(max) +
                    // 1.281553398058253) squared, e.g. max = 1 gives 1 / 1.6424 ≈ 0.609; max must
                    // be positive for the logarithm to be finite.
                    float calculateAlpha(float maxValue) => System.MathF.Pow(maxValue, 2f) / System.MathF.Pow(System.MathF.Log(maxValue) + 1.281553398058253f, 2f);
                    // Reads each pair node as a flat list of numbers and hands the callback
                    // (first, third, optional fourth, second minus first).
                    void forEachPair(IEnumerable<IParseTree> pairs, Action<float, float?, float?, float> callback)
                    {
                        foreach (var pair in pairs)
                        {
                            var values = new List<float>();
                            for (var n = 0; n < pair.ChildCount; n++)
                            {
                                // Every child is tried as a number and non-numeric tokens are
                                // simply dropped, so values keeps only the numbers in order;
                                // AllowThousands lets "1,000" parse as 1000.
                                if (float.TryParse(pair.GetChild(n).GetText(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value))
                                {
                                    values.Add(value);
                                }
                            }
                            // A pair with fewer than three numbers is skipped silently rather than
                            // reported.
                            if (values.Count >= 3)
                            {
                                // Example: numbers 0.5, 1.5, 2.0 give i = 0.5, lambda = 2.0, alpha
                                // = null and diff = 1.0, so the interval becomes 0.5 to 1.5.
                                callback(values[0], values[2], values.Count > 3 ? values[3] : null, values[1] - values[0]);
                            }
                        }
                    }
                    // Hs pairs set the hsMin/hsMax interval; the third number becomes hs0 and,
                    // when no fourth number is given, also feeds calculateAlpha.
                    forEachPair(pairs: context.HsPair(), callback: (i, lambda, alpha, diff) =>
                    {
                        if (lambda is { } lam)
                        {
                            o.WaveStatistics(hsMin: i, hsMax: i + diff, hs0: lam, alpha: alpha ?? calculateAlpha(lam));
                        }
                    });
                    // Hmax pairs are sent after all Hs pairs and fill hmaxMin/hmaxMax instead,
                    // with the same hs0 and alpha handling.
                    forEachPair(pairs: context.HmaxPair(), callback: (i, lambda, alpha, diff) =>
                    {
                        if (lambda is { } lam)
                        {
                            o.WaveStatistics(hmaxMin: i, hmaxMax: i + diff, hs0: lam, alpha: alpha ?? calculateAlpha(lam));
                        }
                    });
                });
        }

        /// <summary>
        /// Defines a weld normal line either by node ids or by coordinates; the object passed in
        /// must be a WeldNormalLine or the cast throws InvalidCastException.
        /// </summary>
        static IExecutionAction CreateWeldNormalLineCommand(
            JnlParser.JnlParser.CreateWeldNormalLineContext context, IJnlVisitor<object> visitor) => new Create(o =>
                                                                                     {
                                                                                         var line = (WeldNormalLine)o;
                                                                                         // The node form is checked first, so it wins if both
                                                                                         // forms appear; SingleOrDefault throws if either
                                                                                         // form appears more than once.
                                                                                         if (context.children.OfType<JnlParser.JnlParser.WeldNormalLineNodesContext>().SingleOrDefault() is { } nodesContext)
                                                                                         {
                                                                                             line.NormalLineNodes(WeldNormalLineNodes(nodesContext));
                                                                                         }
                                                                                         else if (context.children.OfType<JnlParser.JnlParser.WeldNormalLineCoordinatesContext>().SingleOrDefault() is { } coordinatesContext)
                                                                                         {
                                                                                             line.NormalLineCoordinates(WeldNormalLineCoordinates(coordinatesContext));
                                                                                         }
                                                                                         else
                                                                                         {
                                                                                             // A statement with neither form is rejected here
                                                                                             // when the action runs.
                                                                                             throw new NotSupportedException();
                                                                                         }
                                                                                     });

        /// <summary>
        /// Builds an element fatigue check from the statement's keywords, attributes, point
        /// identifications and auxiliary points, applied in that order.
        /// </summary>
        static IFatigueCheckPoints ElementCheck(JnlParser.JnlParser.ElementCheckContext context)
        {
            var eleCheck = new ElementCheck();
            // The HOTSPOT_CHECK keyword alone switches the check to hotspot mode.
            if (context.HOTSPOT_CHECK() != null)
            {
                eleCheck.SetCheckMode(useHotspots: true);
            }
            foreach (var attr in context.ElementCheckAttribute())
            {
                // Attribute tests are case-insensitive substring matches, so one attribute can
                // trigger more than one setter.
                if (attr.GetText().ToUpper().Contains("DATA"))
                {
                    eleCheck.SetCheckMode(useData: true);
                }
                if (attr.GetText().ToUpper().Contains("HOMO;AVE"))
                {
                    eleCheck.SetHotspotMode(hotspotSelection: HotspotSelectionType.Ave);
                }
                if (attr.GetText().ToUpper().Contains("HETE;AVE"))
                {
                    eleCheck.SetHotspotMode(hotspotSelection: HotspotSelectionType.Uneve);
                }
            }

            // The STRESS_POINTS keyword enables the selection; an unrecognised selection word maps
            // to CheckPointsSelectionType.None rather than failing.
            if (context.STRESS_POINTS() is var spType && spType != null)
            {
                eleCheck.SetCheckPointsSelection(CheckPointsType(context.CheckPointsSelectionType()));
            }

            if (context.COORDINATE_SYSTEM() is var csystem && csystem != null)
            {
                eleCheck.SetCheckPointsCoordinateSystem(CoordinateSystem(context.CoordinateSystem()));
            }

            // Each point identification overwrites the hotspot name and normal line, so with
            // several only the last call is the most recent.
            var pointIdMatches = context.children.OfType<JnlParser.JnlParser.PointIdentificationContext>();
            foreach (var match in pointIdMatches)
            {
                var hotspot = HotspotIdentification(match);
                eleCheck.SetHotspotName(hotspot.HotspotName);
                eleCheck.SetHotspotNormalLine(hotspot.NormalLineName, hotspot.Line1, hotspot.Line2);
            }
            // This test on the whole statement text runs after the attribute loop, so it is the
            // last hotspot mode call; any "HOMO" gives Ave, and "HETE;AVE" is reached only when
            // "HOMO" is absent.
            if (context.GetText().ToUpper().Contains("HOMO"))
            {
                eleCheck.SetHotspotMode(HotspotSelectionType.Ave);
            }
            else if (context.GetText().ToUpper().Contains("HETE;AVE"))
            {
                eleCheck.SetHotspotMode(HotspotSelectionType.Uneve);
            }
            // Each auxiliary point is added with its outline index and x, y, z, and null as the
            // last argument.
            var coordinates = context.children.OfType<JnlParser.JnlParser.HotspotAuxiliaryPointContext>();
            foreach (var coup in coordinates)
            {
                var pointSpecification = HotspotAuxiliaryPoint(coup);
                eleCheck.SetCheckPoint(pointSpecification.pointOnOutline, pointSpecification.x, pointSpecification.y, pointSpecification.z, null);
            }
            return eleCheck;
        }

        /// <summary>
        /// Builds a hotspot fatigue check from an optional selection type, an optional name, point
        /// identifications and auxiliary points.
        /// </summary>
        static IFatigueCheckPoints HotspotCheck(JnlParser.JnlParser.HotspotCheckContext context)
        {
            var hotspotCheck = new HotspotCheck();
            HotspotSelectionType selectionType = default(HotspotSelectionType);
            // SingleOrDefault throws if the selection type appears twice; when absent,
            // SelectionType is never called.
            if (context.children.OfType<JnlParser.JnlParser.HotspotSelectionTypeContext>().SingleOrDefault() is { } selType)
            {
                selectionType = HotspotSelectionKind(selType);
                hotspotCheck.SelectionType(selectionType);
            }
            if (context.children.OfType<JnlParser.JnlParser.HotspotNameContext>().SingleOrDefault() is { } name)
            {
                hotspotCheck.PointName(name: name.GetText().Unwrap());
            }

            // Names from point identifications are set after the explicit hotspot name, so they
            // follow it in call order.
            var pointIdMatches = context.children.OfType<JnlParser.JnlParser.PointIdentificationContext>();
            foreach (var match in pointIdMatches)
            {
                var hotspot = HotspotIdentification(match);
                hotspotCheck.PointName(hotspot.HotspotName);
                hotspotCheck.AdditionalPointNormalLine(hotspot.NormalLineName, hotspot.Line1, hotspot.Line2);
            }
            // Auxiliary points are added one call each, in source order.
            var coordinates = context.children.OfType<JnlParser.JnlParser.HotspotAuxiliaryPointContext>();
            foreach (var coup in coordinates)
            {
                var pointSpecification = HotspotAuxiliaryPoint(coup);
                hotspotCheck.AdditionalPoint(pointSpecification.pointOnOutline, pointSpecification.x, pointSpecification.y, pointSpecification.z, null);
            }
            return hotspotCheck;
        }

        /// <summary>
        /// Case-insensitive mapping: "ave" to Ave, "max" to Max and "evenave" to Uneve; any other
        /// word throws.
        /// </summary>
        static HotspotSelectionType HotspotSelectionKind(JnlParser.JnlParser.HotspotSelectionTypeContext context)
        {            
            return context.GetText().ToLower() switch
            {
                "ave" => HotspotSelectionType.Ave,
                "max" => HotspotSelectionType.Max,
                "evenave" => HotspotSelectionType.Uneve,
                _ => throw new NotSupportedException($"Unrecognized hotspot type '{context.GetText()}'")
            };
        }

        /// <summary>
        /// Reads a hotspot name, a normal line name and two line parameters; either name is null
        /// when its token is missing.
        /// </summary>
        static IHotspotIdentification HotspotIdentification(JnlParser.JnlParser.PointIdentificationContext context)
        {
            // Both line parameters must lie in the closed range 0 to 1, e.g. 0 and 1 pass while
            // 1.2 does not.
            bool numbersWithinBounds(float a, float b) => 0f <= a && a <= 1f && 0f <= b && b <= 1f;
            var values = SelectCommand.ParseNumberPair(context.NumberPair()).UnwrapAccordingTo(numbersWithinBounds);
            return new HotspotIdentificationImpl
            {
                HotspotName = context.HOTSPOT_NAME()?.GetText(),
                NormalLineName = context.NORMAL_LINE_NAME()?.GetText(),
                Line1 = values.first,
                Line2 = values.second
            };
        }

        /// <summary>
        /// Maps an auxiliary point name to an outline index; coordinates are parsed first, so a bad
        /// coordinate throws FormatException even for an unknown name.
        /// </summary>
        static IHotspotAuxiliaryPoint HotspotAuxiliaryPoint(JnlParser.JnlParser.HotspotAuxiliaryPointContext context)
        {
            string pointName = context.POINT_NAME().GetText();
            var xyz = PointCoordinates(context.X(), context.Y(), context.Z());
            // Names are case-sensitive; only "Ip" and "Is1" to "Is8" are accepted, and anything
            // else throws InvalidOperationException.
            switch (pointName)
            {
                case "Ip":
                case "Is1":
                case "Is2":
                case "Is3":
                case "Is4":
                case "Is5":
                case "Is6":
                case "Is7":
                case "Is8":
                    // "Ip" becomes 0, and an "IsN" name drops its two-letter prefix, so "Is5"
                    // gives 5.
                    return new HotspotAuxiliaryPointImpl
                    {
                        pointOnOutline = pointName == "Ip" ? 0 : int.Parse(pointName.Substring(2)),
                        x = xyz.X,
                        y = xyz.Y,
                        z = xyz.Z
                    };
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Case-insensitive: only "global" and "local" are accepted; any other text throws
        /// NotSupportedException.
        /// </summary>
        static CoordinateSystemType CoordinateSystem(JnlParser.JnlParser.CoordinateSystemContext context)
        {
            switch (context.GetText().ToLower())
            {
                case "global":
                    return CoordinateSystemType.Global;
                case "local":
                    return CoordinateSystemType.Local;
            }
            throw new NotSupportedException($"Unrecognized coordinate system '{context.GetText()}'");
        }

        /// <summary>
        /// "centroid" and "centroids" both map to Centroids, and unknown words fall back to None
        /// instead of throwing.
        /// </summary>
        static CheckPointsSelectionType CheckPointsType(JnlParser.JnlParser.CheckPointsSelectionTypeContext context)
        {
            switch (context.GetText().ToLower())
            {
                case "nodes":
                    return CheckPointsSelectionType.Nodes;
                case "centroids":
                case "centroid":
                    return CheckPointsSelectionType.Centroids;
                default:
                    return CheckPointsSelectionType.None;
            }
        }

        /// <summary>
        /// "all" and "predefined" are recognised case-insensitively; every other word, including an
        /// empty one, maps to Unjust.
        /// </summary>
        static WeldNormalLineSelectionType WeldNormalLineSelection(JnlParser.JnlParser.WeldNormalLineSelectionTypeContext context) =>
            context.GetText().ToLower() switch
            {
                "all" => WeldNormalLineSelectionType.AllNodes,
                "predefined" => WeldNormalLineSelectionType.Predefined,
                _ => WeldNormalLineSelectionType.Unjust
            };

        /// <summary>
        /// Node ids are parsed with int.Parse in the current culture, and a missing or non-integer
        /// id throws.
        /// </summary>
        static IWeldNormalLineDefinition WeldNormalLineNodes(JnlParser.JnlParser.WeldNormalLineNodesContext context) => new WeldNormalLineDefinition
        {
            Name = context.NormalLineName().GetText().Unwrap(),
            NormalLineNodes = new WeldNormalLineNodesDefinition
            {
                ReferenceNodeId = int.Parse(context.ReferenceNodeId().GetText()),
                FirstNormalLineNodeId = int.Parse(context.FirstNodeId().GetText()),
                AdditionalOptions = WeldNormalLineSelection(context.WeldNormalLineSelectionType())
            }
        };

        /// <summary>
        /// The same definition as the node form, but with points in place of node ids;
        /// DefautInterpolate is true only when the INTERPOLATE token is present.
        /// </summary>
        static IWeldNormalLineDefinition WeldNormalLineCoordinates(JnlParser.JnlParser.WeldNormalLineCoordinatesContext context) => new WeldNormalLineDefinition
        {
            Name = context.NormalLineName().GetText().Unwrap(),
            NormalLineNodes = new WeldNormalLineCoordinates
            {
                ReferenceNodePoint = PointCoordinates(context.HOT_SPOT_X(), context.HOT_SPOT_Y(), context.HOT_SPOT_Z()),
                FirstNormalLineNodePoint = PointCoordinates(context.LINE1_X(), context.LINE1_Y(), context.LINE1_Z()),
                AdditionalOptions = WeldNormalLineSelection(context.WeldNormalLineSelectionType()),
                DefautInterpolate = context.INTERPOLATE() != null
            }
        };

        /// <summary>
        /// Parses three coordinate tokens with the invariant culture, so "1.5" reads the same on
        /// any locale; a missing token or non-number throws.
        /// </summary>
        static (float X, float Y, float Z) PointCoordinates(ITerminalNode x, ITerminalNode y, ITerminalNode z)
        {
            var (first, second, third) = (float.Parse(x.GetText(), CultureInfo.InvariantCulture), float.Parse(y.GetText(), CultureInfo.InvariantCulture), float.Parse(z.GetText(), CultureInfo.InvariantCulture));
            return (X: first, Y: second, Z: third);
        }
    }
}
