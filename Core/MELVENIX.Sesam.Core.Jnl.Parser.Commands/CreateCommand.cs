/*
 * Turns the parse tree of a JNL create statement into execution actions. VisitCreateStatement
 * checks the statement's alternatives in a fixed order and passes the first one present to a
 * builder. The fatigue-check-point builder produces either an element check or a hotspot check,
 * and both share the CoordinateSystem and CheckPointsType helpers that map optional sub-rules to
 * enum values. The weld-normal-line and element-screening builders fill directive objects. Every
 * action handed back is made by Commands.Create from a factory lambda.
 */
using MELVENIX.Sesam.Core;
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;
using Antlr4.Runtime.Misc;
using JnlCreateStatement = JnlParser.JnlParser.CreateStatementContext;
using JnlCreateFatigueCheckPoints = JnlParser.JnlParser.CreateFatigueCheckPointsContext;
using JnlElementCheck = JnlParser.JnlParser.ElementCheckContext;
using JnlCoordinateSystem = JnlParser.JnlParser.CoordinateSystemContext;
using JnlCheckPointsType = JnlParser.JnlParser.CheckPointsSelectionTypeContext;
using JnlHotspotCheck = JnlParser.JnlParser.HotspotCheckContext;
using JnlHotspotSelectionKind = JnlParser.JnlParser.HotspotSelectionTypeContext;
using JnlHotspotIdentification = JnlParser.JnlParser.PointIdentificationContext;
using JnlHotspotAuxiliaryPoint = JnlParser.JnlParser.HotspotAuxiliaryPointContext;
using JnlCreateSnCurve = JnlParser.JnlParser.CreateSnCurveContext;
using JnlCreateWaveStatistics = JnlParser.JnlParser.CreateWaveStatisticsContext;
using JnlCreateWaveSpreadingFunction = JnlParser.JnlParser.CreateWaveSpreadingFunctionContext;
using JnlCreateWeldNormalLine = JnlParser.JnlParser.CreateWeldNormalLineContext;
using JnlCreateElementScreeningCheckpointSet = JnlParser.JnlParser.CreateElementScreeningCheckpointSetContext;
using System.Collections.Generic;
using System.Globalization;


namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands;

public class CreateCommand
{
    /// <summary>
    /// Alternatives are tested in the order written, so the first non-null sub-rule decides the
    /// action; a statement matching none yields null. Only the first four builders receive the
    /// visitor.
    /// </summary>
    public static IExecutionAction? VisitCreateStatement([NotNull] JnlCreateStatement context,
        JnlParser.IJnlVisitor<object> visitor)
    {
       // The `is { } x` pattern both rejects a null child and binds it, so each branch works on a
       // non-null context.
       if (context.createFatigueCheckPoints() is { } createFatigueCheckPoints)
       {
            return CreateFatigueCheckPointsCommand(createFatigueCheckPoints, visitor);
       }
       if (context.createSnCurve() is { } createSnCurve)
       {
            return CreateSnCurveCommand(createSnCurve, visitor);
       }
       if (context.createWaveSpreadingFunction() is { } createWaveSpreadingFunction)
       {
            return CreateWaveSpreadingFunctionCommand(createWaveSpreadingFunction, visitor);
       }
       if (context.createWaveStatistics() is { } createWaveStatistics)
       {
            return CreateWaveStatisticsCommand(createWaveStatistics, visitor);
       }
       if (context.createWeldNormalLine() is { } createWeldNormalLine)
       {
            return CreateWeldNormalLineCommand(createWeldNormalLine);
       }
       if (context.createElementScreeningCheckpointSet() is { } createElementScreeningCheckpointSet)
       {
            return CreateElementScreeningCheckpointSetCommand(createElementScreeningCheckpointSet);
       }

       return null;
    }

