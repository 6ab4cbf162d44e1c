/*
 * Presents a Sesam SIF finite element model through one interface for elements, nodes, result
 * cases and results. The model can be a single file or a super-element hierarchy flattened into
 * one numbering. CreateModel must run first. It opens the main reader, then either sizes plain id
 * collections from record counts or, for a file with HIERARCH records but no GELMNT1 records,
 * gives the elements and nodes of the leaf super-elements consecutive global ids, each mapped to a
 * sub-reader, a local id and an IHREF. Getters try those maps before the regular collections.
 * Geometry read from sub-models is moved into the global frame with per-IHREF transformations.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.IO;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
    public class FiniteElementModel : IFiniteElementModel, IDisposable
    {
        private const string Comma = ", ";
        private const string Space3 = "   ";
        
        /// <summary>
        /// Id collections behind the count properties and the Get...Ids accessors. The constructor
        /// makes empty ones. CreateModel replaces them with count-sized collections or, for a
        /// super-element model, with collections over the global id keys.
        /// </summary>
        private IFiniteElementCollection _listOfFiniteElementIds;
        private IFiniteElementCollection _listOfFiniteElementNodeIds;
        private IFiniteElementCollection _listOfFiniteElementResultCaseIds;
        /// <summary>
        /// Caches used only by the regular result path: raw RDIELCOR records keyed by Icoref, and
        /// parsed Rdpoints keyed by RdpointsKey. Lazy defers creating the dictionaries until first
        /// use, and the Clear methods empty them without forcing creation.
        /// </summary>
        private readonly Lazy<SortedDictionary<int, ISifData>> _listOfRdielcor = new Lazy<SortedDictionary<int, ISifData>>();
        private readonly Lazy<SortedDictionary<ComparablePair<int>, Rdpoints>> _listOfRdpoints = new Lazy<SortedDictionary<ComparablePair<int>, Rdpoints>>();

        /// <summary>
        /// Main reader created by CreateModel. Until that call, the count properties, result
        /// getters and CoreModel have no reader behind them.
        /// </summary>
        private ISifDataReader _model;
        private readonly string _userFolder;

        /// <summary>
        /// Elements built by GetFiniteElement, keyed by the number asked for. In a super-element
        /// model the cached instances already hold globally transformed coordinates, so a repeat
        /// call must be served from here rather than transformed again.
        /// </summary>
        private ConcurrentDictionary<int, IFiniteElement> _elementCache = new ConcurrentDictionary<int, IFiniteElement>();

        // Super-element flattening state (null if not a super-element model)
        private ISuperElementAssemblyReader _assemblyReader;
        private bool _isSuperElementModel;
        /// <summary>
        /// Global id mapped to the sub-reader holding the record, its local id in that reader
        /// (numbered from 1 in each sub-model), and the IHREF of the owning super-element. _nodeMap
        /// uses the same shape for nodes.
        /// </summary>
        private Dictionary<long, (ISifDataReader Reader, long LocalId, int Ihref)> _elementMap;
        private Dictionary<long, (ISifDataReader Reader, long LocalId, int Ihref)> _nodeMap;
        /// <summary>
        /// IHREF mapped to the composed local-to-top transformation array. The rotation code reads
        /// indices 0-2, 4-6 and 8-10 of it as the 3x3 block of a column-major 4x4 matrix.
        /// </summary>
        private Dictionary<int, double[]> _localToGlobalTransforms;
        /// <summary>
        /// IHREF mapped to the result reader of that super-element. An IHREF is absent when its
        /// result reader could not be opened, and element or node results for it then come back
        /// null.
        /// </summary>
        private Dictionary<int, ISifDataReader> _resultReaderMap;
        /// <summary>
        /// Set by CreateModel and handed to the assembly reader factory when the hierarchy is
        /// flattened.
        /// </summary>
        private string _modelFilePath;

        public int Id { get; } = -1;

        /// <summary>
        /// Only stores the folder and creates empty id collections; no file is opened until
        /// CreateModel.
        /// </summary>
        public FiniteElementModel(string userFolder, int maxNumberOfDataInMemory)
        {
            _userFolder = userFolder;
            _listOfFiniteElementIds = new FiniteElementCollection(0);
            _listOfFiniteElementNodeIds = new FiniteElementCollection(0);
            _listOfFiniteElementResultCaseIds = new FiniteElementCollection(0);
            // Starts false, so RDIELCOR extrapolation matrices are not computed until a caller
            // sets the flag.
            ComputeExtrapolationMatrix = false;
        }

        public int NumberOfFiniteElements
        {
            get { return (int)_listOfFiniteElementIds.Count; }
        }

        public int NumberOfFiniteElementNodes
        {
            get { return (int)_listOfFiniteElementNodeIds.Count; }
        }

        public int NumberOfNodesWithBoundaryConditions
        {
            get { return 0; }
        }

        public int NumberOfNodesWithTransformations
        {
            get { return 0; }
        }

        public int NumberOfResultCases
        {
            get { return (int)_listOfFiniteElementResultCaseIds.Count; }
        }

        public long TotalNumberOfFiniteElementNodeResults
        {
            get
            {
                // In a super-element model the count is summed over the distinct result readers;
                // otherwise it is the record count of the main reader.
                if (_isSuperElementModel)
                    return SumAcrossResultReaders("RVNODDIS");
                return _model.GetCount("RVNODDIS");
            }
        }

        public long TotalNumberOfFiniteElementResults
        {
            get
            {
                if (_isSuperElementModel)
                    return SumAcrossResultReaders("RVSTRESS");
                return _model.GetCount("RVSTRESS");
            }
        }

        public long TotalNumberOfFiniteElementBeamResults
        {
            get
            {
                if (_isSuperElementModel)
                    return SumAcrossResultReaders("RVFORCES");
                return _model.GetCount("RVFORCES");
            }
        }

        public IFiniteElementCollection GetFiniteElementIds
        {
            get { return _listOfFiniteElementIds; }
        }

        public IFiniteElementCollection GetFiniteElementNodeIds
        {
            get { return _listOfFiniteElementNodeIds; }
        }

        public IFiniteElementCollection GetFiniteElementResultCaseIds
        {
            get { return _listOfFiniteElementResultCaseIds; }
        }

        /// <summary>
        /// Read all the data defining the finite element with element number = elementNumber
        /// </summary>
        public IFiniteElement GetFiniteElement(int elementNumber)
        {
            IFiniteElement element;

            // The cache is checked first, so a repeated number returns the stored instance without
            // reading or transforming it again.
            if (_elementCache.TryGetValue(elementNumber, out element))
                return element;

            // A super-element element is read from its sub-reader by local id, and its nodes and
            // eccentricities are then mutated into the global frame. Caching it afterwards keeps a
            // second call from applying the transformation twice.
            if (_isSuperElementModel && _elementMap != null && _elementMap.TryGetValue(elementNumber, out var mapping))
            {
                element = FiniteElementCreator.GetFiniteElement((int)mapping.LocalId, mapping.Reader);
                if (element != null)
                {
                    TransformFiniteElementNodes(element, mapping.Ihref);
                    TransformFiniteElementEccentricities(element, mapping.Ihref);
                    // The sub-SIF reports the element's LOCAL id in GELMNT1.ELNO
                    // (== 1..N for every sub-model). Overwrite that with the
                    // element's flattened GLOBAL id.
                    if (element.ElementDataDefinition is Gelmnt1 gelmnt1)
                        gelmnt1.Elno = elementNumber;
                    _elementCache.TryAdd(elementNumber, element);
                }
                return element;
            }

            // Regular path: the number must be known to the id collection, and the element is read
            // from the main reader under that same number.
            if (_listOfFiniteElementIds.ContainsKey(elementNumber))
            {
                element = FiniteElementCreator.GetFiniteElement(elementNumber, _model);
                _elementCache.TryAdd(elementNumber, element);
                return element;
            }

            // A number found in neither the map nor the collection gives null rather than an
            // exception.
            return null;
        }

        /// <summary>
        /// Returns Sesam core element and material for a given element id.
        /// </summary>
        /// <param name="elementNumber">The id of a Sesam element in the core model.</param>
        /// <param name="delta">
        /// Value passed on to the creation of the core element and material.
        /// </param>
        /// <returns>
        /// The core element and its material.
        /// </returns>
        public (ISesamCoreElement, ISesamCoreMaterial) GetSesamCoreElement(int elementNumber, double delta)
        {
            // A super-element element is resolved to its sub-reader and local id. Unlike
            // GetFiniteElement, this path neither caches the pair nor applies a frame
            // transformation to it.
            if (_isSuperElementModel && _elementMap != null && _elementMap.TryGetValue(elementNumber, out var mapping))
            {
                return FiniteElementCreator.GetSesamCoreElementAndMaterial(
                    (int)mapping.LocalId, mapping.Reader, delta);
            }

            return FiniteElementCreator.GetSesamCoreElementAndMaterial(elementNumber, _model, delta);
        }

        /// <summary>
        /// Read all the data defining the finite element node with node number = nodeNumber
        /// </summary>
        public IFiniteElementNode GetFiniteElementNode(int nodeNumber, int geono = -1)
        {
            // Nodes are not cached, so each call reads a fresh node from the sub-reader and
            // transforms its coordinates exactly once. The -1 argument is passed to the creator as
            // it stands.
            if (_isSuperElementModel && _nodeMap != null && _nodeMap.TryGetValue(nodeNumber, out var mapping))
            {
                var node = FiniteElementNodeCreator.GetFiniteElementNode((int)mapping.LocalId, mapping.Reader, geono, -1);
                if (node != null)
                    TransformNodeCoordinates(node, mapping.Ihref);
                return node;
            }

            if (_listOfFiniteElementNodeIds.ContainsKey(nodeNumber))
                return FiniteElementNodeCreator.GetFiniteElementNode(nodeNumber, _model, geono, -1);

            return null;
        }

        /// <summary>
        /// Read all the data defining the finite element result case with result number = resultCaseNumber
        /// </summary>
        public IFiniteElementResultCase GetFiniteElementResultCase(int resultCaseNumber)
        {
            // The result case must be known to the id collection. Its RDRESREF record is read
            // through GetResultReader, which in a super-element model is the first result reader
            // the map enumerates. Exactly one record is expected; any other count throws.
            if (_listOfFiniteElementResultCaseIds.ContainsKey(resultCaseNumber))
            {
                var listOfRdresref =
                    GetResultReader().ReadData("RDRESREF",
                    new long[] { resultCaseNumber, -1, -1 });

                if (listOfRdresref.Count == 1) // Sanity test!
                    return FiniteElementResultCaseFactory.Create(new Rdresref(listOfRdresref[0].Data));

                throw new ApplicationException("FiniteElementModel.GetFiniteElementNode -- Errors in finite element result data structures");
            }

            return null;
        }

        /// <summary>
        /// Read all the data defining the finite element node results with result number = resultCaseNumber and node number = nodeNumber
        /// </summary>
        public IFiniteElementNodeResult GetFiniteElementNodeAcceleration(int nodeNumber, int resultCaseNumber)
        {
            // The pair's key is the value record and its value the RDNODRES definition. The
            // acceleration, displacement and velocity getters differ only in the data type name
            // and the wrapper they build.
            var nodeRes = this.GetFiniteElementNodeResult("RVNODACC", nodeNumber, resultCaseNumber);

            if (nodeRes == null)
                return null; // No such result exists!

            return new FiniteElementNodeAccelerationResult(
                       new Rvnodacc(nodeRes.Value.Key.Icompl != 0, nodeRes.Value.Key.GetLfData()),
                       nodeRes.Value.Value);
        }

        /// <summary>
        /// Read all the data defining the finite element node results with result number = resultCaseNumber and node number = nodeNumber
        /// </summary>
        public IFiniteElementNodeResult GetFiniteElementNodeDisplacement(int nodeNumber, int resultCaseNumber)
        {
            var nodeRes = GetFiniteElementNodeResult("RVNODDIS", nodeNumber, resultCaseNumber);

            if (nodeRes == null)
                return null; // No such result exists!

            return new FiniteElementNodeDisplacementResult(
                       new Rvnoddis(nodeRes.Value.Key.Icompl != 0, nodeRes.Value.Key.GetLfData()),
                       nodeRes.Value.Value);
        }

        /// <summary>
        /// Read all the data defining the finite element node results with result number = resultCaseNumber and node number = nodeNumber
        /// </summary>
        public IFiniteElementNodeResult GetFiniteElementNodeVelocity(int nodeNumber, int resultCaseNumber)
        {
            var nodeRes = GetFiniteElementNodeResult("RVNODVEL", nodeNumber, resultCaseNumber);

            if (nodeRes == null)
                return null; // No such result exists!

            return new FiniteElementNodeVelocityResult(
                       new Rvnodvel(nodeRes.Value.Key.Icompl != 0, nodeRes.Value.Key.GetLfData()),
                       nodeRes.Value.Value);
        }

        /// <summary>
        /// Read all the data defining the finite element stress results with result number = resultCaseNumber and element number = elementNumber
        /// </summary>
        public IFiniteElementResult GetFiniteElementStress(int elementNumber, int resultCaseNumber)
        {
            // The stress, strain and force getters each pass a matching RV value type and RD
            // definition type. A missing element or value record gives null, while a missing
            // result case throws inside GetResultCase.
            var elementResults = this.GetFiniteElementResult<Rdstress>(
                                     "RVSTRESS", "RDSTRESS", elementNumber, resultCaseNumber);

            if (elementResults == null)
                return null; // No such result exists!

            return new FiniteElementResult(elementResults);
        }

        /// <summary>
        /// Read all the data defining the finite element strain results with result number = resultCaseNumber and element number = elementNumber
        /// </summary>
        public IFiniteElementResult GetFiniteElementStrain(int elementNumber, int resultCaseNumber)
        {
            var elementResults = this.GetFiniteElementResult<Rdstrain>(
                                     "RVSTRAIN", "RDSTRAIN", elementNumber, resultCaseNumber);

            if (elementResults == null)
                return null; // No such result exists!

            return new FiniteElementResult(elementResults);
        }

        /// <summary>
        /// Read all the data defining the finite element force results with result number = resultCaseNumber and element number = elementNumber
        /// Applicable for truss (Applicable from Verion 5.3) and beam elements.
        /// </summary>
        public IFiniteElementResult GetFiniteElementForce(int elementNumber, int resultCaseNumber)
        {
            var elementResults = this.GetFiniteElementResult<Rdforces>(
                                     "RVFORCES", "RDFORCES", elementNumber, resultCaseNumber);

            if (elementResults == null)
                return null; // No such result exists!

            return new FiniteElementResult(elementResults);
        }

        public void GetFiniteElementBeamEnd(
            SortedDictionary<int, IFiniteElementBeamEnd> beamEndData, int node, List<int> connectedBeamIds)
        {
            var listOfGbeamgArea = new SortedDictionary<int, double>(); // The geometry ids are reused for many elements
            // One id array is reused for every read, and only index 0 is set per read.
            // GetBeamCrossSectionData overwrites index 0 with the geometry number; the loop sets
            // it again before the next element is read.
            long[] id = new long[3] { -1, -1, -1 };
            foreach (int elementEntry in connectedBeamIds)
            {
                // Elements already present in beamEndData are left as they are; only new ones are
                // read and added.
                if (!beamEndData.ContainsKey(elementEntry))
                {                                        
                    id[0] = elementEntry;
                    // These reads go through the main reader with the element number as given, and
                    // only the first record returned by each is used.
                    var listOfGelmnt1 = CoreModel.ReadData("GELMNT1 ", id);
                    var listOfGelref1 = CoreModel.ReadData("GELREF1 ", id);
                    var gelmnt1 = new Gelmnt1(listOfGelmnt1[0].Data, false);
                    var gelref1 = new Gelref1(
                        gelmnt1.Eltyp, gelmnt1.NumberOfNodes, listOfGelref1[0].Data, false);

                    // Check which end of the beam is connected to the node
                    int end = (gelmnt1.Nodin[0] == node) ? 1 : 2;
                    if(end == 2 && gelmnt1.Nodin[1] != node)
                        throw new ApplicationException("FiniteElementModel.GetFiniteElementBeamEnd - Element = " +
                            elementEntry.ToString(CultureInfo.InvariantCulture) +
                            ", is not connected to Node = " + node.ToString(CultureInfo.InvariantCulture));

                    double area = GetBeamCrossSectionData(elementEntry, gelref1, listOfGbeamgArea, id);  
                    beamEndData.Add(elementEntry,
                        FiniteElementBeamEndFactory.Create(end, area));
                }
            }
        }

        /// <summary>
        /// A flag to indicate if an extrapolation matrix should be
        /// computed or not. (Slows down the result reading a little)
        /// </summary>
        public bool ComputeExtrapolationMatrix { get; set; }

        public IFiniteElementResult GetFiniteElementResult(int elementNumber, int resultCaseNumber)
        {
            var elementType = GetFiniteElementType(elementNumber);
            RvElementResults elementResults;

            // The element type selects the basic result kind. Stress-type elements read
            // RVSTRESS/RDSTRESS and force-type elements read RVFORCES/RDFORCES. Any other basic
            // type, including whatever an unknown element maps to, throws NotImplementedException.
            switch (FiniteElementDefinitions.GetBasicResultType(elementType))
            {
                // Stress:
                case "RVSTRESS":
                    elementResults = this.GetFiniteElementResult<Rdstress>(
                                         "RVSTRESS", "RDSTRESS",
                                         elementNumber, resultCaseNumber);

                    if (elementResults == null)
                        return null; // No such result exists!

                    return new FiniteElementResult(elementResults);


                // Force
                case "RVFORCES":
                    elementResults = this.GetFiniteElementResult<Rdforces>(
                                         "RVFORCES", "RDFORCES",
                                         elementNumber, resultCaseNumber);

                    if (elementResults == null)
                        return null; // No such result exists!

                    return new FiniteElementResult(elementResults);


                default:
                    throw new NotImplementedException(
                            "FiniteElementModel.GetFiniteElementResult -- Unknown basic result type = " +
                            FiniteElementDefinitions.GetBasicResultType(elementType).ToString(
                                CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Create the input model, i.e. all data in the finite element model file collected in a binary file,
        /// with additional initial analysis of the data.
        /// </summary>
        public int CreateModel(string finiteElementModelFile, bool processSelectedDataTypes)
        {
            // Cache the input file path for later SE hierarchy access.
            _modelFilePath = finiteElementModelFile;

            _model = FiniteElementDataFactory.CreateInputModel(_userFolder, finiteElementModelFile, processSelectedDataTypes);

            // The reader's CreateModel returns a status where 0 means success. Only on 0 are
            // counts read and the id collections replaced.
            int status = _model.CreateModel();
            if (status == 0)
            {
                // Card names are used at eight characters, so shorter names such as GNODE carry
                // trailing spaces.
                long numberOfElements = _model.GetCount("GELMNT1 ");
                long numberOfNodes = _model.GetCount("GNODE   ");

                // Detect super-element hierarchy model: main file has HIERARCH but no GELMNT1
                if (numberOfElements == 0 && IsSuperElementHierarchyModel())
                {
                    // Flattening returns its own status (0, or 2 when no hierarchy is found),
                    // which becomes the result of CreateModel.
                    status = BuildSuperElementFlatModel();
                }
                else
                {
                    // A plain model, or one with no elements and no HIERARCH records, gets
                    // collections sized from the record counts. A zero count gives an empty
                    // collection.
                    _listOfFiniteElementIds = new FiniteElementCollection(numberOfElements);
                    _listOfFiniteElementNodeIds = new FiniteElementCollection(numberOfNodes);
                    _listOfFiniteElementResultCaseIds =
                        new FiniteElementCollection(_model.GetCount("RDRESREF"));
                }
            }
            return status;
        }

        public void WriteFiniteElementModelTableOfContents(string finiteElementModelTableOfContentsFile)
        {
            // lock(this) serialises table-of-contents writing, selected-data writing and Close on
            // this instance.
            lock (this)
            {
                // Creates or overwrites the file, then flushes and closes it once the table is
                // written.
                StreamWriter logFile = new StreamWriter(finiteElementModelTableOfContentsFile);
                WriteToc(logFile);
                logFile.Flush();
                logFile.Close();
            }
        }

        public void WriteFiniteElementModelTableOfContents(StreamWriter finiteElementModelTableOfContentsFile)
        {
            lock (this)
            {
                // The caller owns this writer; it is neither flushed nor closed here.
                WriteToc(finiteElementModelTableOfContentsFile);
            }
        }

        public void WriteFiniteElementModelSelectedDataTypes(
            List<string> listOfDataTypes, StreamWriter finiteElementModelTableOfContentsFile)
        {
            lock (this)
            {
                // Establish a writer to write the data
                var finiteElementModelDataFile = new SifWriter(finiteElementModelTableOfContentsFile.BaseStream);

                finiteElementModelTableOfContentsFile.WriteLine("BEG: SelectedDataTypes");
                finiteElementModelTableOfContentsFile.Flush();

                foreach (string dataTypeIn in listOfDataTypes)
                {
                    // Names are normalised to the eight-character card form, e.g. " gnode" becomes
                    // "GNODE   ".
                    var dataType = dataTypeIn.ToUpperInvariant().Trim().PadRight(8);
                    
                    // SetFirstTimeReadAll is called before each ReadAll of the type. ReadAll asks
                    // for as many records as the reader counts, and its out value is discarded.
                    _model.SetFirstTimeReadAll(dataType);
                    var allSifData = _model.ReadAll(dataType, (int)_model.GetCount(dataType), out _);

                    finiteElementModelTableOfContentsFile.WriteLine("BEG: " + dataType);
                    finiteElementModelTableOfContentsFile.Flush();

                    var isLengthFirstDataType = !IsLengthFirstDataType(dataType);
                    // Each record is written as one card, between the BEG and END text markers for
                    // its type.
                    foreach (var sifData in allSifData)
                    {
                        finiteElementModelDataFile.WriteCard(sifData, isLengthFirstDataType);
                    }
                    
                    finiteElementModelDataFile.Flush();

                    finiteElementModelTableOfContentsFile.WriteLine("END: " + dataType);
                    finiteElementModelTableOfContentsFile.Flush();
                }

                finiteElementModelTableOfContentsFile.WriteLine("END: SelectedDataTypes");
                finiteElementModelTableOfContentsFile.Flush();
            }
        }

        public ISifDataReader CoreModel
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Make some methods available in order to release memory
        /// during calculations for large models.
        /// </summary>
        public void ClearResultPointDefinition()
        {
            // Checking IsValueCreated avoids building an empty dictionary just to clear it. After
            // clearing, the regular result path reads RDPOINTS records again on demand.
            if (_listOfRdpoints.IsValueCreated)
            {
                _listOfRdpoints.Value.Clear();
            }
        }
        public void ClearSmallContainers()
        {
            // Same pattern for the raw RDIELCOR records, which are read again on the next cache
            // miss.
            if (_listOfRdielcor.IsValueCreated)
            {
                _listOfRdielcor.Value.Clear();
            }
        }

        public void Close()
        {
            // Under the same lock as the writers, clears the element cache and disposes the three
            // id collections, the assembly reader and the main reader. The assembly reader
            // reference is dropped after disposal.
            lock (this)
            {
                _elementCache?.Clear();
                _listOfFiniteElementResultCaseIds?.Dispose();
                _listOfFiniteElementIds?.Dispose();
                _listOfFiniteElementNodeIds?.Dispose();
                _assemblyReader?.Dispose();
                _assemblyReader = null;
                _model?.Dispose();
            }
        }

        public void Dispose()
        {
            // Dispose and Close do the same work.
            Close();
        }

        private double GetBeamCrossSectionData(
            int elementEntry, Gelref1 gelref1, SortedDictionary<int, double> listOfGbeamgArea, long[] id)
        {
            // GeonoOpt selects the geometry reference. A positive value is used directly, a
            // negative one takes Geono[0], and zero leaves geono at 0, which throws below.
            // Example: GeonoOpt = 7 gives geono 7.
            int geono = 0;
            if (gelref1.GeonoOpt > 0) // Direct reference
            {
                geono = gelref1.GeonoOpt; // GeonoOpt is the same as Geono[0]
            }
            else if (gelref1.GeonoOpt < 0) // Indirect reference
            {
                geono = gelref1.Geono[0];
            }

            if (geono == 0)
                throw new ApplicationException(
                    "FiniteElementModel.GetFiniteElementBeamEnd.GetBeamCrossSectionData - " +
                    "No cross-section defined for element = " + elementEntry.ToString(CultureInfo.InvariantCulture));

            // GBEAMG definitions are the same for many beams, no use to read them several times
            double area;
            if (!listOfGbeamgArea.TryGetValue(geono, out area))
            {
                // The shared id array carries the geometry number as first index. The area from
                // the first GBEAMG record is remembered for later elements with the same geono
                // within this call.
                id[0] = geono;
                var listOfGbeamg = CoreModel.ReadData("GBEAMG  ", id);
                var gBeam = new Gbeamg();
                gBeam.Initialize(listOfGbeamg[0].Data);
                area = gBeam.Area;
                listOfGbeamgArea.Add(geono, area);
            }
            return area;
        }

        /// <summary>
        /// Write the content of the model to file
        /// </summary>
        /// <param name="logFile"></param>
        private void WriteToc(StreamWriter logFile)
        {
            logFile.WriteLine("Beg TableOfContents");

            // Writes one line per data type in the reader's table of contents, in the form "
            // Data type: GNODE   , Count: 12, First Index: ...", followed by the remaining index
            // and code fields.
            foreach (KeyValuePair<string, ITableOfContents<int>> pair in _model.GetToc())
            {
                logFile.Write("   Data type: " + pair.Key);
                logFile.Write(", Count: " + pair.Value.Count.ToString());
                logFile.Write(", First Index: " + pair.Value.FirstIndex.ToString());
                logFile.Write(", Second Index: " + pair.Value.SecndIndex.ToString());
                logFile.Write(", Third Index: " + pair.Value.ThirdIndex.ToString());
                logFile.Write(", Index type: " + pair.Value.IndexType.ToString());
                logFile.Write(", Data type definition code: " + pair.Value.DataTypeDefinitionCode.ToString());
                logFile.WriteLine(", Index repeat code: " + pair.Value.IndexRepeatCode.ToString());
            }

            logFile.WriteLine("End TableOfContents");
            logFile.WriteLine();
        }

        private SesamFiniteElementType GetFiniteElementType(int elementNumber)
        {
            // Super-element elements read GELMNT1 by local id from the owning sub-reader. In both
            // paths field 3 of the record is taken as the element type, and exactly one record
            // must come back.
            if (_isSuperElementModel && _elementMap != null && _elementMap.TryGetValue(elementNumber, out var mapping))
            {
                var list = mapping.Reader.ReadData(
                    "GELMNT1 ", new long[] { mapping.LocalId, -1, -1 });
                if (list.Count == 1)
                    return (SesamFiniteElementType)list[0].Data[3];
                throw new ApplicationException(
                    "FiniteElementModel.GetFiniteElementType -- Errors in finite element data structures");
            }

            if (_listOfFiniteElementIds.ContainsKey(elementNumber))
            {
                var listOfGelmnt1 = _model.ReadData(
                    "GELMNT1 ", new long[] { elementNumber, -1, -1 });
                if (listOfGelmnt1.Count == 1) // Sanity test!
                    return (SesamFiniteElementType)listOfGelmnt1[0].Data[3];

                throw new ApplicationException("FiniteElementModel.GetFiniteElementType -- Errors in finite element data structures");
            }

            // An element found in neither place yields type -1 instead of throwing.
            return (SesamFiniteElementType)(-1);
        }

        private Rdresref GetResultCase(int resultCaseNumber)
        {
            // Every result getter calls this before reading any value record, so a missing result
            // case throws even when the element or node has no result.
            var resultCase = GetResultReader().ReadData(
                    "RDRESREF",
                    new long[] { resultCaseNumber, -1, -1 });

            if (resultCase.Count == 1)  // Sanity test!
            {
                return new Rdresref(resultCase[0].Data);
            }

            throw new ApplicationException("FiniteElementModel.GetResultCase -- result case with Id = " +
                resultCaseNumber.ToString(CultureInfo.InvariantCulture) + " does not exist. Or there are errors in the result case data structures.");
        }

        /// <summary>
        /// Get finite element results for element stress, strain and forces
        /// </summary>
        /// <typeparam name="T">
        /// RdstressOrStrain or other finite element result type that all element types has in common
        /// </typeparam>
        /// <param name="dataType1">
        /// RVSTRESS, RVSTRAIN or RVFORCES
        /// </param>
        /// <param name="dataType2">
        /// RDSTRESS, RDSTRAIN or RDFORCES
        /// </param>
        /// <param name="elementNumber"></param>
        /// <param name="resultCaseNumber"></param>
        /// <returns></returns>
        private RvElementResults GetFiniteElementResult<T>(string dataType1, string dataType2, int elementNumber, int resultCaseNumber)
            where T : RdElementResults, new()
        {
            // The result case is resolved first because its Icompl flag is needed to build the
            // complete result.
            var resultCase = GetResultCase(resultCaseNumber);

            // In super-element models, the element lives in a sub-SIF reader and we must
            // read the result through that reader with local ids (and the IHREF of the SE
            // that owns the element, so RDPOINTS / RDIELCOR are looked up in the right
            // sub-reader).
            if (TryGetSuperElementResult<T>(dataType1, dataType2, elementNumber, resultCaseNumber,
                                            resultCase, out RvElementResults superElementResult))
                return superElementResult;

            // Top-level / regular FE model: read from the main Sif-file reader.
            if (TryGetRegularElementResult<T>(dataType1, dataType2, elementNumber, resultCaseNumber,
                                              resultCase, out RvElementResults regularElementResult))
                return regularElementResult;

            return null;
        }

        private bool TryGetSuperElementResult<T>(string dataType1, string dataType2,
                                                  int elementNumber, int resultCaseNumber,
                                                  Rdresref resultCase,
                                                  out RvElementResults result)
            where T : RdElementResults, new()
        {
            result = null;
            // false means the element is not mapped to a super-element, so the regular path should
            // try it. Every other exit returns true, with result left null when the result reader,
            // value record or definition record is missing. The global id is therefore never
            // looked up in the main reader.
            if (!_isSuperElementModel || _elementMap == null ||
                !_elementMap.TryGetValue(elementNumber, out var mapping))
                return false;

            // Results come from the reader of the element's own super-element, found by IHREF, and
            // are read with the local element id.
            var resultReader = GetResultReaderForElement(mapping.Ihref);
            if (resultReader == null)
                return true;

            if (!TryReadIncompleteElementResult(resultReader, dataType1, resultCaseNumber,
                                                mapping.LocalId, out double[] rvData,
                                                out RvElementResults rvIncompleteElementResults))
                return true;

            // Rdpoints is read fresh on each call and rotated in place. This path keeps no
            // RDPOINTS or RDIELCOR cache, so an instance is never rotated twice.
            var rdpoints = GetSuperElementRdpoints(resultReader, rvIncompleteElementResults, mapping);
            ApplySuperElementRdpointsTransform(rdpoints, mapping.Ihref);

            // RDIELCOR is read from the same result reader, keyed by the Icoref of these Rdpoints.
            var rdielcor = CreateRdielcor(resultReader, rdpoints);

            // The value record's Idresult, together with the local element id, selects the RD
            // definition record.
            var elementResults = CreateElementResultDefinition<T>(
                                     resultReader, dataType2, rvIncompleteElementResults.Idresult, mapping.LocalId);
            if (elementResults == null)
                return true;

            result = CreateCompleteElementResult(
                         dataType1, resultCase, rvData, rdpoints, rdielcor, elementResults);
            return true;
        }

        private bool TryGetRegularElementResult<T>(string dataType1, string dataType2,
                                                    int elementNumber, int resultCaseNumber,
                                                    Rdresref resultCase,
                                                    out RvElementResults result)
            where T : RdElementResults, new()
        {
            result = null;
            // In a super-element model this collection holds exactly the _elementMap keys, so any
            // id reaching here is absent and false is returned.
            if (!_listOfFiniteElementIds.ContainsKey(elementNumber))
                return false;

            if (!TryReadIncompleteElementResult(_model, dataType1, resultCaseNumber, elementNumber,
                                                out double[] rvData,
                                                out RvElementResults rvIncompleteElementResults))
                return true;

            // The regular path reads through the caches: Rdpoints by RdpointsKey and raw RDIELCOR
            // records by Icoref.
            GetRdpoints(rvIncompleteElementResults, elementNumber, _model, out Rdpoints rdpoints);
            GetRdielcor(rdpoints, _model, out Rdielcor rdielcor);

            var elementResults = CreateElementResultDefinition<T>(
                                     _model, dataType2, rvIncompleteElementResults.Idresult, elementNumber);
            if (elementResults == null)
                return true;

            result = CreateCompleteElementResult(
                         dataType1, resultCase, rvData, rdpoints, rdielcor, elementResults);
            return true;
        }

        /// <summary>
        /// Read an RvXxx record (RVSTRESS / RVSTRAIN / RVFORCES) for the given element
        /// from the given reader, returning the raw data and the parsed record.
        /// </summary>
        private bool TryReadIncompleteElementResult(
            ISifDataReader reader, string dataType,
            int resultCaseNumber, long elementId,
            out double[] rvData, out RvElementResults rvIncompleteElementResults)
        {
            rvData = null;
            rvIncompleteElementResults = null;
            // The key is the result case, the element id, and -1 in the third slot. Only the first
            // record returned is used.
            var list = reader.ReadData(dataType, new long[] { resultCaseNumber, elementId, -1 });
            if (list == null || list.Count == 0)
                return false;
            rvData = list.First().Data;
            rvIncompleteElementResults = new RvElementResults(rvData, dataType);
            return true;
        }

        /// <summary>
        /// Read the RDPOINTS record that the supplied RvElementResults references, in the
        /// given sub-SIF reader.
        /// </summary>
        private Rdpoints GetSuperElementRdpoints(
            ISifDataReader resultReader, RvElementResults rvIncompleteElementResults,
            (ISifDataReader Reader, long LocalId, int Ihref) mapping)
        {
            // Keyed by the value record's Irpalt and the local element id. An empty list makes
            // First() throw InvalidOperationException.
            var rdpointsList = resultReader.ReadData(
                "RDPOINTS",
                new long[] { rvIncompleteElementResults.Irpalt, mapping.LocalId, -1 });
            return new Rdpoints(rdpointsList.First().Data);
        }

        /// <summary>
        /// The RDPOINTS transformations of an element from a super-element are expressed in
        /// that super-element's local frame. Compose them with the rotation of the
        /// super-element so they refer to the global frame.
        /// </summary>
        private void ApplySuperElementRdpointsTransform(Rdpoints rdpoints, int ihref)
        {
            // The rotation applied to RDPOINTS is the inverse (the transpose) of the rotation of
            // the stored matrix used for node coordinates. Without an entry for this IHREF the
            // points stay in the sub-model frame.
            if (!_localToGlobalTransforms.TryGetValue(ihref, out var seRotationCM))
                return;

            // The transposed 3x3 rotation block of the column-major (4x4) transformation, row by row.
            double[] seR = new[]
            {
                seRotationCM[0], seRotationCM[1], seRotationCM[2],   // row 0
                seRotationCM[4], seRotationCM[5], seRotationCM[6],   // row 1
                seRotationCM[8], seRotationCM[9], seRotationCM[10],  // row 2
            };

            // An identity rotation leaves Rdpoints untouched, and Update is not called.
            if (IsIdentityRotation(seR))
                return;

            if (rdpoints.Nrptra > 0 && rdpoints.Rij != null && rdpoints.Rij.Count > 0)
            {
                // Transformations are stored; compose each of them.
                for (int ii = 0; ii < rdpoints.Rij.Count; ii++)
                {
                    var composed = ComposeRdpointsTransformation(rdpoints.Rij[ii], seR);
                    rdpoints.UpdateTransformation(ii, composed);
                }
                // Update runs once, after all matrices have been changed, in both branches.
                rdpoints.Update();
                return;
            }

            // No stored transformation; use the super-element rotation for every point.
            rdpoints.ReplaceTransformations(
                Enumerable.Range(0, rdpoints.Nrp).Select(_ => seR));
            rdpoints.Update();
        }

        /// <summary>
        /// Checks the nine entries of a row-major 3x3 matrix against the identity. Indices 0, 4 and
        /// 8 (ii % 4 == 0) must lie within 1e-14 of 1, and all others within 1e-14 of 0. A NaN
        /// entry fails because the comparison is negated.
        /// </summary>
        private static bool IsIdentityRotation(double[] rotation)
        {
            const double tolerance = 1e-14;
            for (int ii = 0; ii < 9; ii++)
            {
                double expected = (ii % 4 == 0) ? 1.0 : 0.0;
                if (!(Math.Abs(rotation[ii] - expected) < tolerance))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// composed[row, col] is the dot product of row 'row' of rij with row 'col' of seR, so the
        /// result is rij times the transpose of seR. Example: rij = identity gives the transpose of
        /// seR, which is the rotation block as laid out in the column-major array.
        /// </summary>
        private static double[] ComposeRdpointsTransformation(double[] rij, double[] seR)
        {
            var composed = new double[9];
            for (int row = 0; row < 3; row++)
            {
                for (int col = 0; col < 3; col++)
                {
                    composed[row * 3 + col] = rij[row * 3] * seR[col * 3]
                                            + rij[row * 3 + 1] * seR[col * 3 + 1]
                                            + rij[row * 3 + 2] * seR[col * 3 + 2];
                }
            }
            return composed;
        }

        /// <summary>
        /// Read the RDIELCOR record (result interpolation matrix) keyed by Rdpoints.Icoref
        /// and configure its dimensions and Tex / Mex matrices.
        /// </summary>
        private Rdielcor CreateRdielcor(ISifDataReader reader, Rdpoints rdpoints)
        {
            // First() throws when no RDIELCOR record exists for Icoref. Extrapolation matrices are
            // computed only when ComputeExtrapolationMatrix is set, ComputeTex before
            // ComputeTexMex, as in the regular path.
            var rdielcor = new Rdielcor(
                reader.ReadData("RDIELCOR",
                                new long[] { rdpoints.Icoref, -1, -1 }).First().Data,
                rdpoints.Ieltyp, rdpoints.Ijkdim);
            if (ComputeExtrapolationMatrix)
            {
                rdielcor.ComputeTex(rdpoints.Ipoint);
                rdielcor.ComputeTexMex();
            }
            return rdielcor;
        }

        /// <summary>
        /// Read the material- (RDSTRESS / RDSTRAIN) or direction- (RDFORCES) result
        /// record for the given element from the supplied reader.
        /// </summary>
        private T CreateElementResultDefinition<T>(
            ISifDataReader reader, string dataType, int idResult, long elementId)
            where T : RdElementResults, new()
        {
            // Returns null when the definition record is missing; otherwise a new T is initialised
            // from the first record.
            var list = reader.ReadData(dataType, new long[] { idResult, elementId, -1 });
            if (list == null || list.Count == 0)
                return null;
            var t = new T();
            t.Initialize(list.First().Data);
            return t;
        }

        /// <summary>
        /// Combine raw RV data, RDPOINTS, RDIELCOR, and the per-element results into a
        /// completed RvElementResults.
        /// </summary>
        private static RvElementResults CreateCompleteElementResult(
            string dataType, Rdresref resultCase, double[] rvData,
            Rdpoints rdpoints, Rdielcor rdielcor, RdElementResults rdElementResults)
        {
            // The result case's Icompl flag is passed as a bool alongside the raw value data.
            return new RvElementResults(resultCase.Icompl != 0, rvData, rdpoints, rdielcor, rdElementResults, dataType);
        }

        private void GetRdpoints(RvElementResults rvIncompleteElementResults, int elementNumber,
            ISifDataReader reader, out Rdpoints rdpoints)
        {
            // A cache miss reads RDPOINTS by Irpalt and element number and stores it. Later
            // elements with the same RdpointsKey share that same Rdpoints instance.
            if (!_listOfRdpoints.Value.TryGetValue(rvIncompleteElementResults.RdpointsKey, out rdpoints))
            {
                var listOfRdpoints = reader.ReadData(
                       "RDPOINTS",
                       new long[] { rvIncompleteElementResults.Irpalt, elementNumber, -1 });
                rdpoints = new Rdpoints(listOfRdpoints.First().Data); 

                _listOfRdpoints.Value.Add(rvIncompleteElementResults.RdpointsKey, rdpoints);
            }
        }

        private void GetRdielcor(Rdpoints rdpoints, ISifDataReader reader, out Rdielcor rdielcor)
        {
            ISifData sifData;
            // The cache holds the raw record, and a new Rdielcor is built on every call.
            // ComputeExtrapolationMatrix therefore takes effect per call, even for cached records.
            if (!_listOfRdielcor.Value.TryGetValue(rdpoints.Icoref, out sifData))
            {
                var listOfRdielcor = reader.ReadData(
                    "RDIELCOR", new long[] { rdpoints.Icoref, -1, -1 });

                sifData = listOfRdielcor.First(); // Should be exactly one element, no errors
                _listOfRdielcor.Value.Add(rdpoints.Icoref, sifData);
            }

            rdielcor = new Rdielcor(sifData.Data, rdpoints.Ieltyp, rdpoints.Ijkdim);
            if (ComputeExtrapolationMatrix)
            {
                rdielcor.ComputeTex(rdpoints.Ipoint);
                rdielcor.ComputeTexMex();
            }
        }

        private KeyValuePair<RvNodeResults, Rdnodres>? GetFiniteElementNodeResult(
            string dataType, int nodeNumber, int resultCaseNumber)
        {
            // Node results follow the element pattern: an RV value record keyed by result case and
            // node id, then RDNODRES keyed by the value record's Irdva. Any missing record returns
            // null.
            var resultCase = GetResultCase(resultCaseNumber);

            if (_isSuperElementModel && _nodeMap != null && _nodeMap.TryGetValue(nodeNumber, out var mapping))
            {
                // A super-element node uses its own super-element's result reader and its local
                // node id.
                var resultReader = GetResultReaderForElement(mapping.Ihref);
                if (resultReader == null)
                    return null;

                long localNodeId = mapping.LocalId;
                var listOfNodeResult = resultReader.ReadData(dataType,
                    new long[] { resultCaseNumber, localNodeId, -1 });

                if (listOfNodeResult == null || listOfNodeResult.Count == 0)
                    return null;

                var rvNodeResults = new RvNodeResults(resultCase.Icompl != 0,
                    listOfNodeResult.First().Data, dataType);

                var listOfRdnodres = resultReader.ReadData(
                    "RDNODRES",
                    new long[] { rvNodeResults.Irdva, -1, -1 });

                if (listOfRdnodres == null || listOfRdnodres.Count == 0)
                    return null;

                var rdnodeRes = new Rdnodres(listOfRdnodres.First().Data);
                return new KeyValuePair<RvNodeResults, Rdnodres>(rvNodeResults, rdnodeRes);
            }

            if (_listOfFiniteElementNodeIds.ContainsKey(nodeNumber))
            {
                var listOfNodeResult =
                    _model.ReadData(dataType, new long[] { resultCaseNumber, nodeNumber, -1 });

                if (listOfNodeResult == null || listOfNodeResult.Count == 0)
                    return null;

                var rvNodeResults = new RvNodeResults(resultCase.Icompl != 0,
                                        listOfNodeResult.First().Data, dataType);

                var listOfRdnodres = _model.ReadData(
                                            "RDNODRES",
                                            new long[] { rvNodeResults.Irdva, -1, -1 });

                if (listOfRdnodres == null || listOfRdnodres.Count == 0)
                    return null;

                var rdnodeRes = new Rdnodres(listOfRdnodres.First().Data);
                return new KeyValuePair<RvNodeResults, Rdnodres>(rvNodeResults, rdnodeRes);
            }

            return null;
        }
        #region SuperElement flattening helpers

        /// <summary>
        /// Returns the first reader the result map enumerates, or the main reader when there is no
        /// map or the model is regular. Result case records are read through this reader.
        /// </summary>
        private ISifDataReader GetResultReader()
        {
            if (_isSuperElementModel && _resultReaderMap != null)
            {
                foreach (var reader in _resultReaderMap.Values)
                    return reader;
            }
            return _model;
        }

        private ISifDataReader GetResultReaderForElement(int ihref)
        {
            // Returns null when the IHREF has no result reader; callers turn that into a null
            // result.
            if (_resultReaderMap != null && _resultReaderMap.TryGetValue(ihref, out ISifDataReader reader))
                return reader;
            return null;
        }

        private long SumAcrossResultReaders(string dataType)
        {
            long total = 0;
            if (_resultReaderMap == null) return 0;
            // Reference equality counts a reader shared by several IHREFs only once. Example:
            // IHREF 1 and 2 share a reader with 5 records and IHREF 3 has 4 records, giving 9.
            var seen = new HashSet<ISifDataReader>(ReferenceEqualityComparer.Instance);
            foreach (var reader in _resultReaderMap.Values)
            {
                if (seen.Add(reader))
                    total += reader.GetCount(dataType);
            }
            return total;
        }

        private bool IsSuperElementHierarchyModel()
        {
            // Any HIERARCH record marks a hierarchy. CreateModel only asks when the main file has
            // no GELMNT1 records.
            return _model.GetCount("HIERARCH") > 0;
        }

        private int BuildSuperElementFlatModel()
        {
            // Needs _modelFilePath, which CreateModel sets before calling here. Status 2 means no
            // hierarchy was found, and the model then stays non-super-element.
            _assemblyReader = SifDataReaderFactory.CreateAssembly(_userFolder, _modelFilePath);
            var hierarchy = _assemblyReader.Hierarchy;
            if (hierarchy == null)
                return 2;

            _elementMap = new Dictionary<long, (ISifDataReader, long, int)>();
            _nodeMap = new Dictionary<long, (ISifDataReader, long, int)>();
            _localToGlobalTransforms = new Dictionary<int, double[]>();
            _resultReaderMap = new Dictionary<int, ISifDataReader>();

            // Global ids start at 1 and continue across leaf super-elements in hierarchy
            // enumeration order. maxResultCaseCount ends as the largest RDRESREF count among them.
            long nextGlobalElementId = 1;
            long nextGlobalNodeId = 1;
            long maxResultCaseCount = 0;

            foreach (var seNode in hierarchy.AllNodes)
            {
                // Only process leaf super-element nodes
                if (seNode.Children.Count > 0)
                    continue;

                ISifDataReader seReader;
                try
                {
                    // A reader that fails with one of these three exception types is logged and
                    // skipped. Its elements and nodes get no global ids, and the next leaf
                    // continues the numbering.
                    seReader = _assemblyReader.GetReader(seNode.Ihref);
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is KeyNotFoundException)
                {
                    Trace.TraceWarning("Skipping superelement IHREF={0}: {1}", seNode.Ihref, ex.Message);
                    continue;
                }

                // The stored transform is the composed hierarchy transformation (local to top),
                // and every later point, vector and RDPOINTS rotation for this IHREF reads it from
                // here, so it must be set before any element of the sub-model is fetched.
                _localToGlobalTransforms[seNode.Ihref] = seNode.ComposedTransformation.T;

                // Elements are mapped before nodes for each leaf, but the two counters are
                // independent.
                nextGlobalElementId = MapLocalIds(_elementMap, seReader, "GELMNT1 ",
                    seNode.Ihref, nextGlobalElementId);
                nextGlobalNodeId = MapLocalIds(_nodeMap, seReader, "GNODE   ",
                    seNode.Ihref, nextGlobalNodeId);

                // A result reader failure only logs; the super-element's elements and nodes stay
                // mapped.
                maxResultCaseCount = ResolveResultReader(seNode.Ihref, maxResultCaseCount);
            }

            // The id collections are rebuilt over the map keys. The flag is set last, so until
            // this point the getters still take the regular paths.
            _listOfFiniteElementIds = new SuperElementFlattenedCollection(_elementMap.Keys);
            _listOfFiniteElementNodeIds = new SuperElementFlattenedCollection(_nodeMap.Keys);
            _listOfFiniteElementResultCaseIds = new FiniteElementCollection(maxResultCaseCount);
            _isSuperElementModel = true;
            return 0;
        }

        /// <summary>
        /// Maps local ids 1..count of the card to consecutive global ids. Example: nextGlobalId 1
        /// with three records maps globals 1, 2, 3 to locals 1, 2, 3 and returns 4. A following
        /// sub-model with two records then maps globals 4, 5 to locals 1, 2.
        /// </summary>
        private static long MapLocalIds(
            Dictionary<long, (ISifDataReader, long, int)> map,
            ISifDataReader subReader, string cardName, int ihref, long nextGlobalId)
        {
            long count = subReader.GetCount(cardName);
            for (long localId = 1; localId <= count; localId++)
            {
                map[nextGlobalId] = (subReader, localId, ihref);
                nextGlobalId++;
            }
            return nextGlobalId;
        }

        private long ResolveResultReader(int ihref, long currentMaxResultCaseCount)
        {
            try
            {
                // On success the reader is recorded under the IHREF and the larger RDRESREF count
                // is kept; e.g. a current count of 4 and 6 records in this reader gives 6.
                var resultReader = _assemblyReader.GetResultReader(ihref);
                _resultReaderMap[ihref] = resultReader;
                long resultCount = resultReader.GetCount("RDRESREF");
                return Math.Max(currentMaxResultCaseCount, resultCount);
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is KeyNotFoundException)
            {
                Trace.TraceWarning("No result file for IHREF={0}: {1}", ihref, ex.Message);
                return currentMaxResultCaseCount;
            }
        }

        #endregion

        #region SuperElement coordinate transformation helpers

        /// <summary>
        /// Transform node coordinates from a sub-SIF's local coordinate system
        /// to the global (main file) coordinate system using the SE's affine transformation.
        /// </summary>
        private void TransformFiniteElementNodes(IFiniteElement fe, int ihref)
        {
            // Without a transformation for the IHREF the nodes stay in local coordinates. Only
            // FiniteElementNode instances with coordinates are changed, each receiving a new
            // NodalCoordinates built from {node number, x, y, z}.
            if (!_localToGlobalTransforms.TryGetValue(ihref, out var T))
                return;

            foreach (var node in fe.Nodes)
            {
                if (node is FiniteElementNode feNode && feNode.Coordinates != null)
                {
                    var coordinates = feNode.Coordinates;
                    var (x, y, z) = SuperElementTransform.TransformPoint(T, coordinates.X, coordinates.Y, coordinates.Z);
                    
                    feNode.Coordinates = new NodalCoordinates(
                        new double[] { coordinates.NodeNumber, x, y, z }, true);
                }
            }
        }

        /// <summary>
        /// Transform eccentricity vector from a sub-SIF's local coordinate system
        /// to the global (main file) coordinate system using the SE's affine transformation.
        /// </summary>
        private void TransformFiniteElementEccentricities(IFiniteElement fe, int ihref)
        {
            // Eccentricities use the vector transform rather than the point transform, and only
            // Geccen entries are updated, in place.
            if (fe.Eccentricity == null || fe.Eccentricity.Count == 0)
                return;

            if (!_localToGlobalTransforms.TryGetValue(ihref, out var T))
                return;

            foreach (var eccentricity in fe.Eccentricity)
            {
                if (eccentricity is Geccen geccen)
                {
                    var (x, y, z) = SuperElementTransform.TransformVector(T, geccen.Ex, geccen.Ey, geccen.Ez);
                    geccen.Ex = x;
                    geccen.Ey = y;
                    geccen.Ez = z;
                }
            }
        }

        /// <summary>
        /// Transform node coordinates from a sub-SIF's local coordinate system
        /// to the global (main file) coordinate system using the SE's affine transformation.
        /// </summary>
        private void TransformNodeCoordinates(IFiniteElementNode node, int ihref)
        {
            if (!_localToGlobalTransforms.TryGetValue(ihref, out var T))
                return;

            // Applies the same point transform as TransformFiniteElementNodes to a single node.
            if (node is FiniteElementNode feNode && feNode.Coordinates != null)
            {
                var coords = feNode.Coordinates;
                var (x, y, z) = SuperElementTransform.TransformPoint(T, coords.X, coords.Y, coords.Z);
                
                // Store the transformed coordinates in the node
                feNode.Coordinates = new NodalCoordinates(
                    new double[] { coords.NodeNumber, x, y, z }, true);
            }
        }
        #endregion

    }
}
