/*
 * Converts a StructureWithResults model, either given directly or read from XML, into a SIN file
 * through an ISifDataWriter. Convert writes the tables in a fixed order: identification and
 * hierarchy, nodes, materials, eccentricities, pipe sections, beam elements, unit vectors, result
 * point specifications and per-time-step forces. The order matters because AddElements reads the
 * material, section and offset maps filled by the earlier steps. If Bladed line loads are
 * requested and both input files exist, their cards are copied in and one RBLODCMB card is added
 * per load case. A SIF copy can also be written, and any exception is returned as a failure tuple
 * instead of being thrown.
 */
using System;
using System.IO;
using System.Reflection;
using StructureWithResults;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Decoder;
using File = System.IO.File;
using MELVENIX.Sesam.Wind.Helpers.Core;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.Helpers.File;
using System.Linq;

namespace MELVENIX.Sesam.Wind.StructureWithResultsToSin;

/// <summary>
/// This converter is used for converting from an SWR model to Sin format.
/// </summary>
public class Converter
{
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
    private readonly StructureWithResults.StructureWithResults model;
    private readonly string outputSin;

    /// <summary>
    /// Null until AddMaterials assigns it inside Convert; AddElements relies on it having been
    /// filled first.
    /// </summary>
    private Dictionary<string, int> materialDictionary; // material name is a key
    /// <summary>
    /// Keys use exact double equality, so two diameters that differ only in the last digit become
    /// separate sections.
    /// </summary>
    private Dictionary<(double inner, double outer), int> sectionDictionary; // pipe_in_diameter, pipe_out_diameter is a key
    private readonly string inertiaFile;
    private readonly string lineLoadsFile;
    /// <summary>
    /// Keyed by beam number; holds one-based positions in offsets for the first and second beam
    /// end, with 0 meaning no offset. Filled by ProcessOffsets.
    /// </summary>
    private readonly Dictionary<double, (int, int)> offsetDictionary = new Dictionary<double, (int, int)>();
    /// <summary>
    /// Entries are not deduplicated: every non-zero beam end adds its own entry, and its one-based
    /// position is the number that beam end refers to.
    /// </summary>
    private readonly List<(double x, double y, double z)> offsets = new List<(double x, double y, double z)>();

    /// <summary>
    /// This method constructs the Converter based on the input parameters.
    /// </summary>
    /// <param name="model">The provided structure with results model.</param>
    /// <param name="outputSin">Path to the Sin (output) file</param>
    /// <param name="inertiaFile">Path to the Inertia (input) file</param>
    /// <param name="lineLoadsFile">Path to the Line loads (input) file</param>
    public Converter(StructureWithResults.StructureWithResults model, string outputSin, string inertiaFile = "", string lineLoadsFile = "")
    {
        // No validation happens here; a null model only fails later inside Convert, where the
        // exception becomes a false result.
        this.model = model;
        this.outputSin = outputSin;
        this.inertiaFile = inertiaFile;
        this.lineLoadsFile = lineLoadsFile;
    }

    /// <summary>
    /// This method constructs the Converter based on the input parameters.
    /// </summary>
    /// <param name="inputXml">Path to the Xml (input) file</param>
    /// <param name="outputSin">Path to the Sin (output) file</param>
    /// <param name="inertiaFile">Path to the Inertia (input) file</param>
    /// <param name="lineLoadsFile">Path to the Line Loads (input) file</param>
    /// <exception cref="FileNotFoundException">Thrown when the input Xml file is not found</exception>
    /// <exception cref="WindDataException">Thrown if the provided model could not be deserialized</exception>
    public Converter(string inputXml, string outputSin, string inertiaFile = "", string lineLoadsFile = "")
    {
        this.outputSin = outputSin;

        if (!File.Exists(inputXml))
        {
            throw new FileNotFoundException($"Xml file {inputXml} not found");
        }

        // A null deserialization result is turned into WindDataException, so a constructed
        // Converter never holds a null model from this path.
        model = XmlSerialization<StructureWithResults.StructureWithResults>.Deserialize(inputXml);
        if (model == null)
        {
            throw new WindDataException($"Xml file {inputXml} could not be deserialized.");
        }

        this.inertiaFile = inertiaFile;
        this.lineLoadsFile = lineLoadsFile;
    }

