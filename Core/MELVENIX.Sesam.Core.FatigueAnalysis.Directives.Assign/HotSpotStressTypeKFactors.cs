/*
 * Assignable directive that attaches a list of stress concentration factors to hot spot nodes and
 * writes them back as directive text. The target is kept as a Selection kind plus one of NodeId,
 * NodeName or Predicate. The NodeName setter and the chained AsDefault, AppliesToNode and
 * AppliesToNodes calls each set Selection together with their own field. ToString reads only the
 * field that Selection picks, so a value left in another field by an earlier call is ignored in
 * output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;

public class HotSpotStressTypeKFactors : ExecutionDirective<IAssignable>, IAssignable
{
    public HotSpotStressTypeKFactors()
    {
        // ctor
    }

    public HotSpotStressTypeKFactors(List<double> stressConcentrationFactors) => StressConcentrationFactors = stressConcentrationFactors;

    public List<double> StressConcentrationFactors { get; set; }
    public HotSpotStressTypeKFactorSelection Selection { get; set; }

    private string nodeName;
    public string NodeName
    {
        get => nodeName;
        // Classifies the text: "12" sets NodeId 12 and selects NodeId; "default" in any letter
        // case is stored as "DEFAULT" and selects Default; anything else, null included, is kept
        // as a node set name.
        set
        {
            if (int.TryParse(value, out int nodeId))
            {
                NodeId = nodeId;
                nodeName = value;
                Selection = HotSpotStressTypeKFactorSelection.NodeId;
            }
            else if (string.Compare(value, "DEFAULT", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                Selection = HotSpotStressTypeKFactorSelection.Default;
                nodeName = "DEFAULT";
            }
            else
            {
                Selection = HotSpotStressTypeKFactorSelection.NodeSet;
                nodeName = value;
            }
        }
    }

    public int NodeId { get; set; }
    public string Predicate { get; set; }

    /// <summary>
    /// Each chained call returns this and changes only Selection and its own field, leaving
    /// NodeName as it was.
    /// </summary>
    public HotSpotStressTypeKFactors AsDefault()
    {
        Selection = HotSpotStressTypeKFactorSelection.Default;
        return this;
    }

    public HotSpotStressTypeKFactors AppliesToNode(int nodeId)
    {
        Selection = HotSpotStressTypeKFactorSelection.NodeId;
        NodeId = nodeId;
        return this;
    }

    /// <summary>
    /// Predicate selection is reached only through this call; the NodeName setter never picks it.
    /// </summary>
    public HotSpotStressTypeKFactors AppliesToNodes(string nodeSelectionExpression)
    {
        Selection = HotSpotStressTypeKFactorSelection.Predicate;
        Predicate = nodeSelectionExpression;
        return this;
    }

    public override string GetMoniker() => "HOTSPOT-STRESS-TYPE-K-FACTOR";

    public override string ToString()
    {
        string node;
        switch (Selection)
        {
            case HotSpotStressTypeKFactorSelection.NodeId:
                node = $"{NodeId}";
                break;
            // A null node set name prints as an empty token.
            case HotSpotStressTypeKFactorSelection.NodeSet:
                node = NodeName ?? "";
                break;
            case HotSpotStressTypeKFactorSelection.Predicate:
                node = "PREDICATE '" + Predicate + "'";
                break;
            // Default, and any Selection value not listed above, prints DEFAULT.
            default:
                node = "DEFAULT";
                break;
        }

        // Factors are joined in invariant culture so decimals keep a dot: [1.5, 2] adds " 1.5 2".
        // A null or empty list adds nothing after the node token.
        var kFactors = string.Empty;
        if (StressConcentrationFactors != null && StressConcentrationFactors.Count > 0)
            kFactors = " " + string.Join(" ", StressConcentrationFactors.ConvertAll(f => f.ToString(CultureInfo.InvariantCulture)));
        return $"{base.ToString()} {node}{kFactors}";
    }
}
