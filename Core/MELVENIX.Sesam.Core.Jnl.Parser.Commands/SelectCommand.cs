/*
 * Turns a parsed JNL select statement into an execution action that wraps a selection directive.
 * VisitSelectStatement picks the first alternative present (set elements, elements, load case or
 * code of practice) and passes that subtree to a builder that assembles the directive. An element
 * selection combines a filter type (include, exclude or only) with one of twelve selection
 * criteria. A load-case selection combines a filter type with either a current-case or a
 * named-case criterion. Numbers in the tree are converted by JnlCommandVisitor.VisitNumber, and
 * each finished directive is handed to Select inside a lambda that ignores its argument.
 */
using Antlr4.Runtime.Misc;

namespace MELVENIX.Sesam.Core.Jnl.Parser.Commands;
using static MELVENIX.Sesam.Core.Commands;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Select;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using JnlParser;

/// <summary>
/// Has only static methods and no fields, so no state carries over from one statement to the next.
/// </summary>
public class SelectCommand
{
    /// <summary>
    /// Checks the alternatives in a fixed order and returns the action for the first one the parser
    /// filled in. If the statement holds none of the four, it returns null, so callers must handle
    /// a null result.
    /// </summary>
    public static IExecutionAction? VisitSelectStatement([NotNull] JnlParser.SelectStatementContext context, IJnlVisitor<object?> visitor)
    {
        JnlParser.SelectSetElementsContext selectSetElementsContext;
        if ((selectSetElementsContext = context.selectSetElements()) != null)
        {
            return SelectSetElementsCommand(selectSetElementsContext, visitor);
        }
        JnlParser.SelectElementsContext selectElementsContext;
        if ((selectElementsContext = context.selectElements()) != null)
        {
            return SelectElementsCommand(selectElementsContext, visitor);
        }
        JnlParser.SelectLoadCaseContext selectLoadCaseContext;
        if ((selectLoadCaseContext = context.selectLoadCase()) != null)
        {
            return SelectLoadCaseCommand(selectLoadCaseContext);
        }
        JnlParser.SelectCodeOfPracticeContext selectCodeOfPracticeContext;
        if ((selectCodeOfPracticeContext = context.selectCodeOfPractice()) != null)
        {
            return SelectCodeOfPracticeCommand(selectCodeOfPracticeContext);
        }
        return null;
    }

    private static IExecutionAction SelectCodeOfPracticeCommand(JnlParser.SelectCodeOfPracticeContext context)
    {
        // The name is null when the codeOfPracticeName child is absent, and null then falls
        // through to Unknown.
        var codeOfPracticeName = context.codeOfPracticeName()?.GetText();
        // The comparison is exact and case-sensitive: only the text NORSOK maps to Norsok, so
        // norsok or any other name gives Unknown.
        Jnl.Uls.Directives.Select.CodeOfPractice  codeOfPractice = codeOfPracticeName == "NORSOK"
            ? Jnl.Uls.Directives.Select.CodeOfPractice.Norsok
            : Jnl.Uls.Directives.Select.CodeOfPractice.Unknown;
        
        Jnl.Uls.Directives.Select.CodeOfPracticeDirective directive = new()
        {
            CodeOfPractice = codeOfPractice
        };
        // The lambda captures this one directive instance, so every call returns that same object
        // whatever argument it gets.
        return Select(o => directive);
    }
    
    private static IExecutionAction SelectSetElementsCommand(JnlParser.SelectSetElementsContext setElementsContext, IJnlVisitor<object?> visitor)
    {
        // The filter type and the criteria are both read from the same elementsSelectionParam
        // subtree.
        var elementsSelectionCriteria = new ElementsSelectionCriteria
        {
            ElementFilterType = VisitElementSelectionType(setElementsContext.elementsSelectionParam()?.elementSelectionType()),
            ElementsSelection = VisitElementSelectionCriteria(
                setElementsContext.elementsSelectionParam()!.elementSelectionCriteria())
        };
        
        // SelectionName is the raw text of the set name, or null when it is absent.
        var setElements = new SetElements
        {
            SelectionName = setElementsContext.setSelectionName()?.GetText(),
            ElementsSelectionCriteria = elementsSelectionCriteria
        };

        return Select(o => setElements);
    }