    /// <summary>
    /// This method converts a model of type StructureWithResult to a Sin file.
    /// </summary>
    /// <param name="produceSifFile">Flag for producing Sif file [optional]</param>
    /// <param name="includeBladedLineLoads">Flag for including Bladed line loads [optional]</param>
    /// <returns>A value indicating if the conversion was successful, and an error message if not</returns>
    public (bool success, string message) Convert(bool produceSifFile = false, bool includeBladedLineLoads = false)
    {
        string sinFile = outputSin;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Running in this folder: {Directory.GetCurrentDirectory()}");
            }

            // Case-insensitive, so "model.sif" gives sinFile "model.SIN", while outputSin stays
            // unchanged for the optional SIF copy.
            if (Path.GetExtension(outputSin).ToUpperInvariant() == ".SIF")
            {
                //The output can be only .SIN or .SIF extensions. If output was defined as .SIF this has to be changed to the .SIN as it is default for internal files
                sinFile = Path.ChangeExtension(outputSin, ".SIN");
            }

            // The stale file is removed before the writer is created so that no earlier output
            // remains at the target path.
            if (File.Exists(sinFile))
            {
                FileUtils.TryToDeleteFile(sinFile);
            }

            using (ISifDataWriter sinWriter = SifFileWriterAdapterFactory.Create(sinFile))
            {
                // One scratch buffer for table references; each SetTabRef overwrites all three
                // entries before the matching CreateTab call.
                long[] tabRef = new long[3];
                AddHierach(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Nodes");
                LogToLoggerAndConsole($"SifAPI -> Nodes.Count: {model.Node.Length}");
                AddNodes(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Materials");
                AddMaterials(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Offsets");
                AddOffsets(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Cross-sections");
                AddCrossSections(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Beams");
                // The element count is used later to size the RDPOINTS table.
                int numberOfElements = AddElements(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Beam transformation systems");
                AddBeamTransformationSystems(tabRef, sinWriter);
                LogToLoggerAndConsole($"SifAPI -> Beam result point specifications");
                AddResultPointSpecification(numberOfElements, tabRef, sinWriter, includeBladedLineLoads);
                LogToLoggerAndConsole($"SifAPI -> Starting with time steps");
                AddTimeStepData(tabRef, sinWriter, includeBladedLineLoads);
                int inertias = 0;
                int lineLoads = 0;
                // If either file is missing, this block is skipped without notice, while RDPOINTS,
                // RDIELCOR and RVFORCES were still built with includeBladedLineLoads set.
                if (includeBladedLineLoads && File.Exists(inertiaFile) && File.Exists(lineLoadsFile))
                {
                    // Temporary folders next to the SIN file, where SifModelFileAdapter builds
                    // models so that table dimensions and card counts can be read before any card
                    // is copied.
                    string tempDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sinFile), "InertiaTemp"));
                    Directory.CreateDirectory(tempDir);

                    SifModelFileAdapter tempInertiaLoadsSifModel = new SifModelFileAdapter(tempDir, new FileInfo(inertiaFile), false);
                    tempInertiaLoadsSifModel.CreateModel();
                    long[] dimensionsInertialLoad = tempInertiaLoadsSifModel.GetTabDimensions("BELOAD1 ");

                    string tempLineLoadsDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(sinFile), "LineLoadsTemp"));
                    Directory.CreateDirectory(tempLineLoadsDir);

                    SifModelFileAdapter tempLineLoadsSifModel = new SifModelFileAdapter(tempLineLoadsDir, new FileInfo(lineLoadsFile), false);
                    tempLineLoadsSifModel.CreateModel();
                    long[] dimensionsLineLoads = tempLineLoadsSifModel.GetTabDimensions("BELOAD1 ");

                    // Takes the whole dimension array of the file with the larger first dimension,
                    // and the inertia file on a tie; for example, line loads [12,…] against
                    // inertia [10,…] picks the line loads array.
                    long[] maxDim = dimensionsLineLoads[0] > dimensionsInertialLoad[0] ? dimensionsLineLoads : dimensionsInertialLoad;
                    // The larger of the two BELOAD1 counts, for example 40 against 25 gives 40.
                    // Both files write into this single BELOAD1 table, and the same value sets how
                    // many RBLODCMB cards follow.
                    long count = tempLineLoadsSifModel.GetCount("BELOAD1 ") > tempInertiaLoadsSifModel.GetCount("BELOAD1 ") ? tempLineLoadsSifModel.GetCount("BELOAD1 ") : tempInertiaLoadsSifModel.GetCount("BELOAD1 ");

                    sinWriter.CreateTab("BELOAD1 ", maxDim, count);

                    // BNLOAD dimensions and count come only from the line loads file.
                    long[] dimBNLOAD = tempLineLoadsSifModel.GetTabDimensions("BNLOAD  ");
                    sinWriter.CreateTab("BNLOAD  ", dimBNLOAD, tempLineLoadsSifModel.GetCount("BNLOAD  "));

                    // The tables must exist before copying; the inertia cards are written first,
                    // then the line loads.
                    inertias = ReadAllCardsOfInputFileAndAddToSinWriter(inertiaFile, sinWriter);
                    lineLoads = ReadAllCardsOfInputFileAndAddToSinWriter(lineLoadsFile, sinWriter);

                    // The temporary models are only needed for dimensions and counts, so their
                    // folders are removed after the cards are copied.
                    TryDelete.Folder(tempDir, 2);
                    TryDelete.Folder(tempLineLoadsDir, 2);

                    // One RBLODCMB per load case 1..count; the first value, 7, equals the number
                    // of values in each card, as in the IDENT and HIERARCH arrays. For i = 3 the
                    // card is {7, 3, 0, 1, 3, 1, 0}.
                    List<ISifData> rblodcmbs = new List<ISifData>();
                    for (int i = 1; i <= count; i++)
                    {
                        rblodcmbs.Add(SifDataFactory.Create("RBLODCMB", new List<float> { 7, i, 0, 1, i, 1, 0 }));
                    }

                    // The card name comes from the first card; when count is 0 the list is empty,
                    // First throws, and Convert returns false.
                    WriteCards(rblodcmbs.First().Ident, tabRef, rblodcmbs, sinWriter);
                    Console.WriteLine($"{inertias} Inertia cards added.");
                    Console.WriteLine($"{lineLoads} line load cards added.");
                }

                if (produceSifFile)
                {
                    // Writes the SIF next to the requested output using the writer's current
                    // contents, so it must run before Close.
                    sinWriter.WriteSifFile(Path.ChangeExtension(outputSin, ".SIF"));
                }

                sinWriter.Close();
                return (true, string.Empty);
            }
        }
        catch (Exception e)
        {
            // The message text is the value returned by Log.Debug(e). It is logged as an error and
            // handed back, and any SIN written so far stays on disk.
            var msg = $"Convert Exception: {Log.Debug(e)}";
            Log.Error(msg);
            return (false, msg);
        }
    }

    /// <summary>
    /// Copies every card in the file whatever its identifier, skipping nulls; the returned count
    /// covers all copied cards, not only BELOAD1.
    /// </summary>
    private static int ReadAllCardsOfInputFileAndAddToSinWriter(string inertiaLoadsFile, ISifDataWriter sinWriter)
    {
        int count = 0;
        using (SifReader reader = new SifReader(File.OpenRead(inertiaLoadsFile)))
        {
            while (!reader.EndOfFile)
            {
                var beload1 = reader.ReadCard();
                if (beload1 != null)
                {
                    sinWriter.Write(beload1.Ident, beload1.Data);
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// This method builds a dictionary of sections for each beam in the model. Each pair of inner and outer pipe diameters is mapped to an integer value.
    /// </summary>
    /// <returns>A dictionary of sections.</returns>
    public Dictionary<(double inner, double outer), int> BuildSectionDictionary()
    {
        Dictionary<(double inner, double outer), int> sectionDictionary =
            new Dictionary<(double inner, double outer), int>();
        // Numbers start at 1 in first-seen order; beams with pipes (0.5,1.0), (0.5,1.0), (0.4,0.8)
        // give (0.5,1.0)=1 and (0.4,0.8)=2. Beams without a pipe get no entry.
        int idx = 1;
        foreach (StructureWithResultsBeam beam in model.Beam)
        {
            if (beam.Pipe != null && !sectionDictionary.ContainsKey((beam.Pipe.InnerDiameter, beam.Pipe.OuterDiameter)))
            {
                Log.Debug($"------------------ {beam.Pipe.InnerDiameter}, {beam.Pipe.OuterDiameter} = {idx}");
                sectionDictionary.Add((beam.Pipe.InnerDiameter, beam.Pipe.OuterDiameter), idx++);
            }
        }

        return sectionDictionary;
    }

    /// <summary>
    /// This method creates a list of offsets, where each entry contains an x, y and z offset of a beam end. Furthermore, it populates the offsetDictionary, storing two integers for each beam with a non-zero offset.
    /// The two integers are the one-based indices in the offsets list of the offsets at the first and second beam end respectively, where zero means no offset.
    /// </summary>
    public void ProcessOffsets()
    {
        // Clearing keeps repeated calls from duplicating entries; two beams with the same
        // BeamNumber still make Add throw.
        offsetDictionary.Clear();
        offsets.Clear();
        foreach (StructureWithResultsBeam beam in model.Beam)
        {
            if (OffsetDoesNotExist(beam))
            {
                continue;
            }

            StructureWithResultsBeamOffset offset = beam.Offset;
            int offsetIndex1 = 0;
            int offsetIndex2 = 0;
            // For example, with three entries already stored, a beam with end 1 at (0,0,0) and end
            // 2 at (0,0.2,0) gets the pair (0,4).
            if (!FirstOffsetIsZero(offset))
            {
                offsets.Add((offset.X1, offset.Y1, offset.Z1));
                offsetIndex1 = offsets.Count;
            }

            if (!SecondOffsetIsZero(offset))
            {
                offsets.Add((offset.X2, offset.Y2, offset.Z2));
                offsetIndex2 = offsets.Count;
            }

            offsetDictionary.Add(beam.BeamNumber, (offsetIndex1, offsetIndex2));
        }
    }

    /// <summary>
    /// Keeps the first material seen for each name, in beam order; a null model or unnamed
    /// materials give an empty or shorter list.
    /// </summary>
    public static List<StructureWithResultsBeamMaterial> GetMaterialList(StructureWithResults.StructureWithResults model)
    {
        List<StructureWithResultsBeamMaterial> materialList = new List<StructureWithResultsBeamMaterial>();
        if (model != null)
        {
            foreach (var beam in model.Beam)
            {
                if (beam.Material != null && beam.Material.Name != null && !materialList.Any(mat => mat.Name == beam.Material.Name))
                {
                    materialList.Add(beam.Material);
                }
            }
        }
        return materialList;
    }

    /// <summary>
    /// Writes the given text to the debug log and to the console.
    /// </summary>
    public static void LogToLoggerAndConsole(string logText)
    {
        if (Log.IsDebugEnabled) Log.Debug("Converter at: " + logText);
        System.Console.WriteLine("Converter at: " + logText);
    }

    /// <summary>
    /// Looks up how many indices the data type needs and rejects any required index below 1; data
    /// types needing none pass with every index at -1.
    /// </summary>
    private static void SetTabRefThrow(string dataTypeName, int idx1 = -1, int idx2 = -1, int idx3 = -1)
    {
        int nInd = CoreDefinitions.GetInfoAboutIndexInfo(dataTypeName);
        if (nInd == 1 && idx1 < 1)
        {
            throw new ArgumentException($"Converter.SetTabRef -- incomplete 1-index set.");
        }

        if (nInd == 2 && (idx1 < 1 || idx2 < 1))
        {
            throw new ArgumentException($"Converter.SetTabRef -- incomplete 2-index set.");
        }

        if (nInd == 3 && (idx1 < 1 || idx2 < 1 || idx3 < 1))
        {
            throw new ArgumentException($"Converter.SetTabRef -- incomplete 3-index set.");
        }
    }

    /// <summary>
    /// All three slots are written, including -1 for the indices that are not used.
    /// </summary>
    private static void SetTabRef(string dataTypeName, IList<long> tabRef, int idx1 = -1, int idx2 = -1, int idx3 = -1)
    {
        SetTabRefThrow(dataTypeName, idx1, idx2, idx3);
        tabRef[0] = idx1;
        tabRef[1] = idx2;
        tabRef[2] = idx3;
    }

    /// <summary>
    /// HIERARCH gets fixed dimensions {1} instead of tabRef; each written array starts with its own
    /// value count.
    /// </summary>
    private static void AddHierach(long[] tabRef, ISifDataWriter sinWriter)
    {
        SetTabRef("IDENT   ", tabRef);
        sinWriter.CreateTab("IDENT   ", tabRef, 1);
        sinWriter.Write("IDENT   ", new double[] { 5, 1, 1, 3, 0 });
        sinWriter.CreateTab("HIERARCH", new long[] { 1 }, 1);
        sinWriter.Write("HIERARCH", new double[] { 8, 1, 1, 1, 1, 0, 0, 0 });
    }

    /// <summary>
    /// Writes IDENT with four values and a DATE card; the day is not padded, and the month is
    /// zero-padded to two digits.
    /// </summary>
    private static void AddIdent(long[] tabRef, ISifDataWriter sinWriter)
    {
        SetTabRef("IDENT   ", tabRef);
        sinWriter.CreateTab("IDENT   ", tabRef, 1);
        sinWriter.Write("IDENT   ", new double[] { 4, 1, 1, 3 }, false);

        sinWriter.CreateTab("DATE    ", tabRef, 1);
        DateTime now = System.DateTime.Now.Date;
        sinWriter.WriteDate("Bladed2Sesam", "1.0", $"{now.Day}-{now.Month:00}-{now.Year:00}");
    }

    /// <summary>
    /// The card count is passed as the first index, so a table type that needs one index fails
    /// validation when the list is empty.
    /// </summary>
    private static void WriteCards(string cardName, long[] tabRef, List<ISifData> cardData, ISifDataWriter sinWriter)
    {
        SetTabRef(cardName, tabRef, cardData.Count);
        sinWriter.CreateTab(cardName, tabRef, cardData.Count);
        sinWriter.WriteData(cardName, cardData);
    }

    /// <summary>
    /// GNODE and GCOORD must pair one to one; a mismatch throws and ends the conversion through
    /// Convert's catch.
    /// </summary>
    private void AddNodes(long[] tabRef, ISifDataWriter sinWriter)
    {
        (List<ISifData> gnode, List<ISifData> gcoord) = SifApiWrapper.GetNodeData(model.Node);

        if (gnode.Count != gcoord.Count)
        {
            throw new ApplicationException($"Converter.AddNodes -- not equal number of GNODE and GCOORD.");
        }

        WriteCards("GNODE   ", tabRef, gnode, sinWriter);
        WriteCards("GCOORD  ", tabRef, gcoord, sinWriter);
    }

    private void AddMaterials(long[] tabRef, ISifDataWriter sinWriter)
    {
        materialDictionary = BuildMaterialDictionary();

        (List<ISifData> misosel, SortedDictionary<int, string> mats) = SifApiWrapper.AddMaterial(model, materialDictionary);

        WriteCards("MISOSEL ", tabRef, misosel, sinWriter);

        // SortedDictionary makes the TDMATER texts come out in ascending material number order.
        SetTabRef("TDMATER ", tabRef, mats.Count);
        sinWriter.CreateTab("TDMATER ", tabRef, mats.Count);
        foreach (KeyValuePair<int, string> pair in mats)
        {
            sinWriter.WriteText("TDMATER ", pair.Key, new List<string> { pair.Value });
        }
    }


    private void AddOffsets(long[] tabRef, ISifDataWriter sinWriter)
    {
        // Recomputed on every call, so offsets and offsetDictionary always match the current
        // model.
        ProcessOffsets();

        // With no non-zero offsets, no GECCEN table is created and offsetDictionary stays empty.
        if (offsets.Count > 0)
        {
            List<ISifData> geccen = SifApiWrapper.AddGeccen(offsets);

            WriteCards("GECCEN  ", tabRef, geccen, sinWriter);
        }
    }

    private void AddCrossSections(long[] tabRef, ISifDataWriter sinWriter)
    {
        sectionDictionary = BuildSectionDictionary();

        // With no pipe on any beam, no section tables are written, but the empty dictionary is
        // still set for AddElements.
        if (sectionDictionary.Count > 0)
        {
            (List<ISifData> gpipe, SortedDictionary<int, string> sections) = SifApiWrapper.AddGpipe(model, sectionDictionary);

            //gpipe
            WriteCards("GPIPE   ", tabRef, gpipe, sinWriter);

            //gbeamg
            List<ISifData> gbeamg = SifApiWrapper.AddGbeamg(model, sectionDictionary);
            WriteCards("GBEAMG  ", tabRef, gbeamg, sinWriter);

            //tdsect
            SetTabRef("TDSECT  ", tabRef, sections.Count);
            sinWriter.CreateTab("TDSECT  ", tabRef, sections.Count);
            foreach (KeyValuePair<int, string> pair in sections)
            {
                sinWriter.WriteText("TDSECT  ", pair.Key, new List<string> { pair.Value });
            }
        }
    }

    private int AddElements(long[] tabRef, ISifDataWriter sinWriter)
    {
        (List<ISifData> gelmnt1, List<ISifData> gelref1) = SifApiWrapper.GetBeamData(model.Beam, materialDictionary,
            sectionDictionary, offsetDictionary);

        // Each GELMNT1 needs a matching GELREF1; unequal counts throw.
        if (gelmnt1.Count != gelref1.Count)
        {
            throw new ApplicationException($"Converter.AddElements -- not equal number of GELMNT1 and GELREF1.");
        }

        WriteCards("GELMNT1 ", tabRef, gelmnt1, sinWriter);
        WriteCards("GELREF1 ", tabRef, gelref1, sinWriter);

        // This count sizes RDPOINTS in AddResultPointSpecification.
        return gelmnt1.Count;
    }

    private void AddBeamTransformationSystems(long[] tabRef, ISifDataWriter sinWriter)
    {
        List<ISifData> gunivec = SifApiWrapper.AddGunivec(model.Beam);
        WriteCards("GUNIVEC ", tabRef, gunivec, sinWriter);
    }

    private void AddResultPointSpecification(int numberOfElements, long[] tabRef, ISifDataWriter sinWriter, bool includeBladedLineLoads)
    {
        List<ISifData> rdpoints = SifApiWrapper.AddRdPoints(model, includeBladedLineLoads);

        // RDPOINTS is referenced by (1, numberOfElements), and its table holds one entry per
        // element.
        SetTabRef("RDPOINTS", tabRef, 1, numberOfElements);
        sinWriter.CreateTab("RDPOINTS", tabRef, numberOfElements);
        sinWriter.WriteData("RDPOINTS", rdpoints);

        //Rdielcor
        CreateAndWriteRdielcor(CoreDefinitions.SesamFiniteElementType.FEM_BMPR_SECTIONS, tabRef, sinWriter, includeBladedLineLoads);
    }

    private static void CreateAndWriteRdielcor(CoreDefinitions.SesamFiniteElementType identifier, long[] tabRef, ISifDataWriter sinWriter, bool includeBladedLineLoads)
    {
        // The element type's enum value is used as the first index, so it must be at least 1
        // whenever RDIELCOR needs one index.
        SetTabRef("RDIELCOR", tabRef, (int)identifier);
        sinWriter.CreateTab("RDIELCOR", tabRef, 1);
        sinWriter.Write("RDIELCOR", SifApiWrapper.GetTheRdielcorArray(identifier, includeBladedLineLoads), false);
    }

    private void AddTimeStepData(long[] tabRef, ISifDataWriter sinWriter, bool includeBladedLineLoads)
    {
        // With no results, none of RDRESREF, RDFORCES or RVFORCES is written.
        if (model.Results != null)
        {
            LogToLoggerAndConsole($"model.Results.TimeStep.Count: {model.Results.TimeSteps.Length}");

            List<ISifData> rdresref = SifApiWrapper.AddRdResRef(model.Results);
            WriteCards("RDRESREF", tabRef, rdresref, sinWriter);

            CreateAndWriteRdforces(CoreDefinitions.SesamFiniteElementType.FEM_BMPR_SECTIONS, tabRef, sinWriter);

            List<ISifData> rvforces = SifApiWrapper.AddRvForces(model, includeBladedLineLoads);

            // One force entry per time step and beam; for example, 100 steps and 30 beams size the
            // table for 3000 entries.
            SetTabRef("RVFORCES", tabRef, model.Results.TimeSteps.Length, model.Beam.Length);
            sinWriter.CreateTab("RVFORCES", tabRef, model.Results.TimeSteps.Length * model.Beam.Length);
            sinWriter.WriteData("RVFORCES", rvforces);
        }
    }

    private static void CreateAndWriteRdforces(CoreDefinitions.SesamFiniteElementType identifier, long[] tabRef, ISifDataWriter sinWriter)
    {
        SetTabRef("RDFORCES", tabRef, (int)identifier);
        sinWriter.CreateTab("RDFORCES", tabRef, 1);
        // The last argument is true only when RDFORCES is not a length-first data type.
        sinWriter.Write("RDFORCES", SifApiWrapper.GetTheRdforcesArray(identifier), !CoreDefinitions.IsLengthFirstDataType("RDFORCES"));
    }

    private static bool FirstOffsetIsZero(StructureWithResultsBeamOffset offset) => offset is { X1: 0, Y1: 0, Z1: 0 };
    private static bool SecondOffsetIsZero(StructureWithResultsBeamOffset offset) => offset is { X2: 0, Y2: 0, Z2: 0 };
    /// <summary>
    /// True for a null offset or when both ends are exactly zero; such beams get no entry in
    /// offsetDictionary.
    /// </summary>
    private static bool OffsetDoesNotExist(StructureWithResultsBeam beam)
    {
        if (beam.Offset == null)
        {
            return true;
        }

        StructureWithResultsBeamOffset offset = beam.Offset;
        return FirstOffsetIsZero(offset) && SecondOffsetIsZero(offset);
    }

    /// <summary>
    /// Same first-seen numbering from 1 as the section map, keyed by exact material name; beams
    /// without a named material are skipped.
    /// </summary>
    private Dictionary<string, int> BuildMaterialDictionary()
    {
        Dictionary<string, int> materialDictionary = new Dictionary<string, int>();
        int idx = 1;
        foreach (StructureWithResultsBeam beam in model.Beam)
        {
            if (beam.Material?.Name != null && !materialDictionary.ContainsKey(beam.Material.Name))
            {
                Log.Debug($"------------------ {beam.Material.Name} = {idx}");
                materialDictionary.Add(beam.Material.Name, idx++);
            }
        }

        return materialDictionary;
    }
}
