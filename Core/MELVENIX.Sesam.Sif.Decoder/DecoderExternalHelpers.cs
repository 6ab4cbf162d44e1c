/*
 * Static helpers over an ISifDataReader that turn its keyed tables (GELMNT1, GELREF1, GELTH,
 * GCOORD, GNODE, MISOSEL, RDRESREF) into element, node, thickness, material and result
 * collections. CreateModel opens a file and builds the reader's model. Every other method takes
 * that reader and either fetches single records through ReadData, with a three-slot key whose
 * first slot carries an element, node or geometry number, or scans a whole table with ReadAll.
 * Every ReadAll here is preceded by SetFirstTimeReadAll on the same table, so one reader can be
 * scanned again and again. Several methods return SortedDictionary maps between Elno and Elnox or
 * between Nodeno and Nodex, and later methods take those maps to turn caller ids into ReadData
 * keys. Missing tables and ambiguous lookups raise ApplicationException, while single-record
 * lookups made through First() fail with InvalidOperationException when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Globalization;

namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Has no fields; each method works only on the reader and collections it is given, and nothing
    /// is cached between calls.
    /// </summary>
    public static class DecoderExternalHelpers
    {
        /// <summary>
        /// Builds a reader for the file and returns it only after the reader's CreateModel has
        /// reported 0, so every reader handed back has a built model.
        /// </summary>
        public static ISifDataReader CreateModel(string pathAndName, string outputFolder)
        {
            var fileInfo = new System.IO.FileInfo(pathAndName);
            // The file must exist before the factory is called; a missing path is reported here,
            // and no reader is created for it.
            if (fileInfo.Exists) {
                //  create reader
                var sifDataReader = SifDataReaderFactory.Create(outputFolder, fileInfo, false);
                //  create model
                int diagnostic = sifDataReader.CreateModel();
                // A diagnostic of 0 is treated as success; any other value is put into the
                // exception text so the caller can see what the reader reported.
                if (diagnostic == 0)
                    return sifDataReader;
                else
                    throw new System.ApplicationException("DecoderExternalHelpers.CreateModel -- Model could not be built from data in file: " 
                        + pathAndName.ToString(CultureInfo.InvariantCulture) + ", diagnostic = " + diagnostic.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.CreateModel -- File not found: "+ pathAndName.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Finds the element's GELREF1 record and, for each number in its Geono list, the matching
        /// GELTH record, then expands the Th values into one thickness per node using the node
        /// count of the given element type.
        /// </summary>
        public static (List<Point> nodeCoordinates, List<double> nodeThicknesses) GetCoordinatesAndThickness(int elementNumber, CoreDefinitions.SesamFiniteElementType elementType, ISifDataReader sifDataReader)
        {
            List<Point> nodeCoordinates = new List<Point>();
            List<double> nodeThicknesses = new List<double>();
            // ReadData may return several records; only the first is used, and First() throws
            // InvalidOperationException when the element has no GELREF1 record.
            var gelref1Readers = sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1, new long[] { elementNumber, -1, -1 });
            var gelref1Reader = gelref1Readers.First();
            // The node count passed to Gelref1 comes from the elementType argument, not from the
            // file, so the argument must be the element's own type.
            Gelref1 gelref1 = new Gelref1((int)elementType, Gelmnt1.GetNumberOfNodes((int)elementType), gelref1Reader.Data, false);
            List<Gelth> gelth = new List<Gelth>();
            foreach (var geono in gelref1.Geono)
            {
                // Each Geono entry triggers its own lookup, so repeated entries are read
                // repeatedly; a number with no GELTH record fails in First().
                var gelthReaders = sifDataReader.ReadData(CoreDefinitions.NAMEGELTH, new long[] { geono, -1, -1 });
                var gelthReader = gelthReaders.First();
                gelth.Add(new Gelth(gelthReader.Data, false));
            }
            // Accepts either one GELTH per node, taken in Geono order, or a single GELTH shared by
            // all nodes: an 8-node type with one Th of 0.02 yields eight entries of 0.02, while
            // any other count, such as 3 for a 4-node type, is rejected.
            if (gelth.Count == Gelmnt1.GetNumberOfNodes((int)elementType))
            {
                nodeThicknesses.AddRange(gelth.Select(item => item.Th));
            }
            else if (gelth.Count == 1)
            {
                double thickness = gelth.First().Th;
                for (int i = 0; i < Gelmnt1.GetNumberOfNodes((int)elementType); i++)
                {
                    nodeThicknesses.Add(thickness);
                }
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesAndThickness -- Ambiguous number of nodal thicknesses given = " +
                    gelth.Count.ToString(CultureInfo.InvariantCulture));
            }

            return (nodeCoordinates, nodeThicknesses);
        }

        /// <summary>
        /// Returns the first GELMNT1 and the first GELREF1 record for the element, both unparsed;
        /// First() throws InvalidOperationException if either table has no record for that number.
        /// </summary>
        public static (ISifData Gelmnt1Reader, ISifData Gelref1Reader) ElementData(int elementNumber, ISifDataReader sifDataReader)
        {
            var gelmnt1Readers = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1, new long[] { elementNumber, -1, -1 });
            var gelref1Readers = sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1, new long[] { elementNumber, -1, -1 });

            return (gelmnt1Readers.First(), gelref1Readers.First());
        }

        /// <summary>
        /// Gathers what one element needs: its type, one coordinate per node in Nodin order, one
        /// thickness per node, and the material data from the MISOSEL record named by GELREF1's
        /// Matno. Each lookup must return exactly one record. A count of zero or of several raises
        /// an ApplicationException, so the out parameters carry values only when the method returns
        /// normally.
        /// </summary>
        public static void GetCoordinatesThicknessAndMaterial(int elementNumber,
            out CoreDefinitions.SesamFiniteElementType elementType, out List<Point> nodeCoordinates, out List<double> nodeThicknesses, out double[] misoselData,
            ISifDataReader sifDataReader)
        {
            var gelmnt1Readers = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1, new long[] { elementNumber, 0, 0 });
            var gelref1Readers = sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1, new long[] { elementNumber, 0, 0 });
            // Both element records must be unique; a count of 0 gets the same "Ambiguous" message
            // as a count of 2.
            if (gelmnt1Readers.Count == 1 && gelref1Readers.Count == 1)
            {
                Gelmnt1 gelmnt1 = new Gelmnt1(gelmnt1Readers[0].Data, false);
                elementType = gelmnt1.SesamFiniteElementType;
                nodeCoordinates = new List<Point>();
                // get node coordinates
                foreach (int id in gelmnt1.Nodin)
                {
                    var gcoordReaders = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD, new long[] { id, 0, 0 });
                    if (gcoordReaders.Count == 1)
                    {
                        Gcoord gcoord = new Gcoord(gcoordReaders[0].Data, false);
                        // Each Point carries the GCOORD record's own Nodeno next to its
                        // coordinates, and entries follow the order of Nodin.
                        nodeCoordinates.Add(new Point(gcoord.Nodeno, gcoord.Xcoord, gcoord.Ycoord, gcoord.Zcoord));
                    }
                    else
                    {
                        throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Ambiguous Gcoord in the test data.");
                    }
                }
                // get node thicknesses
                var gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, gelref1Readers[0].Data, false);
                // GeonoOpt selects how thickness is given. A positive value names one GELTH shared
                // by all nodes, a negative value means Geono holds one number per node, and zero
                // means no thickness at all. For example, GeonoOpt 7 on a 4-node element reads
                // GELTH 7 once and adds its Th four times.
                nodeThicknesses = new List<double>();
                if (gelref1.GeonoOpt > 0)
                {
                    var gelthReaders = sifDataReader.ReadData(CoreDefinitions.NAMEGELTH, new long[] { gelref1.GeonoOpt, 0, 0 });
                    if (gelthReaders.Count == 1)
                    {
                        Gelth gelth = new Gelth(gelthReaders[0].Data, false);
                        for (int i = 0; i < gelmnt1.Nodin.Length; i++)
                        {
                            nodeThicknesses.Add(gelth.Th);
                        }
                    }
                    else
                    {
                        throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Ambiguous Gelth in the test data.");
                    }
                }
                else if (gelref1.GeonoOpt < 0)
                {
                    // The per-node list must be exactly as long as Nodin, so thicknesses line up
                    // one to one with the coordinates gathered above.
                    if (gelref1.Geono.Length == gelmnt1.Nodin.Length)
                    {
                        foreach (int geono in gelref1.Geono)
                        {
                            var gelthReaders = sifDataReader.ReadData(CoreDefinitions.NAMEGELTH, new long[] { geono, 0, 0 });
                            if (gelthReaders.Count == 1)
                            {
                                Gelth gelth = new Gelth(gelthReaders[0].Data, false);
                                nodeThicknesses.Add(gelth.Th);
                            }
                            else
                            {
                                throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Ambiguous Gelth in the test data.");
                            }
                        }
                    }
                    else
                    {
                        throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Ambiguous Gelth in the test data.");
                    }
                }
                else
                {
                    throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Thickness is not given.");
                }
                // get the material data
                var misoselReaders = sifDataReader.ReadData(CoreDefinitions.NAMEMISOSEL, new long[] { gelref1.Matno, 0, 0 });
                // Material is keyed by GELREF1's Matno and returned as the array GetLfData
                // produces; no MISOSEL record and several records end in the same error.
                if (misoselReaders.Count == 1)
                {
                    Misosel misosel = new Misosel(misoselReaders[0].Data, false);
                    misoselData = misosel.GetLfData();
                }
                else
                {
                    throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Ambiguous Misosel or no Misosel in the test data.");
                }
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetCoordinatesThicknessAndMaterial - Ambiguous Gelmnt1 and/or Gelref1 in the test data.");
            }
        }

        /// <summary>
        /// Reads every RDRESREF record and keeps those whose TimeInstant falls inside a window
        /// widened to whole numbers. An empty table throws instead of returning an empty list.
        /// </summary>
        public static List<Rdresref> GetRdresref(ISifDataReader sifDataReader, double startTime, double stopTime, int timeIncrement = 1)
        {
            long count = sifDataReader.GetCount(CoreDefinitions.NAMERDRESREF);
            if (count > 0)
            {
                // this is needed in the case of repetitinve usage of the reader
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMERDRESREF);
                var numberOfRdresref = (int)count;
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMERDRESREF, numberOfRdresref, out bool completed);
                var rdresefList = new List<Rdresref>();
                foreach (var data in dataList)
                {
                    var rdresef = new Rdresref(data.Data);
                    var timeInstant = rdresef.TimeInstant;
                    // Start is floored and stop is ceiled, so startTime 2.5 and stopTime 7.2 keep
                    // instants from 2.0 through 8.0 inclusive, including 7.9, which lies past
                    // stopTime.
                    if (Math.Floor(startTime) <= timeInstant && timeInstant <= Math.Ceiling(stopTime))
                    {
                        rdresefList.Add(rdresef);
                    }
                }
                // Records keep the order ReadAll returns them in; the list can be empty when no
                // instant lies in the window, unlike an empty table, which throws.
                return rdresefList;
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetRdresref - No Rdresref in the test data.");
            }
        }

        /// <summary>
        /// Reads every RDRESREF record and drops the first startIndex of them. When addTimeInstant
        /// is set, each kept record's TimeInstant is overwritten with the running total of deltaT
        /// over all earlier records, counted from the very first record in the table. An empty
        /// table throws an ApplicationException.
        /// </summary>
        public static List<Rdresref> GetRdresref(ISifDataReader sifDataReader, int startIndex = 0, bool addTimeInstant = false, double deltaT = 0)
        {
            long count = sifDataReader.GetCount(CoreDefinitions.NAMERDRESREF);
            if (count > 0)
            {
                // this is needed in the case of repetitinve usage of the reader
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMERDRESREF);
                var numberOfRdresref = (int)count;
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMERDRESREF, numberOfRdresref, out bool completed);
                var rdresefList = new List<Rdresref>();
                int index = 0;
                double currentTime = 0;
                foreach (var data in dataList)
                {
                    // Skipped records still advance index and currentTime, so times stay tied to
                    // position in the table: with startIndex 2 and deltaT 0.5 the first kept
                    // record gets 1.0 and the next gets 1.5.
                    if (index >= startIndex)
                    {
                        var rdresef = new Rdresref(data.Data);
                        if (addTimeInstant)
                        {
                            // currentTime is a running sum rather than index multiplied by deltaT,
                            // so floating-point rounding of deltaT builds up over long result
                            // series.
                            rdresef.TimeInstant = currentTime;
                        }
                        rdresefList.Add(rdresef);
                    }
                    index++;
                    currentTime += deltaT;
                }
                return rdresefList;
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetRdresref - No Rdresref in the test data.");
            }
        }

        /// <summary>
        /// Returns every GELMNT1 record unparsed, in the order ReadAll yields them, asking for as
        /// many records as the table of contents counts.
        /// </summary>
        public static List<ISifData> GetElementSpec(ISifDataReader sifDataReader)
        {
            // The table's presence is checked in the TOC under the trimmed name; an absent table
            // throws instead of returning an empty list.
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGELMNT1);
                return sifDataReader.ReadAll(CoreDefinitions.NAMEGELMNT1, tabelOfContents.Count, out bool completed);
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetElementSpec - no GELMNT1 table");
        }

        /// <summary>
        /// Reads all GCOORD records and indexes the raw records by their own Nodeno; two records
        /// with the same Nodeno make SortedDictionary.Add throw ArgumentException.
        /// </summary>
        public static SortedDictionary<int, ISifData> GetNodeSpecSorted(ISifDataReader sifDataReader)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGCOORD.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGCOORD);
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMEGCOORD, tabelOfContents.Count, out bool completed);
                var sortedDictionary = new SortedDictionary<int, ISifData>();
                foreach (var data in dataList)
                {
                    Gcoord gcoord = new Gcoord(data.Data, false);
                    sortedDictionary.Add(gcoord.Nodeno, data);
                }
                return sortedDictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetNodeSpecSorted - no GCOORD table");
        }

        /// <summary>
        /// Returns the vector from the first node to the second, computed as second minus first:
        /// nodes at (1,0,0) and (4,2,0) give [3,2,0]. Either node missing from the dictionary
        /// throws.
        /// </summary>
        public static double[] GetVector(int firstNode, int secndNode, SortedDictionary<int, Gcoord> nodes)
        {
            if (nodes.TryGetValue(firstNode, out Gcoord xyz1) && nodes.TryGetValue(secndNode, out Gcoord xyz2))
            {
                return new double[]
                {
                xyz2.Xcoord - xyz1.Xcoord,
                xyz2.Ycoord - xyz1.Ycoord,
                xyz2.Zcoord - xyz1.Zcoord
                };
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetVector -- Cannot create double[] vector.");
            }
        }

        /// <summary>
        /// Computes the same difference as the overload above but parses both raw GCOORD records on
        /// every call, so repeated calls over one dictionary parse the same nodes again.
        /// </summary>
        public static double[] GetVector(int firstNode, int secndNode, SortedDictionary<int, ISifData> nodes)
        {
            if (nodes.TryGetValue(firstNode, out ISifData xyz1sif) && nodes.TryGetValue(secndNode, out ISifData xyz2sif))
            {
                Gcoord xyz1 = new Gcoord(xyz1sif.Data, false);
                Gcoord xyz2 = new Gcoord(xyz2sif.Data, false);
                return new double[]
                {
                xyz2.Xcoord - xyz1.Xcoord,
                xyz2.Ycoord - xyz1.Ycoord,
                xyz2.Zcoord - xyz1.Zcoord
                };
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetVector -- Cannot create double[] vector.");
            }
        }

        /// <summary>
        /// Builds, for each element in the given GELMNT1 list, its list of Th values keyed by Elno.
        /// All GELTH records are loaded once and indexed by Geono. Each element's GELREF1 is then
        /// read and resolved against that index, so no further GELTH reads go to the reader.
        /// </summary>
        public static SortedDictionary<int, List<double>> GetElementNodeThicknessSorted(List<ISifData> elements, ISifDataReader sifDataReader)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELREF1.Trim(), out ITableOfContents<int> toc2) 
                && sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELTH.Trim(), out ITableOfContents<int> toc))
            {
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGELTH);
                var gelthList = sifDataReader.ReadAll(CoreDefinitions.NAMEGELTH, toc.Count, out bool completed);
                // Both tables must hold data: GELREF1 is judged by its TOC count and GELTH by the
                // records actually read.
                if (toc2.Count > 0 && gelthList.Count > 0)
                {
                    var gelthSorted = new SortedDictionary<int, Gelth>();
                    foreach (var data in gelthList)
                    {
                        var gelth = new Gelth(data.Data, false);
                        // A repeated Geono among the GELTH records makes Add throw
                        // ArgumentException, so each number names one thickness.
                        gelthSorted.Add(gelth.Geono, gelth);
                    }
                    var sortedDictionary = new SortedDictionary<int, List<double>>();
                    foreach (var elset1 in elements)
                    {
                        var gelmnt1 = new Gelmnt1(elset1.Data, false);
                        var tmp = sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1, new long[] { gelmnt1.Elno, -1, -1 });
                        // Each element must have exactly one GELREF1 record; zero or several
                        // records both give the "ambiguous" error.
                        if (tmp.Count == 1)
                        {
                            var gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, tmp[0].Data, false);
                            // A positive GeonoOpt gives one shared Th repeated once per node: 3
                            // nodes and Th 0.01 give [0.01, 0.01, 0.01].
                            if (gelref1.GeonoOpt > 0)
                            {
                                if (gelthSorted.TryGetValue(gelref1.GeonoOpt, out Gelth gelth))
                                {
                                    var lst = new List<double>();
                                    for (int i = 0; i < gelmnt1.Nodin.Length; i++)
                                        lst.Add(gelth.Th);
                                    // An element that appears twice in the input makes Add throw,
                                    // because results are keyed by Elno.
                                    sortedDictionary.Add(gelmnt1.Elno, lst);
                                }
                                else
                                {
                                    throw new System.ApplicationException("DecoderExternalHelpers.GetElementNodeThicknessSorted - GELTH data not found.");
                                }
                            }
                            else if (gelref1.GeonoOpt < 0)
                            {
                                // A negative GeonoOpt gives one Th per Geono entry, in Geono
                                // order, so the list length follows Geono; any Geono absent from
                                // GELTH throws.
                                var lst = new List<double>();
                                foreach (int geono in gelref1.Geono)
                                {
                                    if (gelthSorted.TryGetValue(geono, out Gelth gelth))
                                    {
                                        lst.Add(gelth.Th);
                                    }
                                    else
                                    {
                                        throw new System.ApplicationException("DecoderExternalHelpers.GetElementNodeThicknessSorted - GELTH data not found.");
                                    }
                                }
                                sortedDictionary.Add(gelmnt1.Elno, lst);
                            }
                            else
                            {
                                throw new System.ApplicationException("DecoderExternalHelpers.GetElementNodeThicknessSorted - error GELREF1 Geono data.");
                            }
                        }
                        else
                        {
                            throw new System.ApplicationException("DecoderExternalHelpers.GetElementNodeThicknessSorted - ambiguous GELREF1 data.");
                        }
                    }
                    return sortedDictionary;
                }
                else
                {
                    throw new System.ApplicationException("DecoderExternalHelpers.GetElementNodeThicknessSorted - no GELREF1 and/or GELTH data.");
                }
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetElementNodeThicknessSorted - no GELREF1 and/or GELTH table.");
            }
        }

        /// <summary>
        /// Maps Nodeno to Nodex over the whole GNODE table, and a repeated Nodeno throws
        /// ArgumentException. GetExternalInternalNodeMap builds the reverse map from the same
        /// table.
        /// </summary>
        public static SortedDictionary<int, int> GetInternalExternalNodeMap(ISifDataReader sifDataReader)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGNODE.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var sortedDictionary = new SortedDictionary<int, int>();
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGNODE);
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMEGNODE, tabelOfContents.Count, out bool completed);
                foreach (var data in dataList)
                {
                    Gnode gnode = new Gnode(data.Data, false);
                    sortedDictionary.Add(gnode.Nodeno, gnode.Nodex);
                }
                return sortedDictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetExternalInternalNodeMap - no GNODE table");
        }

        /// <summary>
        /// Maps each key of nodeCoordinates to its Nodex by reading the GNODE record under that
        /// key. The keys are used as GNODE lookup numbers, which UpdateExternalInternalNodeMap
        /// checks against Nodeno, so they must be on the Nodeno side; GetNodeCoordinatesSorted with
        /// an element list yields such keys. No table check is made, so a key with no GNODE record
        /// fails in First().
        /// </summary>
        public static SortedDictionary<int, int> GetInternalExternalNodeMap(ISifDataReader sifDataReader, SortedDictionary<int, Gcoord> nodeCoordinates)
        {
            var sortedDictionary = new SortedDictionary<int, int>();
            long[] key = new long[] { -1, -1, -1 };
            foreach (var nc in nodeCoordinates)
            {
                key[0] = nc.Key;
                var gnodeList = sifDataReader.ReadData(CoreDefinitions.NAMEGNODE.Trim(), key);
                Gnode gnode = new Gnode(gnodeList.First().Data, false);
                sortedDictionary.Add(nc.Key, gnode.Nodex);
            }
            return sortedDictionary;
        }

        /// <summary>
        /// Extends two mirror maps, Nodex to Nodeno and Nodeno to Nodex, with the given node
        /// numbers. A node must be in both maps or in neither. Entries present in only one map
        /// throw. Absent nodes are added to both, and nodes already in both are left alone, so
        /// repeated numbers and repeated calls add nothing twice.
        /// </summary>
        public static void UpdateExternalInternalNodeMap(SortedDictionary<int, int> externalInternalNodeMap, SortedDictionary<int, int> internalExternalNodeMap, 
            ISifDataReader sifDataReader, int[] internalNodeNumbers)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGNODE.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                long[] key = new long[] { -1, -1, -1 };
                foreach (var nodeNumber in internalNodeNumbers)
                {
                    key[0] = nodeNumber;
                    var gnodeList = sifDataReader.ReadData(CoreDefinitions.NAMEGNODE.Trim(), key);
                    Gnode gnode = new Gnode(gnodeList.First().Data, false);
                    // The record returned for a number must carry that number as Nodeno; any other
                    // record means the lookup did not land on the requested node.
                    if(nodeNumber != gnode.Nodeno)
                        throw new System.ApplicationException("DecoderExternalHelpers.GetExternalInternalNodeMap - Inconsistent internal data.");
                    // Checks that the two maps agree about this node before either is changed:
                    // Nodex 501 present in the first map while Nodeno 12 is missing from the
                    // second throws.
                    if (externalInternalNodeMap.ContainsKey(gnode.Nodex) && !internalExternalNodeMap.ContainsKey(nodeNumber) ||
                        !externalInternalNodeMap.ContainsKey(gnode.Nodex) && internalExternalNodeMap.ContainsKey(nodeNumber))
                        throw new System.ApplicationException("DecoderExternalHelpers.GetExternalInternalNodeMap - Inconsistent internal data structures.");
                    if (!externalInternalNodeMap.ContainsKey(gnode.Nodex) && !internalExternalNodeMap.ContainsKey(nodeNumber))
                    {
                        externalInternalNodeMap.Add(gnode.Nodex, nodeNumber);
                        internalExternalNodeMap.Add(nodeNumber, gnode.Nodex);
                    }
                }
            }
            else
            {
                throw new System.ApplicationException("DecoderExternalHelpers.GetExternalInternalNodeMap - no GNODE table");
            }
        }

        /// <summary>
        /// Maps Nodex to Nodeno over the whole GNODE table, and a repeated Nodex throws
        /// ArgumentException. This matches the externalInternalNodeMap parameters below, whose
        /// values are used as GCOORD keys.
        /// </summary>
        public static SortedDictionary<int, int> GetExternalInternalNodeMap(ISifDataReader sifDataReader)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGNODE.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var sortedDictionary = new SortedDictionary<int, int>();
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGNODE);
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMEGNODE, tabelOfContents.Count, out bool completed);
                foreach (var data in dataList)
                {
                    Gnode gnode = new Gnode(data.Data, false);
                    sortedDictionary.Add(gnode.Nodex, gnode.Nodeno);
                }
                return sortedDictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetExternalInternalNodeMap - no GNODE table");
        }

        /// <summary>
        /// Builds the same mapping but only for the keys of nodeCoordinates, each looked up in
        /// GNODE as in the matching GetInternalExternalNodeMap overload and stored with Nodex as
        /// the key.
        /// </summary>
        public static SortedDictionary<int, int> GetExternalInternalNodeMap(ISifDataReader sifDataReader, SortedDictionary<int, Gcoord> nodeCoordinates)
        {
            var sortedDictionary = new SortedDictionary<int, int>();
            long[] key = new long[] { -1, -1, -1 };
            foreach (var nc in nodeCoordinates)
            {
                key[0] = nc.Key;
                var gnodeList = sifDataReader.ReadData(CoreDefinitions.NAMEGNODE.Trim(), key);
                Gnode gnode = new Gnode(gnodeList.First().Data, false);
                sortedDictionary.Add(gnode.Nodex, nc.Key);
            }
            return sortedDictionary;
        }

        /// <summary>
        /// Maps Elnox to Elno over all GELMNT1 records; the methods below read GELMNT1 and GELREF1
        /// by these values, and a repeated Elnox throws ArgumentException.
        /// </summary>
        public static SortedDictionary<int, int> GetExternalInternalElementMap(ISifDataReader sifDataReader)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var sortedDictionary = new SortedDictionary<int, int>();
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGELMNT1);
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMEGELMNT1, tabelOfContents.Count, out bool completed);
                foreach (var data in dataList)
                {
                    Gelmnt1 gelmnt1 = new Gelmnt1(data.Data, false);
                    sortedDictionary.Add(gelmnt1.Elnox, gelmnt1.Elno);
                }
                return sortedDictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetExternalInternalElementMap - no GELMNT1 table");
        }

        /// <summary>
        /// Reverse of GetExternalInternalElementMap: Elno to Elnox, built from the same full table
        /// scan.
        /// </summary>
        public static SortedDictionary<int, int> GetInternalExternalElementMap(ISifDataReader sifDataReader)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var sortedDictionary = new SortedDictionary<int, int>();
                sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGELMNT1);
                var dataList = sifDataReader.ReadAll(CoreDefinitions.NAMEGELMNT1, tabelOfContents.Count, out bool completed);
                foreach (var data in dataList)
                {
                    Gelmnt1 gelmnt1 = new Gelmnt1(data.Data, false);
                    sortedDictionary.Add(gelmnt1.Elno, gelmnt1.Elnox);
                }
                return sortedDictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetInternalExternalElementMap - no GELMNT1 table");
        }

        /// <summary>
        /// Returns parsed GELMNT1 records for caller ids in input order, translating each id
        /// through externalInternalElementMap first. An id missing from the map throws
        /// KeyNotFoundException, and a repeated id yields a repeated record. The TOC lookup only
        /// guards that the table exists.
        /// </summary>
        public static List<Gelmnt1> GetElementSpec(ISifDataReader sifDataReader, List<int> hotSpotPatchElements, 
            SortedDictionary<int, int> externalInternalElementMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var vectorOfGelmnt1 = new List<Gelmnt1>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var e in hotSpotPatchElements)
                {
                    key[0] = externalInternalElementMap[e];
                    var reader = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1.Trim(), key).First();
                    vectorOfGelmnt1.Add(new Gelmnt1(reader.Data, false));
                }
                return vectorOfGelmnt1;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetElementSpec - no GELMNT1 table");
        }

        /// <summary>
        /// Behaves like the GetElementSpec overload that takes hotSpotPatchElements, with the same
        /// translation, order and failure cases.
        /// </summary>
        public static List<Gelmnt1> GetElementSpecForListOfElements(ISifDataReader sifDataReader, List<int> listOfExternalFiniteElementIds,
            SortedDictionary<int, int> externalInternalElementMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var vectorOfGelmnt1 = new List<Gelmnt1>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var e in listOfExternalFiniteElementIds)
                {
                    key[0] = externalInternalElementMap[e];
                    var reader = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1.Trim(), key).First();
                    vectorOfGelmnt1.Add(new Gelmnt1(reader.Data, false));
                }
                return vectorOfGelmnt1;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetElementSpecForListOfElements - no GELMNT1 table");
        }

        /// <summary>
        /// Works like GetElementSpecForListOfElements but keys results by the translated number.
        /// Output is therefore sorted by that number rather than by input order, and a repeated
        /// caller id throws ArgumentException at Add.
        /// </summary>
        public static SortedDictionary<int, Gelmnt1> GetSortedElementSpecForListOfElements(ISifDataReader sifDataReader, IReadOnlyList<int> listOfExternalFiniteElementIds,
            SortedDictionary<int, int> externalInternalElementMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var sortedGelmnt1Dictionary = new SortedDictionary<int, Gelmnt1>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var e in listOfExternalFiniteElementIds)
                {
                    key[0] = externalInternalElementMap[e];
                    var reader = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1.Trim(), key).First();
                    sortedGelmnt1Dictionary.Add((int)key[0], new Gelmnt1(reader.Data, false));
                }
                return sortedGelmnt1Dictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetSortedElementSpecForListOfElements - no GELMNT1 table");
        }

        /// <summary>
        /// For each caller id, reads both GELMNT1 and GELREF1 under the translated number, because
        /// parsing GELREF1 needs the element type and node count held in GELMNT1. Only the parsed
        /// GELREF1 is kept, keyed by the translated number.
        /// </summary>
        public static SortedDictionary<int, Gelref1> GetSortedElementPropForListOfElements(ISifDataReader sifDataReader, IReadOnlyList<int> listOfExternalFiniteElementIds,
            SortedDictionary<int, int> externalInternalElementMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents) &&
                sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELREF1.Trim(), out ITableOfContents<int> tabelOfContents2))
            {
                var sortedGelref1Dictionary = new SortedDictionary<int, Gelref1>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var e in listOfExternalFiniteElementIds)
                {
                    key[0] = externalInternalElementMap[e];
                    var readerGelmnt1 = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1.Trim(), key).First();
                    var readerGelref1 = sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1.Trim(), key).First();
                    var gelmnt1 = new Gelmnt1(readerGelmnt1.Data, false);
                    sortedGelref1Dictionary.Add((int)key[0], new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, readerGelref1.Data, false));
                }
                return sortedGelref1Dictionary;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetSortedElementPropForListOfElements - no GELMNT1 or GELREF1 table");
        }

        /// <summary>
        /// Combines the two previous methods in one pass, so each element's GELMNT1 is read once
        /// and used both as a result and to parse its GELREF1; both dictionaries share the same
        /// keys.
        /// </summary>
        public static (SortedDictionary<int, Gelmnt1> sortedGelmnt1Dictionary ,SortedDictionary<int, Gelref1> sortedGelref1Dictionary) GetSortedElementSpecAndPropForListOfElements(ISifDataReader sifDataReader, IReadOnlyList<int> listOfExternalFiniteElementIds,
            SortedDictionary<int, int> externalInternalElementMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELMNT1.Trim(), out ITableOfContents<int> tabelOfContents) &&
                sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGELREF1.Trim(), out ITableOfContents<int> tabelOfContents2))
            {
                var sortedGelmnt1Dictionary = new SortedDictionary<int, Gelmnt1>();
                var sortedGelref1Dictionary = new SortedDictionary<int, Gelref1>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var e in listOfExternalFiniteElementIds)
                {
                    key[0] = externalInternalElementMap[e];
                    var readerGelmnt1 = sifDataReader.ReadData(CoreDefinitions.NAMEGELMNT1.Trim(), key).First();
                    var readerGelref1 = sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1.Trim(), key).First();
                    var gelmnt1 = new Gelmnt1(readerGelmnt1.Data, false);
                    sortedGelmnt1Dictionary.Add((int)key[0], gelmnt1);
                    sortedGelref1Dictionary.Add((int)key[0], new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, readerGelref1.Data, false));
                }
                return (sortedGelmnt1Dictionary, sortedGelref1Dictionary);
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetSortedElementSpecAndPropForListOfElements - no GELMNT1 or GELREF1 table");
        }

        /// <summary>
        /// Scans the GELMNT1 table for records whose Elnox is among the requested numbers and
        /// returns them, unparsed, together with an Elnox-to-Elno map. Requested numbers with no
        /// record are simply absent from the result, and nothing reports them.
        /// </summary>
        public static (List<ISifData> listOfSifGelmnt1, SortedDictionary<int, int> externalInternalFeIdMap) GetListOfGelmnt1(List<int> listOfExternalElementNumbers, ISifDataReader sifDataReader)
        {
            var listOfSifGelmnt1 = new List<ISifData>();
            var externalInternalFeIdMap = new SortedDictionary<int, int>();
            // Duplicates collapse here so the early stop below counts distinct ids: for input [5,
            // 7, 5] the set holds 2 entries, and the scan ends once both are found.
            var setOfElementNumbers = new SortedSet<int>();
            foreach (var e in listOfExternalElementNumbers)
            {
                setOfElementNumbers.Add(e);
            }
            sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGELMNT1);
            var gelmnt1List = sifDataReader.ReadAll(CoreDefinitions.NAMEGELMNT1, sifDataReader.GetCount(CoreDefinitions.NAMEGELMNT1), out bool completed);
            foreach (var gelmnt1 in gelmnt1List)
            {
                var g1 = new Gelmnt1(gelmnt1.Data, false);
                if (setOfElementNumbers.Contains(g1.Elnox))
                {
                    listOfSifGelmnt1.Add(gelmnt1);
                    // A second record with an Elnox already matched would make Add throw, since
                    // the map is keyed by Elnox.
                    externalInternalFeIdMap.Add(g1.Elnox, g1.Elno);
                    // Stops as soon as every distinct id has matched, so the rest of the table is
                    // not parsed; when some id is never found, the scan runs through all records.
                    if (listOfSifGelmnt1.Count >= setOfElementNumbers.Count)
                        break;
                }
            }
            return (listOfSifGelmnt1, externalInternalFeIdMap);
        }

        /// <summary>
        /// Pairs every GNODE record with the GCOORD record read under its Nodeno and keys the
        /// result by Nodex, so the map goes from Nodex to coordinates. A node without a GCOORD
        /// record fails in First() with InvalidOperationException.
        /// </summary>
        public static SortedDictionary<int, Gcoord> GetNodeCoordinatesSorted(ISifDataReader sifDataReader)
        {
            sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGNODE.Trim());
            var gnodeList = sifDataReader.ReadAll(CoreDefinitions.NAMEGNODE.Trim(), sifDataReader.GetCount(CoreDefinitions.NAMEGNODE.Trim()), out bool completed);
            long[] key = new long[] { -1, -1, -1 };
            var sortedGcoordDictionary = new SortedDictionary<int, Gcoord>();
            foreach (var g in gnodeList)
            {
                var gnode = new Gnode(g.Data, false);
                key[0] = gnode.Nodeno;
                var gcoordReader = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD.Trim(), key);
                sortedGcoordDictionary.Add(gnode.Nodex, new Gcoord(gcoordReader.First().Data, false));
            }
            return sortedGcoordDictionary;
        }

        /// <summary>
        /// Collects coordinates for the distinct nodes of the given elements, keyed by the Nodin
        /// numbers themselves. The ContainsKey check reads each shared node only once: two 4-node
        /// elements sharing an edge cause 6 reads, not 8.
        /// </summary>
        public static SortedDictionary<int, Gcoord> GetNodeCoordinatesSorted(ISifDataReader sifDataReader, List<Gelmnt1> elements)
        {
            var sortedGcoordDictionary = new SortedDictionary<int, Gcoord>();
            long[] key = new long[] { -1, -1, -1 };
            foreach (var element in elements)
            {
                foreach(var id in element.Nodin)
                {
                    if (!sortedGcoordDictionary.ContainsKey(id))
                    {
                        key[0] = id;
                        var gcoordReader = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD.Trim(), key);
                        sortedGcoordDictionary.Add(id, new Gcoord(gcoordReader.First().Data, false));
                    }
                }
            }
            return sortedGcoordDictionary;
        }

        /// <summary>
        /// Translates each caller node id through externalInternalNodeMap and returns the GCOORD
        /// records in input order. Unmapped ids throw KeyNotFoundException, and repeated ids give
        /// repeated entries.
        /// </summary>
        public static List<Gcoord> GetNodeCoordinatesForListOfNodes(ISifDataReader sifDataReader, List<int> listOfExternalFiniteElementNodeIds,
            SortedDictionary<int, int> externalInternalNodeMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGCOORD.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var vectorOfGcoord = new List<Gcoord>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var id in listOfExternalFiniteElementNodeIds)
                {
                    key[0] = externalInternalNodeMap[id];
                    var reader = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD.Trim(), key).First();
                    vectorOfGcoord.Add(new Gcoord(reader.Data, false));
                }
                return vectorOfGcoord;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetNodeCoordinatesForListOfNodes - no GCOORD table");
        }

        /// <summary>
        /// Works like the overload above but takes numbers that are already GCOORD keys, so no map
        /// is involved.
        /// </summary>
        public static List<Gcoord> GetNodeCoordinatesForListOfNodes(ISifDataReader sifDataReader, List<int> listOfInternalFiniteElementNodeIds)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGCOORD.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var vectorOfGcoord = new List<Gcoord>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var id in listOfInternalFiniteElementNodeIds)
                {
                    key[0] = id;
                    var reader = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD.Trim(), key).First();
                    vectorOfGcoord.Add(new Gcoord(reader.Data, false));
                }
                return vectorOfGcoord;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetNodeCoordinatesForListOfNodes - no GCOORD table");
        }

        /// <summary>
        /// Walks the nodes of the given elements. For each distinct Nodin number it stores the raw
        /// GCOORD record under that number and adds the matching GNODE Nodex-to-Nodeno pair. Each
        /// lookup must return exactly one record.
        /// </summary>
        public static (SortedDictionary <int, ISifData> sortedListOfGcoord, SortedDictionary<int, int> sortedListOfInternalNodeId) GetSortedListOfSifGcoord(List<ISifData> listOfSifGelmnt1, ISifDataReader sifDataReader)
        {
            var sortedListOfGcoord = new SortedDictionary<int, ISifData>();
            var sortedExternalInternalNodeId = new SortedDictionary<int, int>();
            foreach (var gelmnt1 in listOfSifGelmnt1)
            {
                var g1 = new Gelmnt1(gelmnt1.Data, false);
                foreach (var id in g1.Nodin)
                {
                    // The GCOORD dictionary doubles as the visited set, so each node's GNODE pair
                    // is added once; without this check, a node shared by two elements would make
                    // the second Add throw.
                    if (!sortedListOfGcoord.ContainsKey(id))
                    {
                        var gcoord = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD, new long[] { id, 0, 0 });
                        if (gcoord.Count == 1)
                            sortedListOfGcoord.Add(id, gcoord[0]);
                        else
                            throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGcoord - Ambiguous Gcoord in the test data.");
                        var gnode = sifDataReader.ReadData(CoreDefinitions.NAMEGNODE, new long[] { id, 0, 0 });
                        if (gnode.Count == 1)
                        {
                            var g2 = new Gnode(gnode[0].Data, false);
                            sortedExternalInternalNodeId.Add(g2.Nodex, g2.Nodeno);
                        }
                        else
                        {
                            throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGcoord - Ambiguous Gnode in the test data.");
                        }
                    }
                }
            }
            return (sortedListOfGcoord, sortedExternalInternalNodeId);
        }

        /// <summary>
        /// Collects element nodes as in the overload above, then checks the caller's node list:
        /// each id must map through externalInternalNodeMap and must already be one of the element
        /// nodes.
        /// </summary>
        public static (SortedDictionary<int, ISifData> sortedListOfGcoord, SortedDictionary<int, int> sortedListOfInternalNodeId) GetSortedListOfSifGcoord(List<ISifData> listOfSifGelmnt1, 
            List<int> listOfExternalNodeNumbers, SortedDictionary<int, int> externalInternalNodeMap, ISifDataReader sifDataReader)
        {
            var sortedListOfGcoord = new SortedDictionary<int, ISifData>();
            var sortedExternalInternalNodeId = new SortedDictionary<int, int>();
            foreach (var gelmnt1 in listOfSifGelmnt1)
            {
                var g1 = new Gelmnt1(gelmnt1.Data, false);
                foreach (var id in g1.Nodin)
                {
                    AddNodeIfItIsNotPresent(id, sortedListOfGcoord, sortedExternalInternalNodeId, sifDataReader);
                }
            }
            // detached hot spot nodes are added
            foreach (var externalNodeId in listOfExternalNodeNumbers)
            {
                if (externalInternalNodeMap.ContainsKey(externalNodeId))
                {
                    // AddNodeIfItIsNotPresent returns true only when it had to add the node, which
                    // here means the node lies on none of the given elements, so that case throws.
                    if (AddNodeIfItIsNotPresent(externalInternalNodeMap[externalNodeId], sortedListOfGcoord, sortedExternalInternalNodeId, sifDataReader))
                    {
                        throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGcoord - Node not attached to element mesh found, NodeId = " +
                            externalNodeId.ToString(CultureInfo.InvariantCulture) + System.Environment.NewLine + " Currently this is an error - might be legal when detached hot spot node is implemented.");
                    }
                }
                else
                    throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGcoord - Internal node number not found for external node = "
                        + externalNodeId.ToString(CultureInfo.InvariantCulture));
            }
            return (sortedListOfGcoord, sortedExternalInternalNodeId);
        }

        /// <summary>
        /// Adds the node's raw GCOORD record and its GNODE pair when the node is not yet held, and
        /// returns true only in that case; a node already held returns false without any reads.
        /// Presence is tested on the GCOORD dictionary alone, so the two dictionaries must be
        /// filled together.
        /// </summary>
        private static bool AddNodeIfItIsNotPresent(int nodeId, SortedDictionary<int, ISifData> sortedListOfGcoord, SortedDictionary<int, int> sortedExternalInternalNodeId,
            ISifDataReader sifDataReader)
        {
            bool found = false;
            if (!sortedListOfGcoord.ContainsKey(nodeId))
            {
                found = true;
                var gcoord = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD, new long[] { nodeId, 0, 0 });
                if (gcoord.Count == 1)
                    sortedListOfGcoord.Add(nodeId, gcoord[0]);
                else
                    throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGcoord.AddNodeIfItIsNotPresent - Ambiguous Gcoord in the test data.");
                var gnode = sifDataReader.ReadData(CoreDefinitions.NAMEGNODE, new long[] { nodeId, 0, 0 });
                if (gnode.Count == 1)
                {
                    var g2 = new Gnode(gnode[0].Data, false);
                    sortedExternalInternalNodeId.Add(g2.Nodex, g2.Nodeno);
                }
                else
                {
                    throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGcoord.AddNodeIfItIsNotPresent - Ambiguous Gnode in the test data.");
                }
            }
            return found;
        }

        /// <summary>
        /// Works like GetNodeCoordinatesForListOfNodes with a map but keys results by the
        /// translated number, so they come back sorted by it, and a repeated caller id throws
        /// ArgumentException at Add.
        /// </summary>
        public static SortedDictionary<int, Gcoord> GetSortedNodeCoordinatesForListOfNodes(ISifDataReader sifDataReader, List<int> listOfExternalFiniteElementNodeIds,
            SortedDictionary<int, int> externalInternalNodeMap)
        {
            if (sifDataReader.GetToc().TryGetValue(CoreDefinitions.NAMEGCOORD.Trim(), out ITableOfContents<int> tabelOfContents))
            {
                var sortedVectorOfGcoord = new SortedDictionary<int, Gcoord>();
                long[] key = new long[] { -1, -1, -1 };
                foreach (var id in listOfExternalFiniteElementNodeIds)
                {
                    key[0] = externalInternalNodeMap[id];
                    var reader = sifDataReader.ReadData(CoreDefinitions.NAMEGCOORD.Trim(), key).First();
                    sortedVectorOfGcoord.Add(externalInternalNodeMap[id], new Gcoord(reader.Data, false));
                }
                return sortedVectorOfGcoord;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetNodeCoordinatesForListOfNodes - no GCOORD table");
        }

        /// <summary>
        /// Returns, for each key in nodes, the raw GELTH record that applies to that node. Records
        /// are resolved over all elements of the model, not only those that contain the given
        /// nodes. Only the keys of nodes are used, and they are matched against Nodin numbers.
        /// </summary>
        public static SortedDictionary<int, ISifData> GetSortedListOfSifGelth(SortedDictionary<int, ISifData> nodes, ISifDataReader sifDataReader)
        {
            var gelthSorted = new SortedDictionary<int, ISifData>();
            sifDataReader.SetFirstTimeReadAll(CoreDefinitions.NAMEGELTH);
            var numberOfGelth = (int)sifDataReader.GetCount(CoreDefinitions.NAMEGELTH);
            var gelthList = sifDataReader.ReadAll(CoreDefinitions.NAMEGELTH, numberOfGelth, out bool completed);
            foreach (var data in gelthList)
            {
                var gelth = new Gelth(data.Data, false);
                // Duplicate Geono values are refused so that each number names exactly one record.
                if (!gelthSorted.ContainsKey(gelth.Geono))
                {
                    gelthSorted.Add(gelth.Geono, data);
                }
                else
                {
                    throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGelth - Ambiguous Gelth in the data.");
                }
            }
            // Each node gets the thickness record of the first element, in element order, that
            // holds it: the element's one record, or the node's own where the element gives one
            // per node. Elements whose geometry number names no thickness record, such as beams,
            // are passed over, and a node on none of the others keeps the lowest-numbered record.
            if (gelthSorted.Count > 0)
            {
                // SortedDictionary enumerates in key order, so this fallback is the GELTH record
                // with the lowest Geono.
                var gelthData = gelthSorted.First().Value;
                var nodeGeono = new Dictionary<int, int>();
                // GetElementSpec rescans the whole GELMNT1 table, and each element's GELREF1 is
                // read by Elno; an element without a GELREF1 record fails in First().
                foreach (var element in GetElementSpec(sifDataReader))
                {
                    var gelmnt1 = new Gelmnt1(element.Data, false);
                    var gelref1 = new Gelref1(gelmnt1.Eltyp, gelmnt1.NumberOfNodes, sifDataReader.ReadData(CoreDefinitions.NAMEGELREF1, new long[] { gelmnt1.Elno, -1, -1 }).First().Data, false);
                    for (int i = 0; i < gelmnt1.Nodin.Length; i++)
                    {
                        // Per-node numbers are indexed by node position, so Geono must have at
                        // least as many entries as Nodin. A GeonoOpt of zero is used as it stands
                        // and matches only a GELTH record whose Geono is 0.
                        var geono = gelref1.GeonoOpt < 0 ? gelref1.Geono[i] : gelref1.GeonoOpt;
                        // TryAdd keeps the first match: node 11 seen on element A with shared
                        // record 3 and later on element B with per-node record 5 stays at 3.
                        if (gelthSorted.ContainsKey(geono))
                            nodeGeono.TryAdd(gelmnt1.Nodin[i], geono);
                    }
                }
                var sortedCopy = new SortedDictionary<int, ISifData>();
                foreach (var node in nodes)
                {
                    // Values are unparsed GELTH records, so callers parse Th themselves; the
                    // result has exactly the keys of nodes.
                    sortedCopy.Add(node.Key, nodeGeono.TryGetValue(node.Key, out var geono) ? gelthSorted[geono] : gelthData);
                }
                return sortedCopy;
            }
            throw new System.ApplicationException("DecoderExternalHelpers.GetSortedListOfSifGelth - No GELTH data found.");
        }
    }
}