    private static IExecutionAction SelectElementsCommand(JnlParser.SelectElementsContext elementsContext, IJnlVisitor<object?> visitor) 
    {
        // Built the same way as in SelectSetElementsCommand, but wrapped in an Elements directive
        // that has no selection name.
        var elementsSelectionCriteria = new ElementsSelectionCriteria
        {
            ElementFilterType = VisitElementSelectionType(elementsContext.elementsSelectionParam()?.elementSelectionType()),
            ElementsSelection = VisitElementSelectionCriteria(
                elementsContext.elementsSelectionParam()!.elementSelectionCriteria())
        };
        
        var elements = new FatigueAnalysis.Directives.Select.Elements
        {
            ElementsSelectionCriteria = elementsSelectionCriteria
        };

        return Select(o => elements);
    }
    
    /// <summary>
    /// Tries each criterion kind in the fixed order below and builds the first one present. If
    /// several are present, the earliest in this order wins; if none is, the result is null.
    /// </summary>
    private static IElementsSelection? VisitElementSelectionCriteria(JnlParser.ElementSelectionCriteriaContext elementSelectionContext)
    {
        JnlParser.ElementNameContext? elementNameContext;
        if ((elementNameContext = elementSelectionContext.elementName()) != null)
        {
            return VisitElementName(elementNameContext);
        }
        JnlParser.CurrentElementContext? currentElementContext;
        if ((currentElementContext = elementSelectionContext.currentElement()) != null)
        {
            return VisitCurrentElement(currentElementContext);
        }
        JnlParser.AllElementsContext? allElementsContext;
        if ((allElementsContext = elementSelectionContext.allElements()) != null)
        {
            return VisitAllElements(allElementsContext);
        }
        JnlParser.ElementSetNameContext? elementSetNameContext;
        if ((elementSetNameContext = elementSelectionContext.elementSetName()) != null)
        {
            return VisitElementSetName(elementSetNameContext);
        }
        JnlParser.ElementGroupContext? elementGroupContext;
        if ((elementGroupContext = elementSelectionContext.elementGroup()) != null)
        {
            return VisitElementGroup(elementGroupContext);
        }
        JnlParser.ElementsContainedInPlaneContext? elementsContainedInPlaneContext;
        if ((elementsContainedInPlaneContext = elementSelectionContext.elementsContainedInPlane()) != null)
        {
            return VisitElementsContainedInPlane(elementsContainedInPlaneContext);
        }
        JnlParser.ElementsContainedInVolumeContext? elementsContainedInVolumeContext;
        if ((elementsContainedInVolumeContext = elementSelectionContext.elementsContainedInVolume()) != null)
        {
            return VisitElementsContainedInVolume(elementsContainedInVolumeContext);
        }
        JnlParser.ElementsConnectedToNodeContext? elementsConnectedToNodeContext;
        if ((elementsConnectedToNodeContext = elementSelectionContext.elementsConnectedToNode()) != null)
        {
            return VisitElementsConnectedToNode(elementsConnectedToNodeContext);
        }
        JnlParser.ElementsOfElementTypeContext? elementsOfElementTypeContext;
        if ((elementsOfElementTypeContext = elementSelectionContext.elementsOfElementType()) != null)
        {
            return VisitElementsOfElementType(elementsOfElementTypeContext);
        }
        JnlParser.ElementsMatchingToMaterialContext? elementsMatchingToMaterialContext;
        if ((elementsMatchingToMaterialContext = elementSelectionContext.elementsMatchingToMaterial()) != null)
        {
            return VisitElementsMatchingToMaterial(elementsMatchingToMaterialContext);
        }
        JnlParser.ElementsMatchingToThicknessContext? elementsMatchingToThicknessContext;
        if ((elementsMatchingToThicknessContext = elementSelectionContext.elementsMatchingToThickness()) != null)
        {
            return VisitElementsMatchingToThickness(elementsMatchingToThicknessContext);
        }
        JnlParser.ElementsMatchingToSnCurveContext? elementsMatchingToSnCurveContext;
        // The last case is tested the other way round: a missing S-N curve node here means that no
        // alternative matched at all.
        if ((elementsMatchingToSnCurveContext = elementSelectionContext.elementsMatchingToSnCurve()) == null)
        {
            return null;
        }
        return VisitElementsMatchingToSnCurve(elementsMatchingToSnCurveContext);
    }
    