    private static IExecutionAction CreateFatigueCheckPointsCommand(JnlCreateFatigueCheckPoints context,
    JnlParser.IJnlVisitor<object> visitor)
    {
        // Stays null when the statement has neither an element check nor a hotspot check, and that
        // null is what the method then returns.
        IExecutionAction? result = null;
        if(context.elementCheck() is not null)
        {
            // The lambda ignores its argument `o` and calls ElementCheck inside its body, so the
            // captured parse context is read each time the factory is invoked rather than here.
            // Each invocation builds a new FatigueCheckPoints.
            result = MELVENIX.Sesam.Core.Commands.Create<FatigueCheckPoints>((o) => new FatigueCheckPoints
            {
                CheckPoints = ElementCheck(context.elementCheck())
            });
        }
        else if(context.hotspotCheck() is not null)
        {
            result =MELVENIX.Sesam.Core.Commands.Create<FatigueCheckPoints>((o) => new FatigueCheckPoints
            {
                CheckPoints = HotspotCheck(context.hotspotCheck())
            });
        }
        return result;
    }

    private static IExecutionAction CreateSnCurveCommand(JnlCreateSnCurve context,
    JnlParser.IJnlVisitor<object> visitor)
    {
        return null!;
    }

    private static IExecutionAction CreateWaveSpreadingFunctionCommand(JnlCreateWaveSpreadingFunction context,
    JnlParser.IJnlVisitor<object> visitor)
    {
        return null!;
    }

    private static IExecutionAction CreateWaveStatisticsCommand(JnlCreateWaveStatistics context,
    JnlParser.IJnlVisitor<object> visitor)
    {
        return null!;
    }

