/*
 * Turns the script lines of a mass model into new-format statements and records per-name state in
 * the shared workspace. The constructor reads the loading condition name and the mass
 * specification, then stores the mass model against both. The coordinate system and internal
 * dynamics handlers later read those two entries, so the constructor must have run for a name
 * before its setters. Most setters emit one or three assignment lines, while addTankMass and
 * internalDynamics emit nothing and only report or store a value. The three matrix term setters
 * share one helper that shifts the old indexes to the new ones.
 */
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ElementModel;
using System;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    /// <summary>
    /// Translates a mass model; it relies on the loading condition named in its first argument
    /// having been translated already.
    /// </summary>
    public class MassModel : H4ConceptBase
    {
        /// <summary>
        /// Keys are the script method names dispatched to the handlers; setTranslationalTerm,
        /// setCoupledTerm and setRotationalTerm all end in the same matrix helper.
        /// </summary>
        public MassModel() : base()
        {
            LineTranslators.Add("setCOG", TranslateMethod_setCOG);
            LineTranslators.Add("setRadiusGyration", TranslateMethod_setRadiusGyration);
            LineTranslators.Add("setSpecificProductInertia", TranslateMethod_setSpecificProductInertia);
            LineTranslators.Add("setModelTranslation", TranslateMethod_setModelTranslation);
            LineTranslators.Add("setTotalMass", TranslateMethod_setTotalMass);
            LineTranslators.Add("setUserMassCoordinateSystem", TranslateMethod_setUserMassCoordinateSystem);
            LineTranslators.Add("setTranslationalTerm", TranslateMethod_setTranslationalTerm);
            LineTranslators.Add("setCoupledTerm", TranslateMethod_setCoupledTerm);
            LineTranslators.Add("setRotationalTerm", TranslateMethod_setRotationalTerm);
            LineTranslators.Add("addTankMass", TranslateMethod_addTankMass);
            LineTranslators.Add("internalDynamics", TranslateMethod_internalDynamics);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Arguments are the loading condition name, the mass specification and, for
            // ElementEnumsFEMFile only, the element model name.
            string[] parameters = GetParameters(dataInfo);

            StringBuilder sb = new StringBuilder();

            // Fewer than two arguments make the array indexing throw IndexOutOfRangeException
            // before anything is recorded.
            string hydroModelName = parameters[0].Trim();
            string massSpecification = parameters[1].Trim();

            // Stays empty unless the element model branch runs, and it is only written out when
            // that branch has set the flag.
            string femFilePath = string.Empty;

            bool isMassSpecificationFromElementModel = false;
            // string.Equals is ordinal and case-sensitive, so a specification that differs only in
            // case takes none of the branches.
            if (massSpecification.Equals("ElementEnumsFEMFile"))
            {
                isMassSpecificationFromElementModel = true;

                // The third argument is read only for this specification, so other mass models may
                // pass two arguments.
                string elementModelName = parameters[2].Trim();

                // Must run before the rest of the output, since it appends the element model
                // constructor to sb first.
                femFilePath = TranslateToElementModelConstructor(sb, conceptName, massSpecification, elementModelName, cleanJsFilePath, workspaceFolderPath);
            }

            // The first argument is a loading condition name, even though the variable is called
            // hydroModelName.
            Translator.Workspace.MassModelToLoadingConditionDict[conceptName] = hydroModelName;
            // Throws KeyNotFoundException when the loading condition has not been translated yet.
            string hydroModelNameRef = Translator.Workspace.LoadingConditionToHydroModelDictionary[hydroModelName];
            // Example: for loading condition "LC1" on hydro model "HM" this emits LC1 =
            // Reference("/Workspace/HydroModels/HM/LC1").
            sb.AppendLine(string.Format("{0} = Reference(\"/Workspace/HydroModels/{1}/{0}\");", hydroModelName, hydroModelNameRef));
            // The new mass model takes the loading condition variable defined on the previous
            // line, so that Reference line must be emitted first.
            sb.AppendLine($"{conceptName} = new MassModel({hydroModelName}, \"{conceptName}\");");

            // Add throws when the same mass model name appears twice.
            Translator.Workspace.MassModelToMassCoordinateSystemDictionary.Add(conceptName, massSpecification);
            // A specification that matches none of these five values emits no type line and adds
            // no not-supported entry.
            if (massSpecification.Equals("ElementEnumsFEMFile"))
            {
                sb.AppendLine($"{conceptName}.MassModelType = MassModelType.FromElementModel;");
            }
            else if (massSpecification.Equals("MassModelSpecified"))
            {
                sb.AppendLine($"{conceptName}.MassModelType = MassModelType.UserSpecified;");
            }
            else if (massSpecification.Equals("MassModelMatrix"))
            {
                sb.AppendLine($"{conceptName}.MassModelType = MassModelType.MassMatrixTable;");
            }
            else if (massSpecification.Equals("MassModelMorison"))
            {
                // Unsupported types set no MassModelType, so the new default of user-specified
                // applies with no mass data.
                AddNotSupportedInfo("MassModel->setMassModelType = MassModelMorison",
                 "Mass model is set to \"User specified\", but without any mass information");

                // Written into the output as a script comment, so the generated script still runs.
                sb.AppendLine("// Mass model defined by the Morison model has not been supported yet.");
            }
            else if (massSpecification.Equals("ElementEnumsMassFile"))
            {
                AddNotSupportedInfo("MassModel->setFileType = ElementEnumsMassFile",
                 "Mass model is set to \"User specified\", but without any mass information");

                sb.AppendLine("// Mass model defined by the Wasim mass file has not been supported yet.");
            }

            // The element model is assigned after MassModelType, so the type line precedes it in
            // the output.
            if (isMassSpecificationFromElementModel)
            {
                sb.AppendLine($"{conceptName}.ElementModel = {femFilePath};");
            }

            return sb.ToString();
        }

        public string TranslateMethod_setModelTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // Turns "Vector3d(1,2,3)" into "Direction3D(1,2,3)", to which "new " is prefixed
            // below.
            string cotText = dataInfo.Replace("Vector3d", "Direction3D");

            // Example: "Vector3d(0,0,5)" for "MM" gives "MM.Translation = new
            // Direction3D(0,0,5);".
            sb.AppendLine($"{conceptName}.Translation = new {cotText};");

            return sb.ToString();
        }

        public string TranslateMethod_setUserMassCoordinateSystem(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // Matrix-table models use one coordinate system property; all other models set mass
            // and inertia systems separately.
            bool isMassMatrixTable = Translator.Workspace.MassModelToMassCoordinateSystemDictionary.ContainsKey(conceptName) &&
                        Translator.Workspace.MassModelToMassCoordinateSystemDictionary[conceptName].Equals("MassModelMatrix");

            // Global and Input honour the matrix-table flag, but COG-centred and Mixed always
            // write the separate mass and inertia systems. Any other value returns an empty
            // string.
            if (dataInfo.Equals("GlobalCoordinateSystem"))
            {
                // The flag is false for a mass model whose constructor has not run, because of the
                // ContainsKey check, so such models use the separate-systems form.
                if (isMassMatrixTable)
                {
                    sb.AppendLine($"{conceptName}.UserSpecifiedMassMatrixTableCoordinateSystemType = MassModelMassMatrixTableCoordinateSystemType.Global;");
                }
                else
                {
                    sb.AppendLine($"{conceptName}.UserSpecifiedMassCoordinateSystemType = MassModelMassCoordinateSystemType.Global;");
                    sb.AppendLine($"{conceptName}.UserSpecifiedInertiaCoordinateSystemType = MassModelInertiaCoordinateSystemType.Global;");
                }
            }
            else if (dataInfo.Equals("InputCoordinateSystem"))
            {
                if (isMassMatrixTable)
                {
                    sb.AppendLine($"{conceptName}.UserSpecifiedMassMatrixTableCoordinateSystemType = MassModelMassMatrixTableCoordinateSystemType.Input;");
                }
                else
                {
                    sb.AppendLine($"{conceptName}.UserSpecifiedMassCoordinateSystemType = MassModelMassCoordinateSystemType.Input;");
                    sb.AppendLine($"{conceptName}.UserSpecifiedInertiaCoordinateSystemType = MassModelInertiaCoordinateSystemType.Input;");
                }
            }
            else if (dataInfo.Equals("COGCenteredCoordinateSystem"))
            {
                // COG-centred keeps the mass system on Input and moves only the inertia system to
                // CogCentered.
                sb.AppendLine($"{conceptName}.UserSpecifiedMassCoordinateSystemType = MassModelMassCoordinateSystemType.Input;");
                sb.AppendLine($"{conceptName}.UserSpecifiedInertiaCoordinateSystemType = MassModelInertiaCoordinateSystemType.CogCentered;");
            }
            else if (dataInfo.Equals("MixedCoordinateSystem"))
            {
                // Mixed pairs an Input mass system with a Global inertia system.
                sb.AppendLine($"{conceptName}.UserSpecifiedMassCoordinateSystemType = MassModelMassCoordinateSystemType.Input;");
                sb.AppendLine($"{conceptName}.UserSpecifiedInertiaCoordinateSystemType = MassModelInertiaCoordinateSystemType.Global;");
            }

            return sb.ToString();
        }

        public string TranslateMethod_setTotalMass(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();

            // The whole argument goes through unit conversion, so a value written with a unit is
            // converted before it is assigned.
            dataInfo = UnitTranslator.Translate(dataInfo);

            sb.AppendLine($"{conceptName}.UserSpecifiedMass = {dataInfo};");

            return sb.ToString();
        }

        public string TranslateMethod_addTankMass(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only the exact text "false" is reported, since "true" matches the new behaviour.
            if (dataInfo.Equals("false"))
            {
                AddNotSupportedInfo("MassModel->addTankMass = false",
                "Mass of compartment content is always included in new version of HydroD");
            }
            // Returning an empty string adds no line to the output for this call.
            return string.Empty;
        }

        public string TranslateMethod_internalDynamics(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            string temp = string.Empty;
            // The value is stored against the mass model's loading condition; if the mass model is
            // unknown it is quietly ignored.
            if (Translator.Workspace.MassModelToLoadingConditionDict.TryGetValue(conceptName, out temp))
            {
                // Any value other than exactly "true" stores false, and a later call for the same
                // loading condition overwrites the earlier one.
                Translator.Workspace.LoadingConditionToTankDynamicsDict[temp] = dataInfo.Equals("true");
            }
            return string.Empty;
        }

        public string TranslateMethod_setCOG(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // The three parsed coordinates are written as they are, one centre of gravity
            // component per line.
            var (x, y, z) = PointTranslator.Parse(dataInfo);

            sb.AppendLine($"{conceptName}.UserSpecifiedCenterOfGravityX = {x};");
            sb.AppendLine($"{conceptName}.UserSpecifiedCenterOfGravityY = {y};");
            sb.AppendLine($"{conceptName}.UserSpecifiedCenterOfGravityZ = {z};");

            return sb.ToString();
        }

        public string TranslateMethod_setRadiusGyration(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // Strips the Vector3d wrapper so "Vector3d(1,2,3)" splits into three radii.
            dataInfo = dataInfo.Replace("Vector3d(", string.Empty);
            // Removing every ")" also strips closing brackets inside the values, e.g.
            // "Vector3d(1,2,3)" becomes "1,2,3".
            dataInfo = dataInfo.Replace(")", string.Empty);
            // Fewer than three comma-separated values make the indexing below throw.
            string[] parameters = GetParameters(dataInfo);

            string radiusX = parameters[0].Trim();
            string radiusY = parameters[1].Trim();
            string radiusZ = parameters[2].Trim();

            sb.AppendLine($"{conceptName}.UserSpecifiedRadiusOfGyrationX = {radiusX};");
            sb.AppendLine($"{conceptName}.UserSpecifiedRadiusOfGyrationY = {radiusY};");
            sb.AppendLine($"{conceptName}.UserSpecifiedRadiusOfGyrationZ = {radiusZ};");

            return sb.ToString();
        }

        public string TranslateMethod_setSpecificProductInertia(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            StringBuilder sb = new StringBuilder();

            // The three values are XY, XZ and YZ products of inertia, despite the radius variable
            // names.
            string[] parameters = GetParameters(dataInfo);

            string radiusX = parameters[0].Trim();
            string radiusY = parameters[1].Trim();
            string radiusZ = parameters[2].Trim();

            sb.AppendLine($"{conceptName}.UserSpecifiedSpecificProductOfInertiaXY = {radiusX};");
            sb.AppendLine($"{conceptName}.UserSpecifiedSpecificProductOfInertiaXZ = {radiusY};");
            sb.AppendLine($"{conceptName}.UserSpecifiedSpecificProductOfInertiaYZ = {radiusZ};");

            return sb.ToString();
        }

        /// <summary>
        /// The old tool indexes the matrix from 1 and the new one from 0, e.g. (1, 6, v) becomes
        /// MassMatrixTable[0,5] = v. A non-integer index throws FormatException.
        /// </summary>
        private string TranslateMassMatrixConponent(string conceptName, string dataInfo)
        {
            // Example: dataInfo "2, 3, 4.5" gives rowNo 2 and colNo 3, which are emitted as
            // MassMatrixTable[1,2] = 4.5.
            StringBuilder sb = new StringBuilder();

            // Units are converted before splitting, so the value argument can carry a unit.
            dataInfo = UnitTranslator.Translate(dataInfo);

            // The first two parts must be plain integers after unit conversion, or int.Parse
            // throws.
            string[] parameters = GetParameters(dataInfo);

            string rowNumber = parameters[0].Trim();
            string columnNumber = parameters[1].Trim();
            string value = parameters[2].Trim();

            int rowNo = int.Parse(rowNumber);
            int colNo = int.Parse(columnNumber);

            // Each call sets one cell, so a full matrix needs one script line per non-zero term.
            sb.AppendLine($"{conceptName}.MassMatrixTable[{rowNo - 1},{colNo - 1}] = {value};");

            return sb.ToString();
        }

        /// <summary>
        /// All three term kinds share one helper, so only the row and column in the arguments
        /// decide where the value lands.
        /// </summary>
        public string TranslateMethod_setTranslationalTerm(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return TranslateMassMatrixConponent(conceptName, dataInfo);
        }

        public string TranslateMethod_setCoupledTerm(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return TranslateMassMatrixConponent(conceptName, dataInfo);
        }

        public string TranslateMethod_setRotationalTerm(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return TranslateMassMatrixConponent(conceptName, dataInfo);
        }
    }
}
