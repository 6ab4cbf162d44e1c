/*
 * The constructor registers each content concept under one contents object per loading condition,
 * creating and clearing that object on first use, and stores the script reference of the new
 * entry, such as "Compartments1_LC.Contents[0]". Property lines then write through that stored
 * reference. intactFluid and fillingFraction emit nothing for an unknown content, while flooded
 * throws. setKidTag echoes the tag as a comment and emits UpdateCompartments once per compartment
 * model. Compartment constructors must run before these lines, because the constructor looks up
 * the compartment's load case number that they store.
 */
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

/// <summary>
/// Places compartment contents under one contents object per loading condition, referring to
/// compartments that were created earlier.
/// </summary>
public class CompartmentContent : H4ConceptBase
{
    public CompartmentContent()
    {
        LineTranslators.Add("intactFluid", TranslateProperty_intactFluid);
        LineTranslators.Add("fillingFraction", TranslateProperty_fillingFraction);
        LineTranslators.Add("flooded", TranslateProperty_flooded);
        LineTranslators.Add("damageFluid", TranslateProperty_damageFluid);
        LineTranslators.Add("setKidTag", TranslateProperty_setKidTag);
    }

    /// <summary>
    /// The loading condition is appended to a fixed prefix, e.g. "LC" gives "Compartments1_LC". The
    /// constructor uses the same name as a dictionary value and as the prefix it counts entries by.
    /// </summary>
    public static string GetCompartmentContentsName(string loadingCondition)
    {
        return $"Compartments1_{loadingCondition}";
    }

    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        var parameters = GetParameters(dataInfo);
        // The first parameter is the loading condition and the second is the name of a compartment
        // created earlier.
        var loadingCondition = parameters[0].Trim();
        var compartmentName = parameters[1].Trim();

        StringBuilder builder = new StringBuilder();

        // Content for an unknown compartment is silently skipped. Its later property lines then
        // either find no reference or throw.
        if (Translator.HydroModel.CompartmentNameToLoadCaseNumberDictionary.ContainsKey(compartmentName))
        {
            var compartmentContentsName = GetCompartmentContentsName(loadingCondition);
            if(!Translator.HydroModel.LoadingConditionNameToCompartmentContentNameDictionary.ContainsKey(loadingCondition))
            {
                builder.AppendLine($"{compartmentContentsName} = new CompartmentContents({loadingCondition}, \"{compartmentContentsName}\");");
                Translator.HydroModel.LoadingConditionNameToCompartmentContentNameDictionary.Add(loadingCondition, compartmentContentsName);
                // A new contents object comes with predefined entries. They are cleared so that
                // the running indices below match.
                builder.AppendLine($"{compartmentContentsName}.Contents.Clear();"); // clear predefined contents !
            }

            // The running count spans all loading conditions; the list index is per contents object.
            Translator.HydroModel.CompartmentContentIndex++;
            // Counts the stored references that begin with this contents object's prefix. For
            // example, with two contents already under condition A and one under B, a new content
            // under A gets index 2 and one under B gets index 1.
            var compartmentContentIndex = Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary.Values
                .Count(reference => reference.StartsWith($"{compartmentContentsName}.Contents["));
            // Only the first index recorded for a name is kept.
            if(!Translator.HydroModel.CompartmentContentToContentIndexDictionary.ContainsKey(conceptName))
            {
                Translator.HydroModel.CompartmentContentToContentIndexDictionary.Add(conceptName, compartmentContentIndex);
            }

            // The compartment's load case number is copied onto the content, and that number links
            // the content to its compartment.
            var compartmentNumber = Translator.HydroModel.CompartmentNameToLoadCaseNumberDictionary[compartmentName];
            // Add throws if the same content name appears twice.
            Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary.Add(conceptName, $"{compartmentContentsName}.Contents[{compartmentContentIndex}]");
            Translator.HydroModel.CompartmentContentNameToCompartmentNameDictionary.Add(conceptName, compartmentName);

            builder.AppendLine($"{compartmentContentsName}.Contents.Add(new CompartmentContent());");
            builder.AppendLine($"{compartmentContentsName}.Contents[{compartmentContentIndex}].LoadCaseNumber = {compartmentNumber};");
        }
        return builder.ToString();
    }

    private string TranslateProperty_setKidTag(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translation = new StringBuilder(); 
        // The tag is only echoed as a comment and has no other effect on the output.
        var kidTag = GetParameters(dataInfo)[0].Trim();
        translation.AppendLine($"// {conceptName}.setKidTag({kidTag});");
        // Despite its name, this holds the compartment's name. The indexer throws if the
        // constructor skipped this content because its compartment was unknown.
        var compartmentModelName = Translator.HydroModel.CompartmentContentNameToCompartmentNameDictionary[conceptName];
        var structureModelName = Translator.HydroModel.CompartmentNameToItsStructureModelDictionary[compartmentModelName];
        // UpdateCompartments is emitted once per compartment model, after the last content block
        // of the script whose compartment belongs to that model.
        var lastContentOfModel = Translator.ConceptBlocks.FindLast(cb => cb.ConceptType == ConceptType
            && Translator.HydroModel.CompartmentNameToItsStructureModelDictionary.GetValueOrDefault(GetParameters(new Constructor(cb.BlockLines[0]).ConstructorParameters)[1].Trim()) == structureModelName);
        // The search parses each block's first line as a constructor and maps its compartment
        // parameter to a structure model. An unknown compartment maps to null and never matches.
        // For contents c1 then c2 on the same model, only c2 emits the update. If no block
        // matches, the null result emits nothing.
        if(lastContentOfModel?.ConceptName == conceptName)
        {
            var modelName = StructureModel.GetCompartmentModelName(structureModelName);
        	translation.AppendLine($"// ***********************************************************");
	        translation.AppendLine($"// Update Compartments");
	        translation.AppendLine($"// ***********************************************************");
	        translation.AppendLine($"{modelName}.UpdateCompartments();");
        }
        return translation.ToString();
    }

    public string TranslateProperty_intactFluid(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder(); 
        if(Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary.ContainsKey(conceptName))
        {
            var loadingCondation = Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary[conceptName];
            // The filling value is written as given, without unit translation.
            builder.AppendLine($"{loadingCondation}.IntactFluid = {dataInfo};");
        }
        return builder.ToString();
    }
    
    public string TranslateProperty_damageFluid(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Nothing is emitted for this line. It is only reported as a limitation.
        AddLimitationInfo("CompartmentContent->damageFluid", "The water property specified for the location is always used as damaged fluid in the new version of HydroD.");
        return string.Empty;
    }

    public string TranslateProperty_fillingFraction(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder builder = new StringBuilder(); 
        if(Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary.ContainsKey(conceptName))
        {
            var loadingCondation = Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary[conceptName];
            builder.AppendLine($"{loadingCondation}.FillingFraction = {dataInfo};");
        }
        return builder.ToString();
    }

    public string TranslateProperty_flooded(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Indexer lookups throw if the flooded concept or the content is unknown. Flooded
        // constructors must come first.
        var isFlooded = Translator.HydroModel.FloodedDictionary[dataInfo];
        StringBuilder builder = new StringBuilder(); 
        var loadingCondation = Translator.HydroModel.CompartmentContentNameToHydroD5ReferenceDictionary[conceptName];
        // The literal true or false is written as is, whatever the flooded concept's name.
        if(isFlooded)
        {
            builder.AppendLine($"{loadingCondation}.IsDamaged = true;");
        } 
        else 
        {
            builder.AppendLine($"{loadingCondation}.IsDamaged = false;");
        }
        return builder.ToString();
    }
}