    /// <summary>
    /// Include is checked before exclude, and exclude before only. A context with none of them
    /// yields Unknown, whereas the load-case counterpart falls back to Exclude.
    /// </summary>
    private static ElementsFilterType VisitElementSelectionType([NotNull] JnlParser.ElementSelectionTypeContext context)
    {
        var elementFilterType = ElementsFilterType.Unknown;
        if (context.include() != null)
        {
            elementFilterType = ElementsFilterType.Include;
        }
        else if (context.exclude() != null)
        {
            elementFilterType = ElementsFilterType.Exclude;
        }
        else if (context.only() != null)
        {
            elementFilterType = ElementsFilterType.Only;
        }
        return elementFilterType;
    }
    
    /// <summary>
    /// Uses the full text of the name node as written, with no trimming or change of case.
    /// </summary>
    private static IElementsSelection VisitElementName([NotNull] JnlParser.ElementNameContext context)
    {
        return new ElementName
        {
            Name = context.GetText()
        };
    }
    
    /// <summary>
    /// Current-element and all-elements selections take no parameters, so the objects returned
    /// carry no data.
    /// </summary>
    private static IElementsSelection VisitCurrentElement([NotNull] JnlParser.CurrentElementContext context)
    {
        return new CurrentElement();
    }
    
    private static IElementsSelection VisitAllElements([NotNull] JnlParser.AllElementsContext context)
    {
        return new AllElements();
    }
    
    private static IElementsSelection VisitElementSetName([NotNull] JnlParser.ElementSetNameContext context)
    {
        // SetName is null when the setName child is absent.
        return new ElementSet
        {
            SetName = context.setName()?.GetText()
        };
    }
    
    private static IElementsSelection VisitElementGroup([NotNull] JnlParser.ElementGroupContext context)
    {
        // First, last and step are each read from their own child node and converted to int by
        // VisitNumber. For example, a group from 10 to 20 with step 2 stores 10, 20 and 2.
        var result = new ElementGroup();
        result.FirstElement = JnlCommandVisitor.VisitNumber<int>(context.groupFirstElement()?.Number());
        result.LastElement = JnlCommandVisitor.VisitNumber<int>(context.groupLastElement()?.Number());
        result.Step = JnlCommandVisitor.VisitNumber<int>(context?.groupElementStep()?.Number());
        return result;
    }
    
    private static IElementsSelection VisitElementsContainedInPlane([NotNull] JnlParser.ElementsContainedInPlaneContext context)
    {
        // Number() returns every numeric token under nodes, or null when the nodes child is
        // missing.
        var nodeNumbers = context.nodes()?.Number();
        // A missing node list becomes an empty array, so Nodes is never null. Each token is
        // converted on its own, in the order written. Tolerance is parsed as int, not float.
        return new ElementsContainedInPlane
        {
            Nodes = (nodeNumbers ?? Array.Empty<Antlr4.Runtime.Tree.ITerminalNode>()).Select(JnlCommandVisitor.VisitNumber<int>).ToArray(),
            Tolerance = JnlCommandVisitor.VisitNumber<int>(context.tolerance()?.Number()),
        };
    }

    /// <summary>
    /// Shared helper for low/high pairs. It returns the lower part first and the higher part
    /// second, as written, without comparing them. Both parts are parsed as float, and a missing
    /// pair or part reaches VisitNumber as null.
    /// </summary>
    internal static (float, float) ParseNumberPair(JnlParser.NumberPairContext? numPairContext)
    {
        var lowerValue = JnlCommandVisitor.VisitNumber<float>(numPairContext?.lowerPart()?.Number());
        var higherValue = JnlCommandVisitor.VisitNumber<float>(numPairContext?.higherPart()?.Number());
            
        return (lowerValue, higherValue);
    }
    
