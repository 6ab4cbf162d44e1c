/*
 * Turns a WaveHeightFunction constructor that holds one flat array into script that creates the
 * function on Water1. It then adds one item per period/height pair.
 */
using System;
using System.Text;
using OBBEBEX.One.Geometry;
using GALDALOR.Sesam.Commons;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WaveHeightFunction : H4ConceptBase
    {
        public WaveHeightFunction()
        {
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            //remove Array( from the beginning and ) from the end
            //then split by comma and remove empty entries
            string[] itemStrings = dataInfo.Replace("Array(", string.Empty)
                .Replace(")", string.Empty)
                .Split([","], StringSplitOptions.RemoveEmptyEntries);

            // The array holds all periods first and then all heights. An odd count cannot be
            // paired, so the constructor produces no output; an empty array yields a function with
            // no items.
            if (itemStrings is null || itemStrings.Length % 2 != 0)
                return string.Empty;

            StringBuilder sb = new ();
            Translator.Workspace.AppendCreateScripts_Water(sb);

            sb.AppendLine($@"{conceptName} = new WaveHeightFunction(Water1, ""{conceptName}"");");
            for (int i = 0; i < itemStrings.Length / 2; i++)
            {
                sb.AppendLine($@"{conceptName}.Items.Add(new WaveHeightFunctionItem());");
                sb.AppendLine($@"{conceptName}.Items[{i}].WavePeriod = {itemStrings[i]};");
                // Heights start halfway through the array: for Array(5, 10, 2, 3), item 0 pairs
                // period 5 with height 2, and item 1 pairs period 10 with height 3.
                sb.AppendLine($@"{conceptName}.Items[{i}].WaveHeight = {itemStrings[i + (itemStrings.Length / 2)]};");
            }

            return sb.ToString();
        }
    }
}