    /// <summary>
    /// Picks the first element-check form present. The first five forms carry both a coordinate
    /// system and a side selection. The last four carry only a coordinate system, so their side
    /// selection is fixed to Unknown. If no form matches, null is returned instead of the
    /// half-filled ElementCheck.
    /// </summary>
    private static IFatigueCheckPoints ElementCheck(JnlElementCheck context)
    {
        ElementCheck result = new ElementCheck();

        if(context.elementStressPoints() is not null)
        {
            result.ElementCheckType = ElementCheckType.ElementStressPoints;
            // Either child may be absent, in which case the helpers map the null to Unknown rather
            // than failing.
            result.CoordinateSystemType = CoordinateSystem(context.elementStressPoints()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsType(context.elementStressPoints()?.checkPointsSelectionType());
        }
        else if(context.elementSurfaces() is not null)
        {
            result.ElementCheckType = ElementCheckType.ElementSurfaces;
            result.CoordinateSystemType = CoordinateSystem(context.elementSurfaces()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsType(context.elementSurfaces()?.checkPointsSelectionType());
        }
        else if(context.elementCorners() is not null)
        {
            result.ElementCheckType = ElementCheckType.ElementCorners;
            result.CoordinateSystemType = CoordinateSystem(context.elementCorners()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsType(context.elementCorners()?.checkPointsSelectionType());
        }
        else if(context.centreStressPoints() is not null)
        {
            result.ElementCheckType = ElementCheckType.CentreStressPoints;
            result.CoordinateSystemType = CoordinateSystem(context.centreStressPoints()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsType(context.centreStressPoints()?.checkPointsSelectionType());
        }
        else if(context.centreSurfacePoints() is not null)
        {
            result.ElementCheckType = ElementCheckType.CentreSurfacePoints;
            result.CoordinateSystemType = CoordinateSystem(context.centreSurfacePoints()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsType(context.centreSurfacePoints()?.checkPointsSelectionType());
        }
        else if(context.elementMiddlePlane() is not null)
        {
            result.ElementCheckType = ElementCheckType.ElementMiddlePlane;
            result.CoordinateSystemType = CoordinateSystem(context.elementMiddlePlane()?.coordinateSystem());
            // This form has no side-selection sub-rule, so Unknown is set directly.
            result.CheckPointsSelectionType = CheckPointsSelectionType.Unknown;
        }
        else if(context.elementMembrane() is not null)
        {
            result.ElementCheckType = ElementCheckType.ElementMembrane;
            result.CoordinateSystemType = CoordinateSystem(context.elementMembrane()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsSelectionType.Unknown;
        }
        else if(context.centroidElement() is not null)
        {
            result.ElementCheckType = ElementCheckType.CentroidElement;
            result.CoordinateSystemType = CoordinateSystem(context.centroidElement()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsSelectionType.Unknown;
        }
        else if(context.centroidMembrane() is not null)
        {
            result.ElementCheckType = ElementCheckType.CentroidMembrane;
            result.CoordinateSystemType = CoordinateSystem(context.centroidMembrane()?.coordinateSystem());
            result.CheckPointsSelectionType = CheckPointsSelectionType.Unknown;
        }
        else return null!;

        return result;
    }

    /// <summary>
    /// Builds a HotspotCheck from the hotspot sub-rules: the name text is taken as written, the
    /// selection kind goes through HotspotSelectionKind, up to three identification points go
    /// through HotspotIdentification, and the auxiliary point and coordinate system use their own
    /// helpers. Any part that is absent becomes null or Unknown.
    /// </summary>
    private static IFatigueCheckPoints HotspotCheck(JnlHotspotCheck context)
    {
        string hotspotName = context.hotspotName()?.GetText();
        string description = null!;
        // A description of NONE in any letter case becomes an empty string. Any other text loses
        // its surrounding single quotes, so 'weld toe' becomes weld toe. When no description is
        // present the comparison is false and description ends up null.
        if(context.hotspotDescription()?.GetText().ToUpper() == "NONE")
        {
            description = string.Empty;
        }
        else
        {
            description = context.hotspotDescription()?.GetText().Trim('\'');
        }
        // Absent selection text maps to Unknown through the switch's default arm.
        HotspotSelectionType selectionType = HotspotSelectionKind(context.hotspotSelectionType());
        // ANTLR's indexed accessor returns null when fewer points were written. With a single
        // point, indexes 1 and 2 are null, HotspotIdentification returns null for them, and the T2
        // and T3 properties stay null.
        IHotspotIdentification? identification = HotspotIdentification(context.hotspotPointIdentification()?.pointIdentification(0));
        IHotspotIdentification? secondInterpolationPint = HotspotIdentification(context.hotspotPointIdentification()?.pointIdentification(1));
        IHotspotIdentification? thirdInterpolationPint = HotspotIdentification(context.hotspotPointIdentification()?.pointIdentification(2));
        IHotspotAuxiliaryPoint? identificationCheckPoints = HotspotAuxiliaryPoint(context?.hotspotAuxiliaryPoint());
        CoordinateSystemType coordinateSystem = CoordinateSystem(context?.coordinateSystem());
        HotspotCheck result = new HotspotCheck
        {
            HotspotName = hotspotName,
            SelectionType = selectionType,
            Description = description,
            HotspotIdentification = identification,
            HotspotIdentificationInterpolationPointT2 = secondInterpolationPint,
            HotspotIdentificationInterpolationPointT3 = thirdInterpolationPint,
            HotspotAuxiliaryPoint = identificationCheckPoints,
            CoordinateSystemType = coordinateSystem            
        };

        return result;
    }

    /// <summary>
    /// Matches the upper-cased text, so "include" gives Include. A null context makes the switch
    /// key null, which falls to Unknown, as does any other word.
    /// </summary>
    private static HotspotSelectionType HotspotSelectionKind(JnlHotspotSelectionKind? context)
    {
        return context?.GetText().ToUpper() switch
        {
            "ONLY" => HotspotSelectionType.Only,
            "INCLUDE" => HotspotSelectionType.Include,
            "EXCLUDE" => HotspotSelectionType.Exclude,
            _ => HotspotSelectionType.Unknown
        };
    }

    /// <summary>
    /// Recognises three ways to locate a hotspot, each tied to an external element number. The
    /// first is by external node number. The second is by element coordinates xi, yi, zi, read as
    /// float. The third is by hotspot x, y, z coordinates, also read as float. They are tested in
    /// that order, and null is returned for a null context or when none is present.
    /// </summary>
    private static IHotspotIdentification? HotspotIdentification(JnlHotspotIdentification? context)
    {
        if(context?.identificationTypeNode() is not null)
        {
            var node = context.identificationTypeNode();
            // JnlCommandVisitor.VisitNumber converts the number token to the requested type.
            // Element and node numbers are read as int, coordinates as float.
            var externalElementNumber = JnlCommandVisitor.VisitNumber<int>(node?.externalElementNumber()?.Number());
            var externalNodeNumber = JnlCommandVisitor.VisitNumber<int>(node?.externalNodeNumber()?.Number());            
            return new NodeIdentification
            {
                ExternalElementNumber = externalElementNumber,
                ExternalNodeNumber = externalNodeNumber
            };
        }
        else if(context?.identificationTypeElementCoordinates() is not null)
        {
            var node = context.identificationTypeElementCoordinates();
            var externalElementNumber = JnlCommandVisitor.VisitNumber<int>(node?.externalElementNumber()?.Number());
            var xiCoordinate = JnlCommandVisitor.VisitNumber<float>(node?.xiCoordinate()?.Number());
            var yiCoordinate = JnlCommandVisitor.VisitNumber<float>(node?.yiCoordinate()?.Number());
            var ziCoordinate = JnlCommandVisitor.VisitNumber<float>(node?.ziCoordinate()?.Number());

            return new ElementCoordinatesIdentification
            {
                ExternalElementNumber = externalElementNumber,
                XiCoordinate = xiCoordinate,
                YiCoordinate = yiCoordinate,
                ZiCoordinate = ziCoordinate
            };
        }
        else if (context?.identificationTypeCoordinates() is not null)
        {
            var node = context.identificationTypeCoordinates();
            var externalElementNumber = JnlCommandVisitor.VisitNumber<int>(node?.externalElementNumber()?.Number());
            var xCoordinate = JnlCommandVisitor.VisitNumber<float>(node?.hotspotXCoordinate()?.Number());
            var yCoordinate = JnlCommandVisitor.VisitNumber<float>(node?.hotspotYCoordinate()?.Number());
            var zCoordinate = JnlCommandVisitor.VisitNumber<float>(node?.hotspotZCoordinate()?.Number());

            return new CoordinatesIdentification
            {
                ExternalElementNumber = externalElementNumber,
                XCoordinate = xCoordinate,
                YCoordinate = yCoordinate,
                ZCoordinate = zCoordinate
            };
        }

        return null;
    }

    /// <summary>
    /// A skip form yields an empty SkipHotspotAuxiliaryPoint marker. An enter form wraps either a
    /// coordinate point or a node point. A null context, an unrecognised type, or an enter form
    /// with neither sub-form all fall through to null.
    /// </summary>
    private static IHotspotAuxiliaryPoint? HotspotAuxiliaryPoint(JnlHotspotAuxiliaryPoint? context)
    {
        var contextType = context?.hotspotAuxiliaryPointType();
        if (contextType?.skipAuxiliaryPoint() is not null)
        {
            return new SkipHotspotAuxiliaryPoint();
        }
        else if (contextType?.enterAuxiliaryPoint() is not null)
        {
            // This reads the same enterAuxiliaryPoint child already reached through contextType.
            JnlParser.JnlParser.EnterAuxiliaryPointContext? entry = context?.hotspotAuxiliaryPointType()?.enterAuxiliaryPoint();

            if(entry?.enterAuxiliaryPointType()?.coordinatesAuxiliaryPoint() is not null)
            {
                var coordinatesAuxiliaryPoint = entry?.enterAuxiliaryPointType()?.coordinatesAuxiliaryPoint();
                // Auxiliary coordinates are read as float, matching the hotspot identification
                // coordinates.
                float xCoordinate = JnlCommandVisitor.VisitNumber<float>(coordinatesAuxiliaryPoint?.xCoordinate().Number());
                float yCoordinate = JnlCommandVisitor.VisitNumber<float>(coordinatesAuxiliaryPoint?.yCoordinate().Number());
                float zCoordinate = JnlCommandVisitor.VisitNumber<float>(coordinatesAuxiliaryPoint?.zCoordinate().Number());
                return new EnterHotspotAuxiliaryPoint
                {
                    EnterAuxiliaryPoint = new CoordinateAuxiliaryPoint
                    {
                        XCoordinate = xCoordinate,
                        YCoordinate = yCoordinate,
                        ZCoordinate = zCoordinate
                    }
                };
            }
            else if(entry?.enterAuxiliaryPointType()?.externalNodeAuxiliaryPoint() is not null)
            {
                var node = entry?.enterAuxiliaryPointType()?.externalNodeAuxiliaryPoint();

                // Although the local is named externalElementNumber, it holds the value of the
                // externalNodeNumber token and is stored as NodeNumber.
                int externalElementNumber = JnlCommandVisitor.VisitNumber<int>(node?.externalNodeNumber()?.Number());
                return new EnterHotspotAuxiliaryPoint
                {
                    EnterAuxiliaryPoint = new NodeAuxiliaryPoint
                    {
                        NodeNumber = externalElementNumber
                    }
                };
            }
        }
        return null;
    }

    /// <summary>
    /// A missing coordinate system, or one naming neither superelement form, means the global (Unknown)
    /// system.
    /// </summary>
    private static CoordinateSystemType CoordinateSystem(JnlCoordinateSystem? context)
    {
        // If both superelement forms were present, CurrentSuperElement would win because it is
        // tested first.
        if (context?.currentSuperElement() is not null)
        {
            return CoordinateSystemType.CurrentSuperElement;
        }
        else if (context?.topLevelSuperElement() is not null)
        {
            return CoordinateSystemType.TopLevelSuperElement;
        }

        return CoordinateSystemType.Unknown;
    }

    /// <summary>
    /// Maps the side selection in the order both sides, negative z, positive z. A null context or
    /// none of the three gives Unknown.
    /// </summary>
    private static CheckPointsSelectionType CheckPointsType(JnlCheckPointsType? context)
    {
        if (context?.bothSides() is not null)
        {
            return CheckPointsSelectionType.BothSide;
        }
        else if (context?.negativeZSide() is not null)
        {
            return CheckPointsSelectionType.NegativeZSide;
        }
        else if (context?.positiveZSide() is not null)
        {
            return CheckPointsSelectionType.PositiveZSide;
        }

        return CheckPointsSelectionType.Unknown;
    }

    private static IExecutionAction CreateWeldNormalLineCommand(JnlCreateWeldNormalLine context)
    {
        // The name text is taken as written, and is null when the name sub-rule is absent.
        string name = context.weldNormalLineName()?.GetText();
        var directive = new WeldNormalLineDefinitionDirective
        {
            Name = name
        };

        var coords = context.weldNormalLineCoordinates();
        // Without a coordinates block the six end-point properties are left unassigned, keeping
        // whatever defaults WeldNormalLineDefinitionDirective gives them.
        if (coords is not null)
        {
            // Parsing with the invariant culture means "1.5" reads as 1.5 on every machine, not as
            // 15 or a failure under a comma-decimal locale. The default number style accepts
            // exponents, so "2.5E-1" gives 0.25. Unparseable text throws FormatException.
            directive.X1 = double.Parse(
                coords.x1().GetText(),
                CultureInfo.InvariantCulture);
            directive.Y1 = double.Parse(
                coords.y1().GetText(),
                CultureInfo.InvariantCulture);
            directive.Z1 = double.Parse(
                coords.z1().GetText(),
                CultureInfo.InvariantCulture);

            directive.X2 = double.Parse(
                coords.x2().GetText(),
                CultureInfo.InvariantCulture);
            directive.Y2 = double.Parse(
                coords.y2().GetText(),
                CultureInfo.InvariantCulture);
            directive.Z2 = double.Parse(
                coords.z2().GetText(),
                CultureInfo.InvariantCulture);
        }

        // The directive is built before the lambda and captured by it, so every call of this
        // factory returns that one instance. The fatigue-check-point factory, by contrast, builds
        // a new object per call.
        return MELVENIX.Sesam.Core.Commands.Create<WeldNormalLineDefinitionDirective>((o) => directive);
    }

    /// <summary>
    /// Defines a named checkpoint set from the text of its ID tokens, kept in source order with
    /// duplicates retained. With zero tokens the list is empty rather than null.
    /// </summary>
    private static IExecutionAction CreateElementScreeningCheckpointSetCommand(
        JnlCreateElementScreeningCheckpointSet context)
    {
        string name = context.checkpointSetName()?.GetText();
        var checkpointIdToken  = context.checkpointIdToken();
        // The ANTLR accessor returns an array of all matching tokens, and its length presizes the
        // list.
        List<string> checkpointIdTokenList = new(checkpointIdToken.Length);
        foreach (var token in checkpointIdToken)
        {
            checkpointIdTokenList.Add(token.GetText());
        }
        var directive = new ElementScreeningCheckpointSetDefinitionDirective
        {
            Name = name,
            CheckpointIdTokens = checkpointIdTokenList
        };

        // As with the weld normal line, the captured directive is shared by every invocation of
        // the factory.
        return MELVENIX.Sesam.Core.Commands.Create<ElementScreeningCheckpointSetDefinitionDirective>((o) => directive);
    }
}
