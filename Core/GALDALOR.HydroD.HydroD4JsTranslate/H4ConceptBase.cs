/*
 * Base for translators of one concept type: each subclass maps line keys to functions that turn a
 * line's data into new script text. TranslateConceptBlock walks a block, finds each line's key and
 * concatenates the outputs. The base registers the constructor line under the subclass's own type
 * name, and a finalize step under that name plus "_finalize"; subclasses add property and method
 * keys. Helpers write limitation and not-supported notes into the shared workspace dictionaries
 * and emit element model scripts.
 */
using System.Text;
using GALDALOR.HydroD.HydroModeling;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

public abstract class H4ConceptBase
{
    /// <summary>
    /// Translator arguments are the concept name, the line data, the cleaned script path and the
    /// workspace folder. Adding an existing key throws, so each key can be registered once.
    /// </summary>
    protected Dictionary<string, Func<string, string, string, string, string>> LineTranslators = [];

    protected H4ConceptBase()
    {
        LineTranslators.Add(ConceptType, TranslateConstructor);
        LineTranslators.Add(FinalizeKey, FinalizeTranslation);
    }

    /// <summary>
    /// Uses the runtime class name, so constructor lines reach TranslateConstructor only when their
    /// type equals the subclass's class name.
    /// </summary>
    public string ConceptType => GetType().Name;
    string FinalizeKey => ConceptType + "_finalize";

