/*
 * Translates a permeability constructor into script that creates two concepts: the Permeability
 * under Permeabilities1 and a paired StructureReduction under StructureReductions1. The paired
 * concept's name comes from GetStructureReductionName, which is public so the same name can be
 * rebuilt outside this class.
 */
using System.Text;
using String=System.String;
using System;
using System.Globalization;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{    
    /// <summary>
    /// Each permeability p also produces a StructureReduction with value 1 − p; for example 0.85
    /// gives 0.15.
    /// </summary>
    public class Permeability : H4ConceptBase
    {
        /// <summary>
        /// The prefix is fixed, so permeability P1 pairs with StructureReduction_P1.
        /// </summary>
        public static string GetStructureReductionName(string conceptName)
        {
            return "StructureReduction_" + conceptName;
        }

        public override string TranslateConstructor(string conceptName, String dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            string[] parameters = GetParameters(dataInfo);
            // The second constructor argument is the permeability value; it must be plain
            // invariant-culture decimal text.
            string permeabilityValue = parameters[1].Trim();

            // Decimal keeps 1 − 0.85 exactly 0.15, where double arithmetic could leave a long
            // binary remainder. Text with a unit word or an exponent throws here.
            decimal dec = Decimal.Parse(permeabilityValue, CultureInfo.InvariantCulture);
            string structureReductionValue = (Decimal.One - dec).ToString(CultureInfo.InvariantCulture);

            sb.AppendLine("Permeabilities1 = Reference(\"/Workspace/Properties/Permeabilities1\");");
            sb.AppendLine($"{conceptName} = new Permeability(Permeabilities1, \"{conceptName}\");");
            // The permeability is written as its original text, while the reduction below uses the
            // recomputed invariant-culture string.
            sb.AppendLine($"{conceptName}.Value = new Fraction({permeabilityValue});");
            sb.AppendLine("StructureReductions1 = Reference(\"/Workspace/Properties/StructureReductions1\");");
            sb.AppendLine($"{GetStructureReductionName(conceptName)} = new StructureReduction(StructureReductions1, \"{GetStructureReductionName(conceptName)}\");");
            sb.AppendLine($"{GetStructureReductionName(conceptName)}.Value = new Fraction({structureReductionValue});");
      
            return sb.ToString();
        }

        public Permeability() {}
    }
}
