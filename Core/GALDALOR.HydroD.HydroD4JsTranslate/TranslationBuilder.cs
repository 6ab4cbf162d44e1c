/*
 * Formats lines of the new script: concept constructors, property assignments and deferred
 * references. Container objects are created lazily, once per container type, and workspaceData
 * records which ones were already emitted. Output must therefore be kept in the order it is
 * produced.
 */
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public class TranslationBuilder
{
    private readonly WorkspaceIntermediateData workspaceData;

    public TranslationBuilder(WorkspaceIntermediateData workspaceData)
    {
        this.workspaceData = workspaceData;
    }

    public string GetContainerAndConceptTranslation(string newConceptTypeName, string newConceptName, string referenceConceptName = "Properties")
    {
        var builder = new StringBuilder();
        AppendContainerAndConceptTranslation(builder, newConceptTypeName, newConceptName, referenceConceptName);
        return builder.ToString();
    }

    public void AppendContainerAndConceptTranslation(StringBuilder sb, string newConceptTypeName, string newConceptName, string referenceConceptName = "Properties")
    {
        // Throws KeyNotFoundException if the concept type has no container mapping.
        var (containerTypeName, defaultName) = workspaceData.TypeToContainerMap[newConceptTypeName];

        // Only the first concept of a container type emits the separator and the container's own
        // constructor, parented to referenceConceptName; later concepts go straight into the
        // existing container.
        if (!workspaceData.InitializedPropertyFolders.Contains(containerTypeName))
        {
            sb.AppendLine(ConceptBlock.Separator);
            sb.AppendLine(GetTranslatedConstructor(containerTypeName, defaultName, referenceConceptName));
            workspaceData.InitializedPropertyFolders.Add(containerTypeName);
        }

        sb.AppendLine(GetTranslatedConstructor(newConceptTypeName, newConceptName, defaultName));
    }

    public string GetTranslatedConstructor(string newConceptTypeName, string newConceptName, string parentName)
    {
        // For example, ("Wave", "W1", "Waves") gives W1 = new Wave(Waves, "W1");
        return $"{newConceptName} = new {newConceptTypeName}({parentName}, \"{newConceptName}\");";
    }

    public string GetTranslatedPropertyLine(string propertyName, string conceptName, string value)
    {
        return $"{conceptName}.{propertyName} = {value};{Environment.NewLine}";
    }
    
    public void AppendTranslatedPropertyLine(StringBuilder sb, string propertyName, string conceptName, string value)
    {
        sb.Append(GetTranslatedPropertyLine(propertyName, conceptName, value));
    }

    public string GetDeferredReferenceLine(string newContainerTypeName, string newConceptName, string propertyName, string reference)
    {
        var (containerTypeName, defaultName) = workspaceData.TypeToContainerMap[newContainerTypeName];
        // The reference resolves by path, so defaultName "Waves" and reference "W1" give
        // "/Workspace/Properties/Waves/W1".
        var targetReference = "/Workspace/Properties/" + defaultName + "/" + reference;

        return $"{newConceptName}.{propertyName} = DeferredReference(\"{targetReference}\");{Environment.NewLine}";
    }
}