    public abstract string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath);

    public virtual string FinalizeTranslation(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        return string.Empty;
    }

    public static string GetElementModelName(string conceptName) => "ElementModel_" + conceptName;
    public static string GetCombinedElementModelName(string conceptName) => "CombinedElementModel_" + conceptName;

    public static string TranslatePercentage(string percentage)
    {
        var success = double.TryParse(percentage,
            System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
            out var numeric);

        // For example, "25" gives "new Fraction(0.25)", and text that does not parse gives "new
        // Fraction(0)".
        return success ? $"new Fraction({(numeric / 100).ToString(System.Globalization.CultureInfo.InvariantCulture)})" : "new Fraction(0)";
    }
    
    public string TranslateConceptBlock(ConceptBlock block, string cleanJsFilePath, string workspaceFolderPath)
    {
        var scriptBuilder = new StringBuilder();
        var conceptName = block.ConceptName;

        scriptBuilder.AppendLine(ConceptBlock.Separator);
        scriptBuilder.AppendLine("// " + ConceptType + " - " + conceptName);

        for (var i = 0; i < block.BlockLines.Count; i++)
        {
            var line = block.BlockLines[i].Trim();

            if (line.StartsWith("//"))
            {
                continue;
            }

            // Patterns are tried in the order constructor, method, property; method goes before
            // property because a call such as "W.Set(a = 1);" also fits the property pattern.
            var constructor = new Constructor(line);
            var method = new Method(conceptName, line);
            var property = new Property(conceptName, line);

            var key = string.Empty;
            var dataInfo = string.Empty;

            if (constructor.IsValid)
            {
                key = constructor.ConceptType;
                dataInfo = constructor.ConstructorParameters;
            }
            else if (method.IsValid)
            {
                key = method.MethodName;
                dataInfo = method.MethodParameters;
            }
            else if (property.IsValid)
            {
                key = property.PropertyName;
                dataInfo = property.PropertyValue;
            }

            // A line with no matching pattern, no registered key or empty translator output is
            // kept in the output as a "//" comment.
            if (!string.IsNullOrEmpty(key) && LineTranslators.ContainsKey(key))
            {
                var script = LineTranslators[key].Invoke(conceptName, dataInfo, cleanJsFilePath, workspaceFolderPath);

                if (!string.IsNullOrEmpty(script))
                {
                    scriptBuilder.Append(script);
                }
                else
                {
                    scriptBuilder.AppendLine("// " + line);
                }
            }
            else
            {
                scriptBuilder.AppendLine("// " + line);
            }
        }

        // Runs once after all lines, with empty data; the base version returns an empty string,
        // which adds nothing.
        var finalizeScript =
            LineTranslators[FinalizeKey].Invoke(conceptName, string.Empty, cleanJsFilePath, workspaceFolderPath);
        if (!string.IsNullOrEmpty(finalizeScript))
        {
            scriptBuilder.Append(finalizeScript);
        }

        return scriptBuilder.ToString();
    }

    protected void AddLimitationInfo(string key, string info)
    {
        // Overwrites any earlier note for the key; the key is padded to 72 characters so that the
        // notes line up in a column.
        Translator.Workspace.FeaturesWithLimitation[key] = key.PadRight(72) + info;
    }

    protected void AppendLimitationInfo(string key, string info)
    {
        if (Translator.Workspace.FeaturesWithLimitation.TryGetValue(key, out var existingValue))
        {
            // Further notes go on new lines, indented by 72 spaces under the first one.
            var appendedValue = existingValue + Environment.NewLine + string.Empty.PadRight(72) + info;
            Translator.Workspace.FeaturesWithLimitation[key] = appendedValue;
        }
        else
        {
            AddLimitationInfo(key, info);
        }
    }

    protected void AddNotSupportedInfo(string key, string info)
    {
        if (string.IsNullOrEmpty(info))
        {
            // With no info only the key is stored; otherwise the note uses the same 72-column
            // layout as limitation notes.
            Translator.Workspace.FeaturesNotSupported[key] = key;
        }
        else
        {
            Translator.Workspace.FeaturesNotSupported[key] = key.PadRight(72) + info;
        }
    }

    /// <summary>
    /// Splits on commas without trimming, so "a, b,,c" gives "a", " b" and "c".
    /// </summary>
    protected string[] GetParameters(string dataInfo) => dataInfo.Split([","], StringSplitOptions.RemoveEmptyEntries);

    protected string TranslateToElementModelConstructor(StringBuilder sb, string conceptName,
        string elementModelType,
        string file, string cleanJsFilePath, string workspaceFolderPath)
    {
        var elementModelName = GetElementModelName(conceptName);
        // The slice drops the first and last character, so file must be at least two characters
        // long; for example, "\"hull.fem\"" becomes hull.fem.
        var elementModelFilePath =
            Translator.GetTranslatedFilePath(file[1..(file.Length - 1)], cleanJsFilePath, workspaceFolderPath);

        sb.AppendLine($"Models = Reference(\"/Workspace/Models\");");
        sb.AppendLine($"{elementModelName} = new ElementModel(Models, \"{elementModelName}\");");

        switch (elementModelType)
        {
            case "ElementEnumsFEMFile":
                sb.AppendLine($"{elementModelName}.FileName = \"{elementModelFilePath}\";");
                break;
            case "ElementEnumsGDFFile":
            case "ElementEnumsFDFFile":
                sb.AppendLine($"{elementModelName}.SourceType = ElementModelSourceType.{ElementModelSourceType.OtherFormat};");
                sb.AppendLine($"{elementModelName}.OtherFormatFileName = \"{elementModelFilePath}\";");
                break;
            // Other source types get only a not-supported note and no file line, although the
            // model and its units are still written.
            default:
                AddNotSupportedInfo("ElementModel.SourceType", $"HydroD no longer supports this type of ElementModel: {elementModelType}");
                break;
        }

        Translator.Workspace.AppendElementModelUnits(sb, elementModelName);
        sb.AppendLine($"// ");

        return elementModelName;
    }

    public static string AppendCombinedElementModelCreateScripts(StringBuilder sb, string conceptName, string elementModel,
        string translation)
    {
        var combinedElementModelName = GetCombinedElementModelName(conceptName);

        sb.AppendLine($"Models = Reference(\"/Workspace/Models\");");
        sb.AppendLine($"{combinedElementModelName} = new CombinedElementModel(Models, \"{combinedElementModelName}\");");
        // Every call writes the fixed superelement number 10 and reuses the variable name
        // ModelTranslation1.
        sb.AppendLine($"{combinedElementModelName}.TopLevelSuperElementNumber = 10;");
        sb.AppendLine($"ModelTranslation1 = new ModelTranslation({combinedElementModelName}, \"ModelTranslation1\");");
        sb.AppendLine($"ModelTranslation1.ElementModel = {elementModel};");
        sb.AppendLine($"ModelTranslation1.Translation = {translation};");
        sb.AppendLine($"// ");

        return combinedElementModelName;
    }

    protected static Tuple<double, string> GetValueUnit(string parameter)
    {
        // For example, "2.5 m" gives (2.5, "m"). Any other token count gives (0, ""), and an
        // unparsable number gives 0 with the unit kept.
        var parts = parameter.Split([" "], StringSplitOptions.RemoveEmptyEntries);

        if (parts.Length != 2)
        {
            return new(0, string.Empty);
        }

        var value = parts[1].Trim();

        double.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var numeric);

        return new(numeric, value);
    }

    protected void AddPropertyTranslation(string oldPropertyName, string newPropertyName, Func<string, string>? valueFunc = null, Func<string, string>? nameFunc = null)
    {
        // Registers under the old name; nameFunc may replace the concept name and valueFunc the
        // value. For example, mapping "Height" to "WaveHeight" turns "W.Height = 2 m;" into
        // "W.WaveHeight = 2 m;".
        LineTranslators.Add(oldPropertyName, (conceptName, value, _, _) =>
        {
            var name = nameFunc?.Invoke(conceptName) ?? conceptName;
            var val = valueFunc?.Invoke(value) ?? value; 
            return Translator.TranslationBuilder.GetTranslatedPropertyLine(newPropertyName, name, val);
        });
    }
}
