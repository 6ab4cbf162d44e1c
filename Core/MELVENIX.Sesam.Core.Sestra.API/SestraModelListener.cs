/*
 * Gathers SIF cards that arrive one at a time in any order and keeps them in lookup tables until
 * an element of interest has all its data, then passes that data to the ISestraElementCompletion
 * instance. StoreSifCard is the single entry point: a GELMNT1 card for an external number in the
 * check set records the element's type and nodes and adds it to uninitializedElements. Every later
 * card that could finish an element re-runs TryInitialize on that queue. TryInitialize does
 * nothing until unit factors are known, either from a UNITS card or from
 * SetDefaultUnitsIfNotSetAlready. GELREF1 data is parked until its element's type is known, while
 * BNDOF and BNTRCOS cards go to the DisplacementTransformer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.Sif.FiniteElement;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API;

public class SestraModelListener
{
    /// <summary>
    /// Raw GELMNT1 values keyed by internal element number; an entry here also marks the element as
    /// registered, so a repeated GELMNT1 for the same internal number is skipped.
    /// </summary>
    private readonly Dictionary<int, double[]> elToGelmnt1;
    private readonly DisplacementTransformer displacementTransformer;
    /// <summary>
    /// External element numbers whose GELMNT1 cards are accepted; GELMNT1 cards for all other
    /// elements fall through and StoreSifCard returns false for them.
    /// </summary>
    private readonly HashSet<int> externalElementsToCheck;
    /// <summary>
    /// Maps each node number listed on an accepted GELMNT1 to the internal numbers of the elements
    /// using it; a node shared by two elements lists both.
    /// </summary>
    private readonly Dictionary<int, List<int>> nodeToElementMap;
    /// <summary>
    /// Coordinate card values keyed by the card's first reference index; a repeated card replaces
    /// the earlier values.
    /// </summary>
    private readonly Dictionary<int, double[]> nodeToGcoord;
    /// <summary>
    /// GELREF1 values parked here when the card arrives before its element's GELMNT1.
    /// </summary>
    private readonly Dictionary<int, double[]> elToGelref1Array;
    /// <summary>
    /// False while GELREF1 data is parked, true once it has been expanded into the GEONO, FIXNO,
    /// ECCNO and TRANSNO lists; both element initializers require true.
    /// </summary>
    private readonly Dictionary<int, bool> elToGelref1IsFinished;
    private readonly Dictionary<int, List<int>> elToGeono;
    private readonly Dictionary<int, double[]> geonoToGbeamg;
    private readonly Dictionary<int, double[]> geonoToGelth;
    private readonly Dictionary<int, List<int>> elToBnbcd;
    private readonly Dictionary<int, double[]> fixnoToBnbcd;
    private readonly Dictionary<int, List<int>> elToGeccen;
    private readonly Dictionary<int, double[]> eccnoToGeccen;
    private readonly Dictionary<int, List<int>> elToTransno;
    private readonly Dictionary<int, double[]> transnoToBntrcos;
    private readonly Dictionary<int, double[]> transnoToGunivec;
    private readonly Dictionary<int, int> elToMatno;
    private readonly Dictionary<int, double[]> matnoToMISOSEL;
    private readonly Dictionary<int, SesamFiniteElementType> elToType;
    /// <summary>
    /// Internal numbers of accepted elements that have not yet been passed to the completion
    /// instance; entries are removed only at the end of a TryInitialize pass.
    /// </summary>
    private readonly List<int> uninitializedElements;
    private readonly Dictionary<int, List<int>> elToGlobalNode;
    private readonly Dictionary<int, int> externalToInternalElementId;
    private readonly Dictionary<int, int> externalToInternalNodeId;
    /// <summary>
    /// External numbers of accepted elements whose type has no node count here; they are never
    /// queued or given a type entry.
    /// </summary>
    private readonly List<int> unsupportedElements;
    private readonly ISestraElementCompletion instanceCompletion;
    private readonly IEnumerable<SesamFiniteElementType> validElementTypes;
    /// <summary>
    /// Largest internal node number seen on a GNODE card, not a count of cards.
    /// </summary>
    private int numberOfNodesInModel;
    /// <summary>
    /// Stays false, with both factors at 0.0, until a UNITS card or SetDefaultUnitsIfNotSetAlready
    /// sets them; until then TryInitialize returns at once.
    /// </summary>
    private bool conversionFactorsSpecified;
    private double conversionFactorLength;
    private double conversionFactorForce;

    /// <summary>
    /// The external numbers are copied into a set, so duplicates collapse; a null validElementTypes
    /// turns off the element type check in GELMNT1 handling.
    /// </summary>
    public SestraModelListener(List<int> externalElements, IEnumerable<SesamFiniteElementType> validElementTypes,  ISestraElementCompletion instanceCompletion)
    {
        this.externalElementsToCheck = new HashSet<int>(externalElements);
        this.numberOfNodesInModel = 0;

        this.nodeToElementMap = new Dictionary<int, List<int>>();
        this.elToGelref1Array = new Dictionary<int, double[]>();
        this.elToGelref1IsFinished = new Dictionary<int, bool>();
        this.elToGelmnt1 = new Dictionary<int, double[]>();
        this.nodeToGcoord = new Dictionary<int, double[]>();
        this.matnoToMISOSEL = new Dictionary<int, double[]>();
        this.elToType = new Dictionary<int, SesamFiniteElementType>();
        this.elToMatno = new Dictionary<int, int>();
        this.elToGeono = new Dictionary<int, List<int>>();
        this.geonoToGbeamg = new Dictionary<int, double[]>();
        this.geonoToGelth = new Dictionary<int, double[]>();
        this.elToBnbcd = new Dictionary<int, List<int>>();
        this.fixnoToBnbcd = new Dictionary<int, double[]>();
        this.elToGeccen = new Dictionary<int, List<int>>();
        this.eccnoToGeccen = new Dictionary<int, double[]>();
        this.elToTransno = new Dictionary<int, List<int>>();
        this.transnoToBntrcos = new Dictionary<int, double[]>();
        this.transnoToGunivec = new Dictionary<int, double[]>();

        this.elToGlobalNode = new Dictionary<int, List<int>>();

        this.uninitializedElements = new List<int>();

        this.displacementTransformer = new DisplacementTransformer();

        this.conversionFactorLength = 0.0;
        this.conversionFactorForce = 0.0;
        this.conversionFactorsSpecified = false;
        this.unsupportedElements = new List<int>();

        this.externalToInternalElementId = new Dictionary<int, int>();
        this.externalToInternalNodeId = new Dictionary<int, int>();

        this.instanceCompletion = instanceCompletion;

        this.validElementTypes = validElementTypes;
    }

    /// <summary>
    /// Returns true when the card was used and false for an unknown card name or for a GELMNT1 that
    /// is skipped because its element is outside the check set or already stored.
    /// </summary>
    public bool StoreSifCard(string card_name, IReadOnlyList<int> sifRef, IReadOnlyList<double> dataValues)
    {
        // Upper-casing and padding to eight characters lets "gnode" match "GNODE   "; names longer
        // than eight characters are not shortened and match no case.
        var cardName = card_name.ToUpperInvariant().PadRight(8);

        switch (cardName)
        {
            case "UNITS   ":
                {
                    // Indexes 2 and 3 hold the length and force factors; setting them unblocks
                    // every element that was queued while units were unknown.
                    this.conversionFactorLength = dataValues[2];
                    this.conversionFactorForce = dataValues[3];
                    this.conversionFactorsSpecified = true;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            case "GELMNT1 ":
                {
                    // GELMNT1 layout as read here: index 1 external number, 2 internal number, 3
                    // element type, and node numbers from index 5.
                    int intId = (int)dataValues[2];
                    int extId = (int)dataValues[1];

                    // The card's reference index must equal the internal element number carried in
                    // its data; any mismatch throws.
                    if (sifRef[0] != intId)
                        throw new ApplicationException("The index of the GELMNT1 card does not correspond to the internal element number, GELMNT1 index = " + sifRef[0].ToString(CultureInfo.InvariantCulture) + ", Internal element number = " + intId.ToString(CultureInfo.InvariantCulture));

                    if (this.externalElementsToCheck.Contains(extId) && !this.elToGelmnt1.ContainsKey(intId))
                    {
                        // The id mapping and raw data are stored before the type check, so they
                        // remain in place when the exception below is thrown.
                        this.externalToInternalElementId[extId] = intId;
                        this.elToGelmnt1[intId] = dataValues.ToArray();
                        var elType = (SesamFiniteElementType)(int)dataValues[3];

                        if (this.validElementTypes != null && !this.validElementTypes.Contains(elType))
                        {
                            throw new Exception(
                                $"The element type for external element number {extId} is {(int)elType}, but this " +
                                $"element type is not supported for postprocessing. Please check the validity of " +
                                $"the capacity model.");
                        }

                        // A type outside the core set yields zero nodes; the element is recorded
                        // as blocked and the card still counts as handled.
                        int nNodes = this.GetNumberOfNodes(elType);
                        if (nNodes <= 0)
                        {
                            unsupportedElements.Add(extId);
                            return true;
                        }

                        // Node numbers start at index 5, so with nNodes = 4 indexes 5 through 8
                        // are read, and each node is linked both ways between node and element.
                        for (int i = 5; i < 5 + nNodes; i++)
                        {
                            if (this.nodeToElementMap.TryGetValue((int)dataValues[i], out var elements))
                                elements.Add(intId);
                            else
                                this.nodeToElementMap.Add((int)dataValues[i], new List<int> { intId });

                            if (this.elToGlobalNode.TryGetValue(intId, out var glNodes))
                                glNodes.Add((int)dataValues[i]);
                            else
                                this.elToGlobalNode.Add(intId, new List<int> { (int)dataValues[i] });
                        }

                        // A GELREF1 that came first can only be expanded now, because Gelref1
                        // parsing needs the element type and its node count.
                        if (this.elToGelref1IsFinished.ContainsKey(intId))
                        {
                            if (this.elToGelref1IsFinished[intId] == false)
                            {
                                var gelref1Data = this.elToGelref1Array[intId];
                                this.InitializeGelref1(intId, elType, gelref1Data);
                                this.elToGelref1IsFinished[intId] = true;
                            }
                        }

                        // The type must be stored before queueing, since TryInitialize throws for
                        // a queued element without a type entry.
                        this.elToType[intId] = elType;
                        this.uninitializedElements.Add(intId);
                        // Only the waiting elements are retried here, so elements that were
                        // already completed are not passed to the completion instance again.
                        this.TryInitialize(this.uninitializedElements);

                        return true;
                    }

                    break;
                }
            // GNODE only fills the id map and the maximum; for internal numbers 3, 7 and 5
            // arriving in that order the stored maximum is 7.
            case "GNODE   ":
                {
                    int intId = (int)dataValues[2];
                    int extId = (int)dataValues[1];
                    this.externalToInternalNodeId[extId] = intId;
                    this.numberOfNodesInModel = Math.Max(this.numberOfNodesInModel, intId);
                    return true;
                }
            // Each new coordinate card may complete a queued element waiting for that node, so the
            // queue is retried.
            case "GCOORD  ":
                {
                    var data = dataValues.ToArray();
                    this.nodeToGcoord[sifRef[0]] = data;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            case "GBEAMG  ":
                {
                    var data = dataValues.ToArray();
                    this.geonoToGbeamg[sifRef[0]] = data;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            case "GECCEN  ":
                {
                    var data = dataValues.ToArray();
                    this.eccnoToGeccen[sifRef[0]] = data;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            case "GELTH   ":
                {
                    var data = dataValues.ToArray();
                    this.geonoToGelth[sifRef[0]] = data;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            case "GUNIVEC ":
                {
                    var data = dataValues.ToArray();
                    this.transnoToGunivec[sifRef[0]] = data;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            case "MISOSEL ":
                {
                    var data = dataValues.ToArray();
                    this.matnoToMISOSEL[sifRef[0]] = data;
                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            // The reference index is the internal element number and index 2 is the material
            // number; a second GELREF1 after the type is known reaches InitializeGelref1 again,
            // which throws because the lists already exist.
            case "GELREF1 ":
                {
                    int matno = (int)dataValues[2];
                    this.elToMatno[sifRef[0]] = matno;

                    if (this.elToType.TryGetValue(sifRef[0], out var elType))
                    {
                        this.InitializeGelref1(sifRef[0], elType, dataValues.ToArray());
                        this.elToGelref1IsFinished[sifRef[0]] = true;
                    }
                    else
                    {
                        this.elToGelref1Array[sifRef[0]] = dataValues.ToArray();
                        this.elToGelref1IsFinished[sifRef[0]] = false;
                    }

                    this.TryInitialize(this.uninitializedElements);
                    return true;
                }
            // BNDOF data feeds only the displacement transformer; no element initialization reads
            // it, so the queue is not retried.
            case "BNDOF   ":
                {
                    var data = dataValues.ToArray();
                    this.fixnoToBnbcd[sifRef[0]] = data;

                    displacementTransformer.AddBndof(new Bndof(data, false));

                    return true;
                }
            case "BNTRCOS ":
                {
                    var data = dataValues.ToArray();
                    this.transnoToBntrcos[sifRef[0]] = data;

                    displacementTransformer.AddBntrcos(new Bntrcos(data, false));

                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// The same instance collects every BNDOF and BNTRCOS card, so it holds the full set only after
    /// all cards are stored.
    /// </summary>
    public IDisplacementTransformer GetDisplacementTransformer()
    {
        return this.displacementTransformer;
    }

    public int GetNumberOfElementsToCheck()
    {
        return this.externalElementsToCheck.Count;
    }

    /// <summary>
    /// Returns -1 for an external node number never seen on a GNODE card.
    /// </summary>
    public int GetInternalNodeId(int externalNodeId)
    {
        if (this.externalToInternalNodeId.TryGetValue(externalNodeId, out var internalId))
            return internalId;
        return -1;
    }

    public bool GetGlobalNodesInternalOnElementInternal(int internalElementId, out List<int> nodesInternal)
    {
        return this.elToGlobalNode.TryGetValue(internalElementId, out nodesInternal);
    }

    public bool GetElementInternalForNodeInternal(int internalNodeId, out List<int> elementInternal)
    {
        return this.nodeToElementMap.TryGetValue(internalNodeId, out elementInternal);
    }

    public bool GetElementInternalForElementExternal(int externalElementId, out int internalElementId)
    {
        return this.externalToInternalElementId.TryGetValue(externalElementId, out internalElementId);
    }

    public double GetLengthConversionFactor()
    {
        return this.conversionFactorLength;
    }

    public IEnumerable<int> GetBlockedElementsExternal()
    {
        return this.unsupportedElements;
    }

    /// <summary>
    /// OrderBy is deferred, so the ascending order reflects the nodes registered when the result is
    /// enumerated.
    /// </summary>
    public IEnumerable<int> GetRegisteredNodesInternalSorted()
    {
        return this.nodeToElementMap.Keys.OrderBy(x => x);
    }

    /// <summary>
    /// Counts distinct nodes referenced by accepted elements, unlike GetNumberOfNodesInModel, which
    /// returns the largest GNODE internal number.
    /// </summary>
    public int GetNumberOfRelevantNodesInModel()
    {
        return this.nodeToElementMap.Count;
    }

    /// <summary>
    /// Holds accepted elements of supported types whether or not they have been initialized yet.
    /// </summary>
    public IEnumerable<int> GetRegisteredElementsInternal()
    {
        return this.elToType.Keys;
    }

    public int GetNumberOfNodesInModel()
    {
        return this.numberOfNodesInModel;
    }

    public bool ConversionFactorsSpecified()
    {
        return this.conversionFactorsSpecified;
    }

    /// <summary>
    /// If no UNITS card was streamed, both factors default to 1.0 and this call runs the first pass
    /// over the queue; without it queued elements never reach the completion instance.
    /// </summary>
    public void SetDefaultUnitsIfNotSetAlready()
    {
        if (!this.conversionFactorsSpecified)
        {
            this.conversionFactorLength = 1.0;
            this.conversionFactorForce = 1.0;
            this.conversionFactorsSpecified = true;
            this.TryInitialize(this.uninitializedElements);
        }
    }

    /// <summary>
    /// Throws on an empty list; otherwise one nodal section per GBEAMG array, in GEONO order.
    /// </summary>
    private static List<INodalSection> GetBeamSections(List<double[]> listOfBeamSections)
    {
        if (listOfBeamSections.Count < 1)
            throw new ApplicationException(
                "SestraModelListener.GetBeamOrientations -- Errors in finite element data structures - cross-section data not found for 1D finite elements.");

        var listOfNodalSections = new List<INodalSection>();

        //A 1D element can have from one up to four cross-sections when they are defined along the element.
        foreach (var crossSection in listOfBeamSections)
        {
            var nodalSection = NodalSectionFactory.Create(crossSection);
            listOfNodalSections.Add(nodalSection);
        }

        return listOfNodalSections;
    }

    /// <summary>
    /// Throws on an empty list; otherwise one orientation per GUNIVEC array, in TRANSNO order.
    /// </summary>
    private static List<INodalBeamOrientation> GetBeamOrientations(List<double[]> listOfBeamOrientations)
    {
        if (listOfBeamOrientations.Count < 1)
            throw new ApplicationException(
                "SestraModelListener.GetBeamOrientations -- Errors in finite element data structures - beam orientation data not found for 1D finite elements.");

        var localAxisSystem = new List<INodalBeamOrientation>();

        //A 1D element may have one or two sets of beam orientation data, one at each end.
        foreach (var beamOrientation in listOfBeamOrientations)
        {
            var currentUnitVector = NodalBeamOrientationFactory.Create(beamOrientation);
            localAxisSystem.Add(currentUnitVector);
        }

        return localAxisSystem;
    }

    /// <summary>
    /// Unlike the two methods above, an empty list is accepted and gives no eccentricities.
    /// </summary>
    private static List<INodalEccentricities> GetBeamEccentricities(List<double[]> listOfBeamEccentricities)
    {
        var eccentricities = new List<INodalEccentricities>();

        //A 1D element may have one or two sets of end eccentricity data, one at each end.
        foreach (var beamEccentricity in listOfBeamEccentricities)
        {
            var currentEccen = NodalEccentricitiesFactory.Create(beamEccentricity, false);
            eccentricities.Add(currentEccen);
        }

        return eccentricities;
    }

    /// <summary>
    /// Only these six types are handled; GetNumberOfNodes returns zero for every other type.
    /// </summary>
    private bool IsSesamCoreElement(SesamFiniteElementType elType)
    {
        if (elType == SesamFiniteElementType.iBeam2L ||
            elType == SesamFiniteElementType.iShl3L || //S3
            elType == SesamFiniteElementType.iShl4L || //S4
            elType == SesamFiniteElementType.iShl6L || //S6
            elType == SesamFiniteElementType.iShl8L || //S8
            elType == SesamFiniteElementType.iMbq4L)  //MBQ
            return true;
        return false;
    }

    /// <summary>
    /// A zero result makes StoreSifCard record the element as blocked.
    /// </summary>
    private int GetNumberOfNodes(SesamFiniteElementType elType)
    {
        if (this.IsSesamCoreElement(elType))
            return Gelmnt1.GetNumberOfNodes(elType);
        return 0;
    }

    /// <summary>
    /// Walks the queue once; the result is true only when every queued element was completed in
    /// this pass, and it is false without any work while units are unknown.
    /// </summary>
    private bool TryInitialize(List<int> els)
    {
        if (!this.conversionFactorsSpecified)
            return false;

        var completeInitialization = true;
        var initializedElementsNow = new List<int>();

        foreach (var id in els)
        {
            // Both lookups are filled by GELMNT1 handling before an id is queued, so a miss
            // throws.
            if (!this.elToType.TryGetValue(id, out var elType))
                throw new Exception("SestraModelListener.TryInitialize -- Element type not stored.");

            if (!this.elToGlobalNode.TryGetValue(id, out var globalNodes))
                throw new Exception("SestraModelListener.TryInitialize -- Element-to-node map not established.");

            // Coordinates are collected in the element's node order, which the completion instance
            // receives unchanged.
            var listOfGcoords = new List<double[]>();
            var elementComplete = true;
            foreach (var gl in globalNodes)
            {
                if (!this.nodeToGcoord.TryGetValue(gl, out var gcoord))
                {
                    // An element lacking coordinates waits for a later card; later elements in
                    // this pass are still attempted.
                    elementComplete = false;
                    break;
                }

                listOfGcoords.Add(gcoord);
            }

            if (elementComplete)
            {
                // Line elements need beam section, orientation and eccentricity data, while all
                // other supported elements need a thickness.
                if (Gelmnt1.Is1DElement(elType))
                    elementComplete = this.TryInitialize1DElement(id, elType, listOfGcoords,
                        initializedElementsNow);
                else
                    elementComplete = this.TryInitialize2DElement(id, elType, listOfGcoords,
                        initializedElementsNow);
            }

            if (!elementComplete)
                completeInitialization = false;
        }

        // Removal waits until after the loop because els is the same list being enumerated and
        // changing it inside the loop would throw.
        foreach (var id in initializedElementsNow)
        {
            this.uninitializedElements.Remove(id);
        }

        return completeInitialization;
    }

    /// <summary>
    /// Needs expanded GELREF1 data, a material with MISOSEL data, and a GELTH card for the first
    /// GEONO; only that first thickness is passed on, and an empty GEONO list makes First throw.
    /// </summary>
    private bool TryInitialize2DElement(
            int internalElementId,
            SesamFiniteElementType elementType,
            List<double[]> listOfGcoords,
            List<int> initializedElementsNow)
    {
        if (this.elToGelref1IsFinished.ContainsKey(internalElementId) &&
            this.elToGelref1IsFinished[internalElementId] &&
            this.elToMatno.TryGetValue(internalElementId, out var matno) &&
            this.matnoToMISOSEL.TryGetValue(matno, out var misosel) &&
            this.elToGeono.TryGetValue(internalElementId, out var geonos) &&
            this.geonoToGelth.TryGetValue(geonos.First(), out var gelth) &&
            this.elToGelmnt1.TryGetValue(internalElementId, out var gelmnt1))
        {
            // Shell elements receive empty beam properties from the factory with no arguments.
            this.instanceCompletion.Initialize(
                internalElementId, (int)elementType, gelth, misosel, listOfGcoords, gelmnt1,
                FiniteElementBeamPropertiesFactory.Create(), this.conversionFactorLength,
                this.conversionFactorForce);
            initializedElementsNow.Add(internalElementId);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Needs expanded GELREF1 data, material data, a GBEAMG card for every GEONO, a GUNIVEC for
    /// every TRANSNO and every positive eccentricity number resolved; any gap returns false so the
    /// element waits.
    /// </summary>
    private bool TryInitialize1DElement(
            int internalElementId,
            SesamFiniteElementType elementType,
            List<double[]> listOfGcoords,
            List<int> initializedElementsNow)
    {
        if (this.elToGelref1IsFinished.ContainsKey(internalElementId) &&
            this.elToGelref1IsFinished[internalElementId] &&
            this.elToGelmnt1.TryGetValue(internalElementId, out var gelmnt1) &&
            this.elToMatno.TryGetValue(internalElementId, out var matno) &&
            this.matnoToMISOSEL.TryGetValue(matno, out var misosel) &&
            this.elToGeono.TryGetValue(internalElementId, out var geonos))
        {
            //We are now able to set the full beam properties and pass them to the Sestra interface library instance.
            //Get GBEAMG-section data and GUNIVEC-beam orientation data
            var listOfBeamSections = new List<double[]>();

            foreach (var g in geonos)
            {
                if (!this.geonoToGbeamg.TryGetValue(g, out var gbeamg))
                    return false;

                listOfBeamSections.Add(gbeamg);
            }

            // InitializeGelref1 always stores a TRANSNO list, so this lookup succeeds once GELREF1
            // has been expanded.
            if (this.elToTransno.TryGetValue(internalElementId, out var beamOrientationNumbers))
            {
                var listOfBeamOrientations = new List<double[]>();
                foreach (var transno in beamOrientationNumbers)
                {
                    if (!this.transnoToGunivec.TryGetValue(transno, out var beamOrientation))
                        return false;

                    listOfBeamOrientations.Add(beamOrientation);
                }

                if (!this.TryToInitializeEccentricities(internalElementId, out var listOfBeamEccentricities))
                    return false;

                var nodalBeamSections = GetBeamSections(listOfBeamSections);
                var nodalBeamOrientations = GetBeamOrientations(listOfBeamOrientations);
                var nodalBeamEccentricities = GetBeamEccentricities(listOfBeamEccentricities);

                var equivalentShearAreaFactor = 0.16;
                var feplace = FiniteElementBeamPropertiesFactory.Create(
                    nodalBeamSections, nodalBeamOrientations, nodalBeamEccentricities, equivalentShearAreaFactor);

                // The thickness argument is null for line elements because their section data
                // travels in feplace.
                this.instanceCompletion.Initialize(
                    internalElementId, (int)elementType, null, misosel, listOfGcoords, gelmnt1,
                    feplace, this.conversionFactorLength, this.conversionFactorForce);
                initializedElementsNow.Add(internalElementId);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true when no eccentricity numbers exist, giving an empty list; false only when a
    /// positive number has no GECCEN card yet.
    /// </summary>
    private bool TryToInitializeEccentricities(int internalElementId, out List<double[]> listOfBeamEccentricities)
    {
        listOfBeamEccentricities = new List<double[]>();
        if (this.elToGeccen.TryGetValue(internalElementId, out var eccenNumbers) && eccenNumbers.Count > 0)
        {
            if (eccenNumbers.Count == 1)
            {
                //No eccentricity (ECCEN = NO) at node 1 are denoted with non-positive numbers.
                if (eccenNumbers[0] > 0)
                {
                    if (!this.eccnoToGeccen.TryGetValue(eccenNumbers[0], out var beamEccentricity))
                        return false;

                    listOfBeamEccentricities.Add(beamEccentricity);
                }
            }
            else
            {
                //ECCEN = NO are denoted with non-positive values.
                foreach (var en in eccenNumbers)
                {
                    // With several entries, non-positive numbers become the fixed array {-1, 0, 0,
                    // 0} so the list keeps one entry per position; for example numbers 0 and 12
                    // give that array followed by GECCEN 12.
                    if (en <= 0)
                    {
                        listOfBeamEccentricities.Add(new[] {-1.0, 0.0, 0.0, 0.0});
                    }
                    else
                    {
                        if (!this.eccnoToGeccen.TryGetValue(en, out var beamEccentricity))
                            return false;

                        listOfBeamEccentricities.Add(beamEccentricity);
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Splits GELREF1 data into per-element GEONO, FIXNO, ECCNO and TRANSNO lists; each existing
    /// list throws, so this must run at most once per element, which the finished flag ensures for
    /// callers.
    /// </summary>
    private void InitializeGelref1(
            int internalElementId,
            SesamFiniteElementType elementType,
            double[] gelref1Data)
    {
        var gelref1 = new Gelref1((int)elementType,
            Gelmnt1.GetNumberOfNodes(elementType), gelref1Data, false);

        if (this.elToGeono.ContainsKey(internalElementId))
            throw new ApplicationException(
                "SestraModelListener.InitializeGelref1 -- GEONO already stored -- cannot happen at this point.");
        this.elToGeono[internalElementId] = gelref1.Geono.ToList();

        if (this.elToBnbcd.ContainsKey(internalElementId))
            throw new ApplicationException(
                "SestraModelListener.InitializeGelref1 -- BNBCD already stored -- cannot happen at this point.");
        this.elToBnbcd[internalElementId] = gelref1.Fixno.ToList();

        if (this.elToGeccen.ContainsKey(internalElementId))
            throw new ApplicationException(
                "SestraModelListener.InitializeGelref1 -- GECCEN already stored -- cannot happen at this point.");
        this.elToGeccen[internalElementId] = gelref1.Eccno.ToList();

        if (this.elToTransno.ContainsKey(internalElementId))
            throw new ApplicationException(
                "SestraModelListener.InitializeGelref1 -- BNTRCOS/GUNIVEC already stored -- cannot happen at this point.");
        this.elToTransno[internalElementId] = gelref1.Transno.ToList();
    }
}
