/*
 * Builds a beam-and-node structure model from a project file and, optionally, a load file, and can
 * serialize it to XML. ReadStructureFile drives the work: it turns element records into beams,
 * local coordinate records into numbered nodes, and reads time-step results only when a load file
 * path is set. Each beam combines per-element tuples (node pairs, wall thicknesses, diameters,
 * orientation, optional offsets and optional .EF reference points) with a material looked up by
 * name. The material list comes from the settings or, when those hold none, from the project file.
 * Material strings are parsed with the invariant culture and rounded to four decimals, and
 * Poisson's ratio and shear modulus are derived from each other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using StructureWithResults;
using MELVENIX.Sesam.Wind.Bladed.LoadFileConverter;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.Bladed.Reader
{
    public class BladedDataReader
    {
        /// <summary>
        /// Shared by every read method; the constructor may change its Materials list, and that
        /// change is seen by the caller because the same object is kept.
        /// </summary>
        private readonly BladedDataReaderSettings settings;

        /// <summary>
        /// The logger is keyed on this class's type, found through reflection.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        #region constructors

        public BladedDataReader(BladedDataReaderSettings settings)
        {
            this.settings = settings;
            // Makes Materials non-null, so later code only needs to test for an empty list; an
            // empty list still makes the beam reader fall back to materials from the project file.
            this.settings.Materials ??= new List<StructureWithResults.StructureWithResultsBeamMaterial>();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Reads a full Bladed structure.
        /// 
        /// Reads a .$PJ file and outputs data in an xml file določenem prek poti outputXml.
        /// </summary>
        /// <param name="outputXml">Путь к xml датотеки в която ще бъде запазена структурата.</param>
        /// Returns true ако декодирането и запазването на структурата се завърши успешно.
        public bool ConvertToXml(string outputXml)
        {
            try
            {
                // Beams, nodes and results are read before serialization, so a failure while
                // reading is caught here as well.
                return StructureWithResults.Serializer.SerializeStructure(ReadStructureFile(), outputXml);
            }
            catch (Exception ex)
            {
                Log.Error("Exception in:ConvertToXml => ", ex);
                // Unlike ReadStructureFile, which logs and rethrows, this returns false, so
                // callers only see success or failure.
                return false;
            }
        }

        /// <summary>
        /// Обработва данните в подадените файлове.
        /// </summary>
        /// <returns>Обект който съдържа трите обекта node, beam, results.</returns>
        public StructureWithResults.StructureWithResults ReadStructureFile()
        {
            try
            {
                // Beams are read before nodes; either call throws on bad input, and that stops the
                // whole read.
                var beams = ConvertBladedElementsToBeams();
                var bladedNodes = ConvertBladedNodesToXml();
                
                var results = new StructureWithResultsResults();
                
                // The load file is optional; without it the model carries an empty results object
                // instead of null.
                if (!string.IsNullOrEmpty(settings.BladedLoadFile))
                {
                    results = new BladedFile(settings.BladedLoadFile, settings.BladedProjectFile)
                        .GetLoadDataResultsTimeStepFromBladedLoadFile();
                }
                
                return new StructureWithResults.StructureWithResults
                {
                    Node = bladedNodes, 
                    Beam = beams, 
                    Results = results
                };
            }
            catch (Exception ex)
            {
                Log.Error("Exception in:ReadStructureFile => ", ex);
                throw;
            }
        }

        /// <summary>
        /// Чете Bladed Project Files и конвертира ТЦ LOCAL в стандартни Node модел.
        /// </summary>
        /// Връща ТЦ LOCAL като Node модели.
        public StructureWithResults.StructureWithResultsNode[] ConvertBladedNodesToXml()
        {
            // Each TCLOCAL record must give three values, which become the X, Y and Z of one node.
            var doubleTupleList = ReadInputFile.GetListOfDoubleTuples(settings.BladedProjectFile, "TCLOCAL", 3);
            
            return ConvertBladedNodesToXml(doubleTupleList);
        }

        /// <summary>
        /// Конвертира Bladed ELSTNS в отделни Beam модел с Properties (Материали и Пипове).
        /// </summary>
        /// Връща ELSTNS като Beam модели.
        public StructureWithResults.StructureWithResultsBeam[] ConvertBladedElementsToBeams()
        {
            // Each of these lists is indexed by beam position, so each must have at least one
            // entry per ELSTNS pair; a shorter list gives an index error that is logged and
            // rethrown below.
            List<double[]> nodeNumbers = ReadInputFile.GetListOfDoubleTuples(settings.BladedProjectFile, "ELSTNS", 2);
            List<double[]> wallThicknesses = ReadInputFile.GetListOfDoubleTuples(settings.BladedProjectFile, "WALLTHICK", 2);
            List<double[]> materialDiameters = ReadInputFile.GetListOfDoubleTuples(settings.BladedProjectFile, "TDIAM", 2);
            List<double[]> directionalCosines = ReadInputFile.GetListOfDoubleTuples(settings.BladedProjectFile, "TZORNT", 3);
            // MATERIAL is read as one flat list with two names per beam; only the second name of
            // each pair is used further down.
            List<string> materials = ReadInputFile.GetMembersOfSingleLineList(settings.BladedProjectFile, "MATERIAL");
            // For n beams the highest index read is 2n − 1, so at least 2n names are needed; for 3
            // beams, 6 names.
            if (materials.Count < nodeNumbers.Count * 2)
                throw new DataException($"Error: Fewer materials (MATERIAL) defined than beams (ELSTNS): " +
                                        $"Should be '{nodeNumbers.Count * 2}' but was '{materials.Count}'. " +
                                        $"File: {settings.BladedProjectFile}");
            
            // When no offset list is returned, each beam's Offset is left null.
            var memberOffsets = ReadInputFile.GetListOfDoubleTuples(settings.BladedProjectFile, "MEMBEROFFSETS", 6);
            // The .EF file is read only when undeformed forces are requested; otherwise reference
            // points stay null.
            var idsWithDeformationRDPoints = settings.ConvertUndeformedForces
                ? ReadInputFile.ReadEfFileValues(settings.BladedEfFile) : null;
            if (settings.ConvertUndeformedForces && idsWithDeformationRDPoints == null)
                throw new System.IO.FileLoadException("Error: Bladed .EF file failed to load.");
            
            // Null or empty settings materials mean the material table comes from the project
            // file; otherwise the settings materials are turned into the same string-array form so
            // that a single lookup path handles both.
            List<string[]> materialsToUse = settings.Materials is not { Count: > 0 }
                ? ReadInputFile.GetMaterials(settings.BladedProjectFile) : CreateTextMaterialsList(settings.Materials);
            
            // Beam numbers are 1-based; beamCount − 1 gives the zero-based index into the per-beam
            // lists and the result array.
            int beamCount = 1;
            var result = new StructureWithResults.StructureWithResultsBeam[nodeNumbers.Count];

            try
            {
                foreach (var nodePair in nodeNumbers)
                {
                    StructureWithResultsBeamOffset offset = memberOffsets != null
                        ? new StructureWithResultsBeamOffset
                        {
                            X1 = memberOffsets[beamCount - 1][0],
                            Y1 = memberOffsets[beamCount - 1][1],
                            Z1 = memberOffsets[beamCount - 1][2],
                            X2 = memberOffsets[beamCount - 1][3],
                            Y2 = memberOffsets[beamCount - 1][4],
                            Z2 = memberOffsets[beamCount - 1][5]
                        } : null;
                    
                    // This lookup uses beamCount itself, so beam 1 reads entry 1; each entry holds
                    // nine values, taken in order as X1, X2, X3, Y1 … Z3.
                    StructureWithResultsBeamRdPoints rdPoints = idsWithDeformationRDPoints != null
                        ? new StructureWithResultsBeamRdPoints
                        {
                            X1 = idsWithDeformationRDPoints[beamCount][0],
                            X2 = idsWithDeformationRDPoints[beamCount][1],
                            X3 = idsWithDeformationRDPoints[beamCount][2],
                            Y1 = idsWithDeformationRDPoints[beamCount][3],
                            Y2 = idsWithDeformationRDPoints[beamCount][4],
                            Y3 = idsWithDeformationRDPoints[beamCount][5],
                            Z1 = idsWithDeformationRDPoints[beamCount][6],
                            Z2 = idsWithDeformationRDPoints[beamCount][7],
                            Z3 = idsWithDeformationRDPoints[beamCount][8]
                        } : null;
                    
                    // Beam 1 uses name index 1 and beam 2 uses index 3, which are the second name
                    // of each pair; if no material has that name, Material is null.
                    var beamMaterial = GetMaterialForBeam(materials[(beamCount * 2) - 1], materialsToUse);
                    
                    // Node numbers arrive as doubles and are converted to integers.
                    result[beamCount - 1] = new StructureWithResults.StructureWithResultsBeam
                    { 
                        StartNode = Convert.ToInt32(nodePair[0]),
                        EndNode = Convert.ToInt32(nodePair[1]),
                        BeamNumber = Convert.ToDouble(beamCount),
                        DirectionalCosine = new StructureWithResultsBeamDirectionalCosine
                        {
                            X = directionalCosines[beamCount-1][0],
                            Y = directionalCosines[beamCount-1][1],
                            Z = directionalCosines[beamCount-1][2]
                        },
                        Pipe = new StructureWithResultsBeamPipe
                        {
                            OuterDiameter = GetOuterDiameter(materialDiameters[beamCount - 1][0], materialDiameters[beamCount - 1][1]),
                            InnerDiameter =
                                GetInnerDiameter(GetOuterDiameter(materialDiameters[beamCount-1][0], materialDiameters[beamCount-1][1]),
                                                 wallThicknesses[beamCount-1][0], wallThicknesses[beamCount-1][1])
                        },
                        Material = beamMaterial,
                        Offset = offset,
                        RdPoints = rdPoints
                    };
                    
                    // Advances the beam number and the list index together.
                    beamCount++;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception in:ConvertBladedElementsToBeams => ", ex);
                throw;
            }
            
            return result;
        }

        /// <summary>
        /// Converts material data to a structure of material defined in this DLL
        /// </summary>
        public static StructureWithResults.StructureWithResultsBeamMaterial GetMaterialIntoStructureWithResultsBeamMaterial(string[] materialItem){
            // Expects at least the name, density, Young's modulus and shear modulus, in that
            // order; values are parsed with the invariant culture and rounded to four places.
            double dens = Math.Round(Convert.ToDouble(materialItem[1], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            double young = Math.Round(Convert.ToDouble(materialItem[2], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            double shear = Math.Round(Convert.ToDouble(materialItem[3], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            double poisson = GetPoissonsRatio(young, shear);
            double leeway = 0;
            
            // The fifth value is optional and is stored as Yield; with four values Yield is 0.
            if (materialItem.Length == 5)
            {
                leeway = Math.Round(Convert.ToDouble(materialItem[4], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            }
            
            // Gives the same result as ConvertMaterialStringArrayToBeamMaterialModel for the same
            // input.
            return new StructureWithResults.StructureWithResultsBeamMaterial{Name = materialItem[0], Density = dens, PoissonsRatio = poisson, Young = young, Yield = leeway};
        }

        /// <summary>
        /// Converts Nodes to Node[] array 
        /// </summary>
        public static StructureWithResults.StructureWithResultsNode[] ConvertBladedNodesToXml(List<double[]> nodes)
        {
            // Node numbers are 1-based and follow list order, so the third tuple becomes node 3.
            int i = 1;
            var result = new StructureWithResults.StructureWithResultsNode[nodes.Count];
            foreach (var nodeCoordinates in nodes)
            {
                result[i - 1] = new StructureWithResults.StructureWithResultsNode
                {
                    NodeNumber = i,
                    X = nodeCoordinates[0],
                    Y = nodeCoordinates[1],
                    Z = nodeCoordinates[2]
                };
                
                i++;
            }

            return result;
        }

        /// <summary>
        /// Десериализиране на моделите от XML в обекти.
        /// </summary>
        /// <param name="xmlFile"> Път към XML датотека.</param>
        /// <returns> Обект който съдържа node, beam и results.</returns>
        public static StructureWithResults.StructureWithResults DeserializeModel(string xmlFile)
        {
            // Static, so it works without settings or any project file.
            return Helpers.Core.XmlSerialization<StructureWithResults.StructureWithResults>.Deserialize(xmlFile);
        }

        /// <summary>
        /// Averages the start and end diameter of a beam.
        /// </summary>
        public static double GetOuterDiameter(double startDiameter, double endDiameter)
        {
            // A negative diameter at either end gives 0 instead of an average.
            if (startDiameter < 0 || endDiameter < 0)
            {
                return 0;
            }
            
            // For example, 6.0 and 5.0 give 5.5.
            return Math.Round((startDiameter + endDiameter) / 2, 4, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Subtracts the sum of both end thicknesses, which equals twice their average: with an
        /// outer diameter of 5.5 and thicknesses 0.05 and 0.07 the result is 5.38. A negative
        /// thickness gives 0.
        /// </summary>
        public static double GetInnerDiameter(double outerDiameter, double startWallThickness, double endWallThickness)
        {
            if (startWallThickness < 0 || endWallThickness < 0)
            {
                return 0;
            }
            
            var result = outerDiameter - (startWallThickness + endWallThickness);
            
            return Math.Round(result, 4, MidpointRounding.AwayFromZero);
        }

        private static StructureWithResults.StructureWithResultsBeamMaterial GetMaterialForBeam(string material,
            IEnumerable<string[]> materialList)
        {
            foreach (string[] materialItem in materialList)
            {
                // Names must match exactly, case included, and the first match wins.
                if (materialItem[0] == material)
                {
                    return ConvertMaterialStringArrayToBeamMaterialModel(materialItem);
                }
            }

            return null;
        }

        /// <summary>
        /// Writes each material back to strings in the order name, density, Young's, shear, yield,
        /// so that ConvertMaterialStringArrayToBeamMaterialModel can parse it. All five fields are
        /// written, so Yield is kept.
        /// </summary>
        private static List<string[]> CreateTextMaterialsList(
            IEnumerable<StructureWithResults.StructureWithResultsBeamMaterial> inputMaterials)
        {
            var materials = new List<string[]>();

            foreach (var material in inputMaterials)
            {
                var item = new[]
                {
                    material.Name,
                    material.Density.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    material.Young.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    GetShear(material.Young, material.PoissonsRatio).ToString(System.Globalization.CultureInfo.InvariantCulture),
                    material.Yield.ToString(System.Globalization.CultureInfo.InvariantCulture)
                };

                materials.Add(item);
            }

            return materials;
        }

        private static StructureWithResults.StructureWithResultsBeamMaterial ConvertMaterialStringArrayToBeamMaterialModel(string[] materialItem)
        {
            double density = Math.Round(Convert.ToDouble(materialItem[1], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            double young = Math.Round(Convert.ToDouble(materialItem[2], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            double shear = Math.Round(Convert.ToDouble(materialItem[3], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);

            double poisson = GetPoissonsRatio(young, shear);
            double yield = 0;

            if (materialItem.Length == 5)
            {
                yield = Math.Round(Convert.ToDouble(materialItem[4], System.Globalization.CultureInfo.InvariantCulture), 4, MidpointRounding.AwayFromZero);
            }

            return new StructureWithResults.StructureWithResultsBeamMaterial
            { 
                Name = materialItem[0],
                Density = density, 
                PoissonsRatio = poisson, 
                Young = young, 
                Yield = yield
            };
        }

        /// <summary>
        /// Uses ν = E / (2G) − 1. For example, E = 210000 and G = 80769.2308 give about 0.3.
        /// </summary>
        internal static double GetPoissonsRatio(double young, double shearModulus)
        {
            // A shear modulus within 1E-13 of zero would mean dividing by zero, so 0 is returned.
            if (Helpers.Math.Basics.IsZero(shearModulus, 1E-13))
            {
                return 0;
            }
            
            var poissonsRatio = (young / (2 * shearModulus)) - 1;

            // A negative result is logged and replaced by 0, so the returned ratio is never below
            // zero.
            if (poissonsRatio < 0)
            {
                Log.Error(FormattableString.Invariant($"PoissonsRatio is wrong: {poissonsRatio}. Calculated from Youngs: {young} and Shear: {shearModulus}. Set to 0!"));
                return 0;
            }
            
            return poissonsRatio;
        }

        /// <summary>
        /// Uses G = E / (2(1 + ν)). For example, E = 210000 and ν = 0.3 give about 80769.23. A
        /// Poisson's ratio within 1E-13 of zero returns 0, not E / 2.
        /// </summary>
        internal static double GetShear(double young, double poissons)
        {
            if (Helpers.Math.Basics.IsZero(poissons, 1E-13))
            {
                return 0;
            }

            return young / ((poissons + 1)*2);
        }
    }

    #endregion public methods
}