    private static IElementsSelection VisitElementsContainedInVolume([NotNull] JnlParser.ElementsContainedInVolumeContext context)
    {
        // Each axis is read from its own pair, for example X from xLowHighPair, and each tuple is
        // ordered (low, high).
        return new ElementsContainedInVolume
        {
            X = ParseNumberPair(context.xLowHighPair().numberPair()),
            Y = ParseNumberPair(context.yLowHighPair().numberPair()),
            Z = ParseNumberPair(context.zLowHighPair().numberPair())
        };
    }
    
    private static IElementsSelection VisitElementsConnectedToNode([NotNull] JnlParser.ElementsConnectedToNodeContext context)
    {
        // The node id is parsed as int.
        return new ElementsConnectedToNode
        {
            Node = JnlCommandVisitor.VisitNumber<int>(context.nodeId()?.Number())
        };
    }
    
    private static IElementsSelection VisitElementsOfElementType([NotNull] JnlParser.ElementsOfElementTypeContext context)
    {
        // Element type, material and S-N curve names are all kept as raw text, and each is null
        // when its child is absent.
        return new ElementsByElementType
        {
            ElementType = context.elementTypeName()?.GetText()
        };
    }
    
    private static IElementsSelection VisitElementsMatchingToMaterial([NotNull] JnlParser.ElementsMatchingToMaterialContext context)
    {
        return new ElementsByMaterial
        {
            MaterialName = context.materialName()?.GetText()
        };
    }
    
    private static IElementsSelection VisitElementsMatchingToThickness([NotNull] JnlParser.ElementsMatchingToThicknessContext context)
    {
        // Thickness is parsed as float, unlike the integer ids used by the other criteria.
        return new ElementsByThickness
        {
            Thickness = JnlCommandVisitor.VisitNumber<float>(context.elementThickness()?.Number())
        };
    }
    
    private static IElementsSelection VisitElementsMatchingToSnCurve([NotNull] JnlParser.ElementsMatchingToSnCurveContext context)
    {
        return new ElementsBySnCurve
        {
            SnCurveName = context.snCurveName()?.GetText()
        };
    }
    
    private static IExecutionAction SelectLoadCaseCommand(JnlParser.SelectLoadCaseContext context)
    {
        // The filter type and the criteria are read directly from the load-case context, not from
        // a shared parameter node as they are for elements.
        var loadCaseSelectionCriteria = new LoadCaseSelectionCriteria
        {
            LoadCaseFilterType = VisitLoadCaseSelectionType(context.loadCaseSelectionType()),
            LoadCaseSelection = VisitLoadCaseSelectionCriteria(
                context.loadCaseSelectionCriteria()),
        };
        
        var loadCase = new LoadCase
        {
            LoadCaseSelectionCriteria = loadCaseSelectionCriteria
        };

        return Select(o => loadCase);
    }
    
    /// <summary>
    /// Any selection type other than include or only, including none at all, maps to Exclude.
    /// </summary>
    private static LoadCaseFilterType VisitLoadCaseSelectionType([NotNull] JnlParser.LoadCaseSelectionTypeContext context)
    {
        if (context.include() != null)
        {
            return LoadCaseFilterType.Include;
        }
        else if (context.only() != null)
        {
            return LoadCaseFilterType.Only;
        }
        return LoadCaseFilterType.Exclude;
    }
    
    private static ILoadCaseSelection? VisitLoadCaseSelectionCriteria(
        [NotNull] JnlParser.LoadCaseSelectionCriteriaContext context)
    {
        // A current load case takes precedence over a named one; if neither is present, the result
        // is null.
        if (context.currentLoadCase() != null)
        {
            return new CurrentLoadCase();
        }
        else if (context.loadCaseName() != null)
        {
            // Name is the load-case name text exactly as written.
            return new LoadCaseName()
            {
                Name = context.loadCaseName().GetText()
            };
        }

        return null;
    }
}
