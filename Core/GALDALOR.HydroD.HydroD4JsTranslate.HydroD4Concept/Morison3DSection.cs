/*
 * Translates Morison 3D section script objects into Morison3DProperty concepts in the Properties
 * container. The constructor translation is delegated to the translation builder. The radius and
 * the six drag and added-mass coefficients are registered through AddPropertyTranslation. The
 * force and mass calls produce no script text: disabled forces are recorded as unsupported, and
 * the mass is stored in the workspace by concept name.
 */
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ElementModel;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class Morison3DSection : H4ConceptBase
    {
        public Morison3DSection() : base()
        {
            LineTranslators.Add("useBuoyancyForce", TranslateMethod_useBuoyancyForce);
            LineTranslators.Add("useDynamicForce", TranslateMethod_useDynamicForce);
            LineTranslators.Add("setMass", TranslateMethod_setMass);

            // Only the radius gets a value function, which appends a metre unit, so 0.5 becomes
            // "0.5 m". The six coefficient setters pass null for both trailing arguments.
            AddPropertyTranslation("setRadius", "Radius", (string value) => { return value + " m"; }, null);
            AddPropertyTranslation("setDragCoefficientX", "Cdx", null, null);
            AddPropertyTranslation("setDragCoefficientY", "Cdy", null, null);
            AddPropertyTranslation("setDragCoefficientZ", "Cdz", null, null);
            AddPropertyTranslation("setAddedMassCoefficientX", "Cax", null, null);
            AddPropertyTranslation("setAddedMassCoefficientY", "Cay", null, null);
            AddPropertyTranslation("setAddedMassCoefficientZ", "Caz", null, null);
        }

        // ConceptName is the name of the variable in the current js file, not the name of the container
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return Translator.TranslationBuilder.GetContainerAndConceptTranslation("Morison3DProperty", conceptName, "Properties");
        }

        private string TranslateMethod_useBuoyancyForce(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only an exact "false" is recorded as unsupported; any other value is ignored, and no
            // line is emitted either way.
            if (dataInfo.Equals("false"))
            {
                AddNotSupportedInfo("Morison3DSection->useBuoyancyForce(false)", "Excluding buoyancy force is not supported in HydroD. A Morison 3D element can either have all the forces or only the drag force");
            }
            return string.Empty;
        }

        private string TranslateMethod_useDynamicForce(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (dataInfo.Equals("false"))
            {
                AddNotSupportedInfo("Morison3DSection->useDynamicForce(false)", "Excluding hydrodynamic force is not supported in HydroD. A Morison 3D element can either have all the forces or only the drag force");
            }
            return string.Empty;
        }

        private string TranslateMethod_setMass(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Nothing is emitted. The mass text is kept exactly as given, and a later setMass on
            // the same concept replaces the earlier value.
            Translator.Workspace.Morison3DSectionSetMassDict[conceptName] = dataInfo;
            return string.Empty;
        }
    }
}
