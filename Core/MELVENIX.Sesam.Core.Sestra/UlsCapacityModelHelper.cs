using MELVENIX.Sesam.Sif.Json;
using System.Text.Json;

namespace MELVENIX.Sesam.Core.Sestra
{
    /// <summary>
    /// Loads JSON capacity models after schema validation and collects the element ids they
    /// reference.
    /// </summary>
    public static class UlsCapacityModelHelper
    {
        /// <summary>
        /// Returns a null model with a message on failure; the message is empty only when loading
        /// succeeds.
        /// </summary>
        public static (EntSGCMn, string) LoadUlsCapacityModel(string capacityModelFilePath)
        {
            string errorMessage = string.Empty;
            EntSGCMn? capactyModel = null;

            // Despite its name this holds the file name, which Validate takes separately from the
            // folder.
            string directoryName = Path.GetFileName(capacityModelFilePath);
            string rootPath = Path.GetDirectoryName(capacityModelFilePath);
            try
            {
                // Validation runs before deserializing so a schema error reports the validator
                // message instead of a raw JSON exception.
                ValidatorJson.Validate<EntSGCMn>(rootPath, directoryName);
            }
            catch
            {
                // A text file next to the model with the same name plus .txt is read as the
                // validation report when it exists.
                string capacityModelErrorFile = capacityModelFilePath + ".txt";
                errorMessage = File.Exists(capacityModelErrorFile) ? File.ReadAllText(capacityModelErrorFile) : capacityModelFilePath + " does not contain a valid buckling capacity model.";
                return (null, errorMessage);
            }

            try
            {
                capactyModel = JsonSerializer.Deserialize<EntSGCMn>(File.ReadAllText(capacityModelFilePath));
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the model stays null.
                errorMessage = $"Unable to load the buckling capacity model from {capacityModelFilePath}. Error: {ex.Message}.";
            }

            return (capactyModel, errorMessage);
        }

        /// <summary>
        /// Same validate-then-deserialize sequence as LoadUlsCapacityModel, for a file holding
        /// several buckling models.
        /// </summary>
        public static (SifBucklingModel, string) LoadBucklingModel(string capacityModelFilePath)
        {
            string errorMessage = string.Empty;
            SifBucklingModel capactyModel = null;
            string directoryName = Path.GetFileName(capacityModelFilePath);
            string rootPath = Path.GetDirectoryName(capacityModelFilePath);
            try
            {
                ValidatorJson.Validate<SifBucklingModel>(rootPath, directoryName);
            }
            catch
            {
                string capacityModelErrorFile = capacityModelFilePath + ".txt";
                errorMessage = File.Exists(capacityModelErrorFile) ? File.ReadAllText(capacityModelErrorFile) : capacityModelFilePath + " does not contain a valid buckling capacity model.";
                return (null, errorMessage);
            }

            try
            {
                capactyModel = JsonSerializer.Deserialize<SifBucklingModel>(File.ReadAllText(capacityModelFilePath));
            }
            catch (Exception ex)
            {
                errorMessage = $"Unable to load the buckling capacity model from {capacityModelFilePath}. Error: {ex.Message}.";
            }

            return (capactyModel, errorMessage);
        }

        /// <summary>
        /// Gets the Sestra model file reconstruction panel model related elements.
        /// </summary>
        /// <param name="capacityModel">ULS capacity model used for Sestra element introduction.</param>
        /// <returns>Model element Ids.</returns>
        public static int[] GetExternalElements(this EntSGCMn capacityModel)
        {
            // Element ids shared between stiffeners and plates, or repeated within them, appear
            // once in the result.
            return capacityModel.Stiffeners.SelectMany(s => s.FiniteElements).Union(capacityModel.Plates.SelectMany(p => p.FiniteElements)).Distinct().ToArray();
        }

        /// <summary>
        /// Gets the Sestra model file reconstruction panel model related elements.
        /// </summary>
        /// <param name="capacityModel">ULS capacity model used for Sestra element introduction.</param>
        /// <returns>Model element Ids.</returns>
        public static int[] GetExternalElements(this SifBucklingModel capacityModel)
        {
            // Collects ids over all contained models, removing duplicates that several models
            // share.
            return capacityModel.BucklingModels.SelectMany(bm => GetExternalElements(bm)).Distinct().ToArray();
        }

        /// <summary>
        /// Enumerates over panel elements mapping
        /// </summary>
        /// <param name="bm">The buckling model.</param>
        /// <returns>A tuple containing the ULS model, stiffener, and a list of elements associated with the panel.</returns>
        public static IEnumerable<(EntSGCMn uls, EntStiffener stiffener, List<int> panelElements)> GetPanelElementMapping(this SifBucklingModel bm)
        {
            // Yields lazily, one entry per stiffener, so plate elements are never included.
            foreach (var uls in bm.BucklingModels)
            {
                foreach (var stiffener in uls.Stiffeners)
                {
                    // The element list is the stiffener's own instance, so changing it changes the
                    // model.
                    yield return (uls, stiffener, stiffener.FiniteElements);
                }
            }
        }

        /// <summary>
        /// Gets the name of the EnuSGCMn from the model type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static string GetEntSGCMnStringRepresentation(EntCapacityModelType type)
        {
            return type.ToString();
        }

        /// <summary>
        /// Gets the string representation of the reinforcement part of the EnuSGCMn model.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static string GetEntSGCMnReinforcementStringRepresentation(EntCapacityModelType type)
        {
            // Maps the capacity model type to the reinforcement kind; any other type throws.
            switch (type)
            {
                case EntCapacityModelType.SCM1:
                case EntCapacityModelType.SCM2:
                case EntCapacityModelType.SCM3:
                case EntCapacityModelType.SCM4:
                    return "stiffener";
                case EntCapacityModelType.GCM1:
                case EntCapacityModelType.GCM2:
                case EntCapacityModelType.GCM3:
                case EntCapacityModelType.GCM4:
                    return "girder";
                default:
                    throw new Exception($"Invalid capacity model.");
            }
        }
    }
}
