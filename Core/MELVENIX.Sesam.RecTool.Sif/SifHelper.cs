/*
 * Reads element, node, section, material, eccentricity and orientation records from a Sesam SIF
 * model through ISifDataReader, and builds or copies SIF files through writers. Most per-element
 * lookups fetch the element's GELMNT1 record. Where more data is needed, they decode GELREF1 using
 * the element type and node count from GELMNT1, then follow the numbers it holds into GCOORD,
 * GECCEN, GBEAMG, MISOSEL or GUNIVEC records. The three methods that build a reader from a file
 * name work in a fresh GUID-named directory, require CreateModel to return 0, and delete that
 * directory after the reader is disposed. InitializeFromFEMFile and DisplacementResultCases
 * prepare an ISifDataWriter for the result records that SifResultsWriter adds, and
 * MoveModelCardsBetweenFiles streams cards through a filter into a new file.
 */
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.IO;
using System.IO;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.RecTool.Sif
{
    /// <summary>
    /// Every member is static and the class keeps no state, so each call depends only on the
    /// reader, writer or path it is given.
    /// </summary>
    public class SifHelper
    {
        /// <summary>
        /// Collects every record of one data type by calling the reader's batched ReadAll until it
        /// reports finished, appending each batch in the order returned.
        /// </summary>
        public static List<ISifData> ReadAll(ISifDataReader reader, string datatype)
        {
            // The same value goes into the reader's second ReadAll argument on every batch;
            // InitializeFromFEMFile passes 10 in that position.
            int read = 1000;

            List<ISifData> all = new();

            // Called once, before the first batch, for this data type; InitializeFromFEMFile uses
            // the same order of calls.
            reader.SetFirstTimeReadAll(datatype);

            List<ISifData> data;
            bool finished;
            // A do-while runs at least one batch even for a type with no records, so an empty type
            // yields an empty list.
            do
            {
                data = reader.ReadAll(datatype, read, out finished);
                // A null batch adds nothing, but the loop still continues until finished is true.
                if (data != null)
                {
                    all.AddRange(data);
                }
            }
            while (!finished);

            return all;
        }

        public static List<double[]> GetNodeCoordinates(string fileName, int[] internalNodeNumbers)
        {
            // The directory is relative to the current working directory, and the GUID keeps
            // concurrent calls from sharing it.
            string dir = Guid.NewGuid().ToString();
            Directory.CreateDirectory(dir);

            List<double[]> coords;

            using (var reader = SesamDataFactory.CreateReader(dir, fileName))
            {
                var retRead = reader.CreateModel();
                // Any nonzero result from CreateModel is treated as failure to load the file.
                if (retRead != 0)
                {
                    throw new Exception("Unable to create model for file " + fileName);
                }

                coords = GetNodeCoordinates(reader, internalNodeNumbers);                
            }

            // Deletion comes after the using block, so the reader has been disposed before its
            // directory is removed.
            DirectoryExtensions.DeleteFolder(dir);

            return coords;
        }

        /// <summary>
        /// Looks up one GCOORD record per node, in input order, so coords[i] belongs to
        /// internalNodeNumbers[i]; an empty input array gives an empty list.
        /// </summary>
        public static List<double[]> GetNodeCoordinates(ISifDataReader reader, int[] internalNodeNumbers)
        {
            List<double[]> coords = new(internalNodeNumbers.Length);
            
            foreach (var nodin in internalNodeNumbers)
            {
                // The identifier is padded with spaces to eight characters, as is every record
                // identifier string in this class.
                var datacoord = reader.ReadData("GCOORD  ", new long[] { nodin });

                if (datacoord.Count > 0)
                {
                    var gcoord = new Gcoord(datacoord[0].Data);
                    coords.Add(gcoord.GetCoordinateVector());
                }
                else
                {
                    // The first node without a GCOORD record stops the loop, and nothing collected
                    // before it is returned.
                    throw new Exception("Node " + nodin.ToString() + " not found in the model.");
                }
            }

            return coords;
        }

        /// <summary>
        /// Returns the node coordinates of one element as three parallel arrays: x[i], y[i] and
        /// z[i] belong to the node Nodin[i] of its GELMNT1 record.
        /// </summary>
        public static bool TryGetNodeCoordinates(ISifDataReader reader, int internalElementNumber, out (double[] x, double[] y, double[] z) coordinates)
        {
            // Without a GELMNT1 record for the element the method returns false with three empty
            // arrays.
            var retDataGelmnt1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });
            
            if (retDataGelmnt1.Count > 0)
            {
                var gelmnt1 = new Gelmnt1(retDataGelmnt1[0].Data);

                var nodinNumbers = gelmnt1.Nodin;

                List<double> x = new List<double>();
                List<double> y = new List<double>();
                List<double> z = new List<double>();

                foreach (var nodin in nodinNumbers)
                {
                    var datacoord = reader.ReadData("GCOORD  ", new long[] { nodin });
                    var gcoord = new Gcoord(datacoord[0].Data);

                    x.Add(gcoord.Xcoord);
                    y.Add(gcoord.Ycoord);
                    z.Add(gcoord.Zcoord);
                }

                coordinates = (x.ToArray(), y.ToArray(), z.ToArray());
                return true;
            }

            coordinates = (new double[0], new double[0], new double[0]);
            return false;
        }

        /// <summary>
        /// Try get eccentricities. If not found, return false and zeroes
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static bool TryGetEccentricities(ISifDataReader reader, int internalElementNumber, out (double[] ex, double[] ey, double[] ez) eccentricities)
        {

            // Appends one eccentricity vector per call to the three lists; ECCNO 0 stands for no
            // eccentricity and appends a zero vector without touching the reader.
            void AddEccentricityFromFile(int eccno, List<double> gx, List<double> gy, List<double> gz)
            {
                if (eccno == 0)
                {
                    gx.Add(0);
                    gy.Add(0);
                    gz.Add(0);
                    return;
                }

                var retDataEccen = reader.ReadData("GECCEN  ", new long[] {eccno});
                if (retDataEccen.Count > 0)
                {
                    Geccen geccen = new Geccen(retDataEccen[0].Data);
                    gx.Add(geccen.Ex);
                    gy.Add(geccen.Ey);
                    gz.Add(geccen.Ez);
                    return;
                }

                // A nonzero ECCNO with no GECCEN record ends the whole lookup with an exception
                // rather than a false return.
                throw new Exception("No GECCEN   data found for ECCNO " + eccno.ToString());
            }

            // Both records must exist; if either is missing the method returns false with three
            // empty arrays instead of zeros.
            var retDataGELREF1 = reader.ReadData("GELREF1 ", new long[] { internalElementNumber });
            var retDataGELMNT1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });

            if (retDataGELREF1.Count > 0 && retDataGELMNT1.Count > 0)
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(retDataGELMNT1[0].Data);
                // GELREF1 data is decoded with the element type and node count from GELMNT1, so
                // GELMNT1 has to be parsed first.
                Gelref1 gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, retDataGELREF1[0].Data);

                var eccnos = gelref1.Eccno;

                var numberOfNodes = gelmnt1.NumberOfNodes;

                List<double> eccx = new List<double>(numberOfNodes);
                List<double> eccy = new List<double>(numberOfNodes);
                List<double> eccz = new List<double>(numberOfNodes);

                // A non-negative EccnoOpt gives one eccentricity for the whole element: it is read
                // once and copied to the other nodes. For 3 nodes and EccnoOpt 5, GECCEN 5 is read
                // once and each array ends with 3 equal entries; EccnoOpt 0 gives three zeros.
                if (gelref1.EccnoOpt >= 0)
                {
                    AddEccentricityFromFile(gelref1.EccnoOpt, eccx, eccy, eccz);
                    for (int i = 1; i < numberOfNodes; i++)
                    {
                        eccx.Add(eccx.First());
                        eccy.Add(eccy.First());
                        eccz.Add(eccz.First());
                    }
                }
                else
                {
                    // Otherwise each entry of Eccno is resolved separately, and the arrays get one
                    // entry per Eccno value, in order.
                    foreach (var eccno in eccnos)
                    {
                        AddEccentricityFromFile(eccno, eccx, eccy, eccz);
                    }
                }


                eccentricities = (eccx.ToArray(), eccy.ToArray(), eccz.ToArray());

                return true;
            }

            eccentricities = (new double[0], new double[0], new double[0]);
            return false;
        }

        /// <summary>
        /// Reports whether any FIXNO entry in the element's GELREF1 record is nonzero; a missing
        /// GELMNT1 or GELREF1 record also gives false, just like an element with all zeros.
        /// </summary>
        public static bool HasHinges(ISifDataReader reader, int internalElementNumber)
        {
            var retDataGELREF1 = reader.ReadData("GELREF1 ", new long[] { internalElementNumber });
            var retDataGELMNT1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });

            if (retDataGELREF1.Count > 0 && retDataGELMNT1.Count > 0)
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(retDataGELMNT1[0].Data);
                Gelref1 gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, retDataGELREF1[0].Data);

                var fixnos = gelref1.Fixno;

                return fixnos.Any(x => x != 0);
            }

            return false;
        }

        /// <summary>
        /// Retrieves section (geono) data from a model. Only the first cross-section idealization defined through GBEAMG is returned. To get the idealization type use sectionGeneralProperties.GenData2.
        /// </summary>
        public static bool TryGetSection(ISifDataReader reader, int internalElementNumber, out SectionGeneralProperties sectionGeneralProperties)
        {
            // Both records are required; otherwise the method returns false with a null section.
            var retDataGELREF1 = reader.ReadData("GELREF1 ", new long[] { internalElementNumber });
            var retDataGELMNT1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });

            if (retDataGELREF1.Count > 0 && retDataGELMNT1.Count > 0)            
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(retDataGELMNT1[0].Data);
                Gelref1 gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, retDataGELREF1[0].Data);

                var geonos = gelref1.Geono;

                // GEONO entries are tried in order and the first one with a GBEAMG record wins;
                // entries without one are passed over.
                foreach (var geono in geonos)
                {
                    var retDataGeono = reader.ReadData("GBEAMG  ", new long[] { geono });
                    // Two or more GBEAMG records for one GEONO make the result ambiguous, so the
                    // method throws instead of choosing one.
                    if (retDataGeono.Count > 1)
                    {
                        throw new Exception("More than one section (geono) found for element " + internalElementNumber.ToString());
                    }

                    if (retDataGeono.Count > 0)
                    {
                        Gbeamg geoAndProperties = new Gbeamg();
                        geoAndProperties.Initialize(retDataGeono[0].Data);
                        sectionGeneralProperties = geoAndProperties.SecGenProp;
                        return true;
                    }
                }
            }

            // Reached when the element is missing or when no GEONO entry has a GBEAMG record.
            sectionGeneralProperties = null;

            return false; 
        }

        /// <summary>
        /// Retrieves all 1D beam-like element internal element numbers, together with their element type
        /// </summary>
        public static IEnumerable<(int elno, int eltype)> GetBeamElementNumbersInternalAndType(ISifDataReader reader)
        {
            // Every GELMNT1 record in the model is loaded into memory before filtering.
            var allElement = ReadAll(reader, SifDataTypes.gelmnt1);

            List<(int, int)> elementNumbers = new ();

            foreach (var data in allElement)
            {
                var gelmnt1 = new Gelmnt1(data.Data);

                // Eltyp is cast to SesamFiniteElementType so CoreDefinitions can decide which
                // types count as 1D beams.
                if (CoreDefinitions.Is1DElementBeam((CoreDefinitions.SesamFiniteElementType)gelmnt1.Eltyp))
                {
                    elementNumbers.Add((gelmnt1.Elno, gelmnt1.Eltyp));
                }
            }

            // Sorting by element number gives a stable ascending order no matter how the reader
            // returned the records.
            elementNumbers.Sort((x, y) => x.Item1.CompareTo(y.Item1));

            return elementNumbers;
        }

        /// <summary>
        /// Follows MATNO from the element's GELREF1 record to a MISOSEL record; a missing element
        /// gives false with null, while a present element whose MATNO has no MISOSEL record throws.
        /// </summary>
        public static bool TryGetMaterial(ISifDataReader reader, int internalElementNumber, out ISifElasticMaterial material)
        {
            var retDataGELREF1 = reader.ReadData("GELREF1 ", new long[] { internalElementNumber });
            var retDataGELMNT1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });

            if (retDataGELREF1.Count > 0 && retDataGELMNT1.Count > 0)
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(retDataGELMNT1[0].Data);
                Gelref1 gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, retDataGELREF1[0].Data);
                int matno = gelref1.Matno;

                var retDataMISOSEL = reader.ReadData("MISOSEL ", new long[] { matno });

                if (retDataMISOSEL.Count > 0)
                {                    
                    material = new Misosel(retDataMISOSEL[0].Data);                    
                    return true;
                }

                throw new Exception("No MISOSEL material found for element " + internalElementNumber.ToString());
            }

            material = null;
            return false;
        }

        /// <summary>
        /// Get the internal node numbers (nodin) for a given element using its internal element number (elno)
        /// </summary>
        public static bool TryGetNodeNumbers(MELVENIX.Sesam.SifApi.Core.ISifDataReader reader, int internalElementNumber, out int[] nodesNumbersInternal)
        {
            // Only GELMNT1 is needed; the out array is the decoded Nodin and is null when the
            // element is missing.
            var retDataGELMNT1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });

            if (retDataGELMNT1.Count > 0)
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(retDataGELMNT1[0].Data);
                nodesNumbersInternal = gelmnt1.Nodin;
                return true;
            }

            nodesNumbersInternal = null;
            return false;
        }

        /// <summary>
        /// Returns a triad of unit vectors; [0] : x-axis, [1] : y-axis, [2] : z-axis
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static bool TryGetBeamOrientation(ISifDataReader reader, int internalElementNumber, out (double[] x, double[] y, double[] z) orientation)
        {
            
            // Appends one GUNIVEC vector per call; TRANSNO 0 appends a zero vector, and a nonzero
            // TRANSNO without a GUNIVEC record throws.
            void AddGunivecFromFile(int transno, List<double> gx, List<double> gy, List<double> gz)
            {
                if (transno == 0)
                {
                    gx.Add(0);
                    gy.Add(0);
                    gz.Add(0);
                    return;
                }

                var retData = reader.ReadData("GUNIVEC ", new long[] { transno });
                if (retData.Count > 0)
                {
                    var gunivec = new Gunivec(retData[0].Data);
                    gx.Add(gunivec.UniX);
                    gy.Add(gunivec.UniY);
                    gz.Add(gunivec.UniZ);
                    return;
                }

                throw new Exception("No GUNIVEC  data found for TRANSNO " + transno.ToString());

            }


            // Both records are required; if either is missing the method returns false with three
            // empty arrays.
            var retDataGELREF1 = reader.ReadData("GELREF1 ", new long[] { internalElementNumber });
            var retDataGELMNT1 = reader.ReadData("GELMNT1 ", new long[] { internalElementNumber });

            if (retDataGELREF1.Count > 0 && retDataGELMNT1.Count > 0)
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(retDataGELMNT1[0].Data);
                Gelref1 gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, retDataGELREF1[0].Data);

                // The returned arrays are indexed by node: x[i], y[i] and z[i] are UniX, UniY and
                // UniZ of the vector that applies to node i. The lists below are named ecc but
                // hold these vector components.
                var transnos = gelref1.Transno;

                var numberOfNodes = gelmnt1.NumberOfNodes;

                List<double> eccx = new List<double>(numberOfNodes);
                List<double> eccy = new List<double>(numberOfNodes);
                List<double> eccz = new List<double>(numberOfNodes);

                // Same rule as for eccentricities: a non-negative TransnoOpt is read once and
                // copied to every node, otherwise each Transno entry is read in turn.
                if (gelref1.TransnoOpt >= 0)
                {
                    AddGunivecFromFile(gelref1.TransnoOpt, eccx, eccy, eccz);
                    for (int i = 1; i < numberOfNodes; i++)
                    {
                        eccx.Add(eccx.First());
                        eccy.Add(eccy.First());
                        eccz.Add(eccz.First());
                    }
                }
                else
                {
                    foreach (var transno in transnos)
                    {
                        AddGunivecFromFile(transno, eccx, eccy, eccz);
                    }
                }

                orientation = (eccx.ToArray(), eccy.ToArray(), eccz.ToArray());

                return true;
            }

            orientation = (new double[0], new double[0], new double[0]);
            return false;          
        }

        /// <summary>
        /// This creates minimal set of SIF types to conform to standards
        /// </summary>
        public static void DisplacementResultCases(MELVENIX.Sesam.SifApi.Core.ISifDataWriter writer, int nResultCases, int nNodes, int dummyBasicLoadCaseNumber, bool addRBLODCMB = false, bool addSingleBgravLoadCase1 = false)
        {
            // The tabs are created before any Write of the same type, both here and in
            // SifResultsWriter; rvnoddis is sized by result cases and nodes, rdresref by result
            // cases.
            writer.CreateTab(SifDataTypes.rvnoddis, new long[] { nResultCases, nNodes }, 0);
            writer.CreateTab(SifDataTypes.rdresref, new long[] { nResultCases }, 0);
            writer.CreateTab(SifDataTypes.rdnodres, new long[] { 6 }, 0);

            if (addRBLODCMB)
            {
                // Only the tab is created here; SifResultsWriter writes one rblodcmb record per
                // result case after this call.
                writer.CreateTab(SifDataTypes.rblodcmb, new long[] { nResultCases }, 0);
            }

            if (addSingleBgravLoadCase1)
            {
                writer.CreateTab(SifDataTypes.bgrav, new long[] { dummyBasicLoadCaseNumber }, 0);                
                // The first value, 8, equals the length of the record written, which is the
                // convention rdnodres follows too.
                writer.Write(SifDataTypes.bgrav, [8, dummyBasicLoadCaseNumber, 0, 0, 0, 0, 0, 0]); //sets all accelerations on the Sesam input file to zero for the first load case
            }
            
            // Written once for the whole file, with 9 values; the six DOF entries list the same
            // order DX, DY, DZ, RX, RY, RZ that SifResultsWriter uses for each node's displacement
            // record.
            writer.Write(SifDataTypes.rdnodres, new double[] {
                    9,                   // number of parameters in card
                    6,                   // maximum number of deformation parameters
                    6,                   // actual number of deformation parameters
                    1,                   // first deformation parameter (DOFID 1 YES) where 1=X, 2=Y, 3=Z, 4=RX(Theta_x), 5=RY(Theta_y), 6=RZ(Theta_z)
                    2,                   // second deformation parameter (DOFID 2 YES) where 1=X, 2=Y, 3=Z, 4=RX(Theta_x), 5=RY(Theta_y), 6=RZ(Theta_z)
                    3,                   // third deformation parameter (DOFID 3 YES) where 1=X, 2=Y, 3=Z, 4=RX(Theta_x), 5=RY(Theta_y), 6=RZ(Theta_z)
                    4,                   // fourth deformation parameter (DOFID 4 YES) where 1=X, 2=Y, 3=Z, 4=RX(Theta_x), 5=RY(Theta_y), 6=RZ(Theta_z)
                    5,                   // fifth deformation parameter (DOFID 5 YES) where 1=X, 2=Y, 3=Z, 4=RX(Theta_x), 5=RY(Theta_y), 6=RZ(Theta_z)
                    6                    // sixth deformation parameter (DOFID 6 YES) where 1=X, 2=Y, 3=Z, 4=RX(Theta_x), 5=RY(Theta_y), 6=RZ(Theta_z)
                }, false);
        }

        /// <summary>
        /// Creates a tab for every data type in the specified FEM model file and copies all its data to the writer
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="femFileName">The source FEM model file</param>
        public static void InitializeFromFEMFile(ISifDataWriter writer, string femFileName)
        {
            // One finished flag is reused for every data type; each inner loop overwrites it.
            bool f;

            string dir = Guid.NewGuid().ToString();
            System.IO.Directory.CreateDirectory(dir);
            using (var reader = SesamDataFactory.CreateReader(dir, femFileName))
            {                
                var retRead = reader.CreateModel();
                if (retRead != 0)
                {
                    throw new Exception("Unable to create model for file " + femFileName);
                }

                // The first pass creates a tab for every data type listed in the reader's table of
                // contents, before the second pass copies any data.
                foreach (var x in reader.GetToc())
                {
                    // The index list is converted to long, the element type CreateTab takes, and
                    // the record count comes from the same entry.
                    writer.CreateTab(x.Key, x.Value.AllIndices.Select(item => (long)item).ToArray(), x.Value.Count);
                }



                // The name stands as written; this value goes to the same ReadAll parameter that
                // ReadAll(reader, datatype) sets to 1000.
                int timeOutMs = 10;
                foreach (var x in reader.GetToc())
                {
                    // Each data type gets its own SetFirstTimeReadAll before its batches are read,
                    // as in ReadAll(reader, datatype).
                    reader.SetFirstTimeReadAll(x.Key);
                    do
                    {
                        // Each batch goes to WriteData as returned, so data keeps the reader's
                        // order within each type.
                        var all = reader.ReadAll(x.Key, timeOutMs, out f);
                        writer.WriteData(x.Key, all);

                    } while (!f);
                }
            }
            DirectoryExtensions.DeleteFolder(dir);
        }

        /// <summary>
        /// Counts the elements and nodes in the input model file
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>A tuple with (number of elements, number of nodes) in the input model file</returns>
        /// <exception cref="Exception"></exception>
        public static (int internalElementNumbers, int internalNodeNumbers) GetNumberOfElementsAndNodes(string filename)
        {
            // Same temporary-directory pattern as GetNodeCoordinates(string, int[]); only the
            // record counts are read, not the records.
            string dir = Guid.NewGuid().ToString();
            Directory.CreateDirectory(dir);
            int numberOfGelmnt1;
            int numberOfGNODES;
            using (var reader = SesamDataFactory.CreateReader(dir, filename))
            {
                var x = reader.CreateModel();
                if (x != 0)
                {
                    throw new Exception("Unable to read model from file " + filename);
                }

                // The counts come back as a larger integer type and are cast to int.
                numberOfGNODES = (int)reader.GetCount("GNODE   ");
                numberOfGelmnt1 = (int)reader.GetCount("GELMNT1 ");
            }

            DirectoryExtensions.DeleteFolder(dir);
            // The order is elements first, then nodes, matching the tuple names that
            // SifResultsWriter.Initialize compares against.
            return (numberOfGelmnt1, numberOfGNODES);
        }

        /// <summary>
        /// Split the FEM filename into a directory and prefix part (depends on what the file containing beam type elements is called)
        /// </summary>
        public static bool SplitFemPath(string path, out string directory, out string prefix, out int elementType)
        {
            // The pattern is built from the file's own extension and ignores case, so "JobR12.FEM"
            // with extension ".FEM" matches with Job before R and 12 after it.
            string extension = System.IO.Path.GetExtension(path);
            Regex regex = new Regex(@"(.*)R(\d+)" + extension, RegexOptions.IgnoreCase);

            var filename = Path.GetFileName(path);
            directory = Path.GetDirectoryName(path);
            // Path.GetFileName returns null only for a null path, and that case alone gives
            // elementType -1.
            if (filename == null)
            {
                directory = null;
                prefix = null;
                elementType = -1;
                return false;
            }

            // Regex.Split keeps captured groups, so "JobR12.FEM" splits into "", "Job", "12", ""
            // and gives prefix "Job" and element type 12. The greedy first group means the last R
            // followed by digits is used.
            var split = regex.Split(filename);
            // A name that does not match splits into itself alone, so the length is 1; directory
            // is still set, prefix is null and elementType is 0.
            if (split.Length < 3)
            {
                prefix = null;
                elementType = 0;
                return false;
            }

            prefix = split[1];
            elementType = int.Parse(split[2]);
            return true;
        }

        /// <summary>
        /// Copy over all none load data from fem and stf, mesh and alpha files
        /// Beams are skipped from fem file - one special case, with external pressures as dummy beam types 1050
        /// </summary>
        /// <param name="inputFemFilePath"></param>
        /// <param name="outputFemFilePath"></param>
        public static void MoveModelCardsBetweenFiles(string inputFemFilePath, string outputFemFilePath, bool skipLoadsExceptForHydroDummyPressure=false)
        {
            // Copies every card the filter accepts from the input to the output, in file order.
            FileStream femReader = File.OpenRead(inputFemFilePath);
            StreamWriter destwriter = File.CreateText(outputFemFilePath);

            using (MELVENIX.Sesam.Sif.Decoder.SifReader reader = new MELVENIX.Sesam.Sif.Decoder.SifReader(femReader))
            {
                using (MELVENIX.Sesam.Sif.Decoder.SifWriter writer = new MELVENIX.Sesam.Sif.Decoder.SifWriter(destwriter.BaseStream))
                {
                    // IsSifLoadCard is the shouldWrite filter: a card is written when it returns
                    // true and counted as skipped when it returns false.
                    int skipped = WriteModelCards(reader, writer, IsSifLoadCard);
                    // The check comes after all accepted cards have already been written, so the
                    // output file exists even when this throws.
                    if (skipped > 0 && !skipLoadsExceptForHydroDummyPressure) throw new System.ApplicationException("Load data types detected on FEM file but skipLoadsExceptForHydroDummyPressure was false.");
                }
            }
        }

        /// <summary>
        /// Check if the Sif input card is a load data card or not (hence should be processed or not). Note: BEUSLO cards with Lotyp = 3 (if not, it's external pressure and can be ignored) 
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public static bool IsSifLoadCard(ISifData card)
        {
            // BEUSLO cards with Lotyp 3 are always kept; a BEUSLO card with any other Lotyp falls
            // through to the general data-type check below.
            if (card.Ident == "BEUSLO  ")
            {
                Beuslo beuslo = new Beuslo();
                beuslo.InitializeSif(card.Data);
                if (beuslo.Lotyp == 3)
                {
                    return true;
                }
            }
            else if (card.Ident == "TDLOAD  ")
                return true;

            // Any card that CoreDefinitions does not class as load data returns true and is kept.
            return !CoreDefinitions.IsSifLoadDataType(card.Ident);
        }

        /// <summary>
        /// Reads cards until EndOfFile, passes each to shouldWrite, writes accepted ones in the
        /// order read, and returns how many were rejected; an empty input returns 0.
        /// </summary>
        public static int WriteModelCards(ISifReader reader, ISifWriter writer, Func<ISifData, bool> shouldWrite)
        {
            int skipped = 0;

            while (!reader.EndOfFile)
            {
                var card = reader.ReadCard();

                if (!shouldWrite(card))
                {
                    skipped++;
                    continue;
                }

                writer.WriteCard(card);
            }

            return skipped;
        }
    }
}
