/*
 * Builds names for new child concepts from a suggested name or from a child type. A suggested name
 * is sanitized and returned as is unless a child of the parent already has it; in that case
 * AutoName.GetNewName receives the sibling names and the name plus "_". A name built from a type
 * always goes through AutoName. Sibling names come only from CompositeConcept parents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;

/// <summary>
/// Generates concept names using ApplicationCore autoname.cs
/// </summary>
public class ConceptNameGenerator : IConceptNameGenerator
{
    public string GenerateConceptName(ICompositeConcept parent, string suggestedName)
    {
        var name = SanitizeSuggestedName(suggestedName);
        var childrenNames = GetChildrenNames(parent);

        return childrenNames.Contains(name)
            ? AutoName.GetNewName(childrenNames, name + "_")
            : name;
    }

    public string GenerateConceptName(ICompositeConcept parent, Type childConceptType)
    {
        var typeName = GALDALOR.Sesam.Commons.ApplicationCore.TypeExtensions.GetAttribute<ConceptAliasAttribute>(childConceptType)?.DisplayName ?? childConceptType.Name;
        // A child of the parent's own type is named after the parent plus "_" instead of after its
        // type.
        if (parent.GetType() == childConceptType)
        {
            typeName = parent.Name + "_";
        }

        return AutoName.GetNewName(GetChildrenNames(parent), typeName);
    }

    private static List<string> GetChildrenNames(ICompositeConcept parent) =>
        parent is not CompositeConcept c
            ? []
            : [.. c.Children.Select(x => x.Name)];

    /// <summary>
    /// Example: " my-part 2!" becomes "my_part_2", and "3D" becomes "_3D" because a leading digit
    /// gets an underscore. An empty or all-invalid input becomes "_".
    /// </summary>
    internal static string SanitizeSuggestedName(string suggestedName)
    {
        var span = suggestedName.AsSpan().Trim();
        var sb = new StringBuilder(span.Length + 1);
        foreach (var c in span)
        {
            if (c is ' ' or '-')
            {
                sb.Append('_');
            }
            else if (c is >= 'A' and <= 'Z' or >= 'a' and <= 'z' or >= '0' and <= '9' or '_')
            {
                sb.Append(c);
            }
        }

        if (sb.Length == 0 || !(sb[0] is >= 'a' and <= 'z' or >= 'A' and <= 'Z' or '_'))
        {
            sb.Insert(0, '_');
        }

        return sb.ToString();
    }
}
