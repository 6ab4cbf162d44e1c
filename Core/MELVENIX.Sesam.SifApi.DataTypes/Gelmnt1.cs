using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using QuantityTypes;
using SesamFiniteElementType = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.SesamFiniteElementType;

namespace MELVENIX.Sesam.SifApi.DataTypes;


/// <summary>
/// "GELMNT" - Topology data for elements with possible extensions for 1-D and 2-D elements
/// <br/>Card - set-up: GELMNT1
/// <br/>Card - version: 1
/// </summary>
[Serializable]
[DebuggerDisplay("Nfield = {Nfield}   Elnox = {Elnox}   Elno = {Elno}   Eltyp = {Eltyp}   SesamFiniteElementType = {SesamFiniteElementType}   Eltyad = {Eltyad}   ModelNode = {ModelNode}   AddedMass = {AddedMass}")]
public class Gelmnt1 : Card
{
  
    /// <summary>
    /// Methods to convert a list of generic ISifData objects to a list of Gelmnt1 objects.
    /// </summary>
    /// <param name="listOfSifGelmnt1">List of generic ISifData objects.</param>
    public static List<Gelmnt1> ConvertListOfISifCard(List<ISifData> listOfSifGelmnt1)
    {
        List<Gelmnt1> gelmnt1List = new();
        foreach (ISifData isifValue in listOfSifGelmnt1)
        {
            // The data is already in LF layout, with Nfield first, so no shift is applied.
            Gelmnt1 value = new(isifValue.Data, false);
            gelmnt1List.Add(value);
        }
        return gelmnt1List;
    }

    /// <summary>
    /// Methods to convert a list of generic ISifData objects to a sorted list of Gelmnt1 objects.
    /// </summary>
    /// <param name="listOfSifGelmnt1">List of generic ISifData objects.</param>
    public static SortedDictionary<int, Gelmnt1> ConvertListOfISifCardToSortedList(List<ISifData> listOfSifGelmnt1)
    {
        SortedDictionary<int, Gelmnt1> gelmnt1Dictionary = new();
        foreach (ISifData isifValue in listOfSifGelmnt1)
        {
            Gelmnt1 gelmnt1 = new(isifValue.Data, false);

            // Add throws on a duplicate Elno, so each element number may appear only once in the
            // input.
            gelmnt1Dictionary.Add(gelmnt1.Elno, gelmnt1);
        }
        return gelmnt1Dictionary;
    }

    /// <summary>
    /// Methods to convert a list of Gelmnt1 objects to a sorted list.
    /// </summary>
    /// <param name="listOfSifGelmnt1">List of Gelmnt1 objects.</param>
    public static SortedDictionary<int, Gelmnt1> ConvertListOfISifCardToSortedList(List<Gelmnt1> listOfSifGelmnt1)
    {
        SortedDictionary<int, Gelmnt1> gelmnt1Dictionary = new();
        foreach (Gelmnt1 gelmnt1 in listOfSifGelmnt1)
        {
            gelmnt1Dictionary.Add(gelmnt1.Elno, gelmnt1);            
        }
        return gelmnt1Dictionary;
    }

    /// <summary>
    /// Methods to convert a list of Gelmnt1 objects to a sorted list and sorted list of element types.
    /// </summary>
    /// <param name="listOfSifGelmnt1">List of Gelmnt1 objects.</param>
    public static (SortedDictionary<int, Gelmnt1>, SortedDictionary<int, SesamFiniteElementType>) GetSortedElementAndElementTypeList(List<Gelmnt1> listOfSifGelmnt1)
    {        
        SortedDictionary<int, Gelmnt1> gelmnt1Dictionary = new();
        SortedDictionary<int, SesamFiniteElementType> gelmnt1TypeDictionary = new();
        
        foreach (Gelmnt1 gelmnt1 in listOfSifGelmnt1)
        {
            // Both dictionaries share the Elno key; a duplicate throws on the first Add before the
            // type dictionary is touched.
            gelmnt1Dictionary.Add(gelmnt1.Elno, gelmnt1);
            gelmnt1TypeDictionary.Add(gelmnt1.Elno, gelmnt1.SesamFiniteElementType)    ;
        }
        return (gelmnt1Dictionary, gelmnt1TypeDictionary);  
    }


    public Gelmnt1() : base("GELMNT1 ")
    {                   
        // Set to invalid value
        SesamFiniteElementType = unchecked((SesamFiniteElementType)(-1));
    }

    public Gelmnt1(int eltype) : base("GELMNT1 ") 
    {
        // Nodin, NumberOfNodes and the header fields are not set here, so this object cannot be
        // written until those are filled.
        Eltyp = eltype;
        SesamFiniteElementType = (SesamFiniteElementType)Eltyp;
    }
 

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="gelmnt1"></param>
    public Gelmnt1(Gelmnt1 gelmnt1) : base("GELMNT1 ")
    {
        // The copy goes through the LF array, so the new object gets its own Nodin array and a
        // recomputed Nfield.
        Initialize(gelmnt1.GetLfData());
    }

 
    /// <summary>
    /// Construction based on data in array of double
    /// </summary>
    /// <param name="data"></param>
    /// <param name="isSifData">Data set is SIF data set (default is true)</param>
    public Gelmnt1( double[] data, bool isSifData = true) : base("GELMNT1 ")
    {
        // SIF input is first shifted right into the LF layout, so Initialize always reads Nfield
        // at index 0; pass isSifData = false only when the array already carries Nfield in front.
        Initialize(isSifData ? CoreDefinitions.ResizeAndShiftRight(data) : data);
    }


    /// <summary>
    /// Construction based on data in array of float
    /// </summary>
    /// <param name="dataArray"></param>
    public Gelmnt1(IEnumerable<float> dataArray) : base("GELMNT1 ")
    {    
        // Floats are widened to double and read as LF layout, with Nfield first.
        Initialize(dataArray.Select(i => (double)i).ToArray()); 
    }
         

    #region Properties

    /// <summary>
    /// External element number "ELNO".
    /// (Note: Cannot use word "ELNO" as a property name.)
    /// </summary>
    public int Elno { get; set; }

    /// <summary>
    /// External element string identifier "ELNOX".
    /// (Note: Cannot use word "ELNOX" as a property name.)
    /// </summary>
    public int Elnox { get; set; }
    
    /// <summary>
    /// Element additional data area pointer.
    /// </summary>
    public int Eltyad { get; set; }

    /// <summary>
    /// Sesam element type
    /// </summary>
    public int Eltyp { get; set; }

    /// <summary>
    /// Sesam element type as enumerator
    /// </summary>
    public SesamFiniteElementType SesamFiniteElementType { get; set; }

    /// <summary>
    /// Node numbers in this element
    /// </summary>
    public int[] Nodin { get; set; }

    /// <summary>
    /// Number of nodes per this element
    /// </summary>
    public int NumberOfNodes { get; set; }

    /// <summary>
    /// Indicator if this member is a framework element.
    /// </summary>
    public bool IsFrameworkElement { get; private set; }

    /// <summary>
    /// Local FEDEM model number (zero if not part of a subsystem)
    /// </summary>
    public int ModelNode { get; set; }

    /// <summary>
    /// Super element identification:
    /// AddedMass = 0 if not Super element (normal case).
    /// <br/> >0 if usage is point mass.
    /// <br/> = -2 if superelement reference point.
    /// </summary>
    public int AddedMass { get; set; }


    /// <summary>
    /// Retrieve object data for the SIF checker.
    /// </summary>
    /// <returns>Data as double array.</returns>
    public override double[] GetSifCheckerData()
    {
        // Checker layout omits Nfield: Elnox, Elno, Eltyp, Eltyad, node count, nodes, ModelNode,
        // AddedMass. For 3 nodes the array has 10 values with ModelNode at 8.
        double[] dataArray = new double[7 + Nodin.Length];
        dataArray[0] = Elnox;
        dataArray[1] = Elno;
        dataArray[2] = Eltyp;
        dataArray[3] = Eltyad;
        dataArray[4] = Nodin.Length;
        int outerLoop = 0;
        for (int i = 5; i < 5 + Nodin.Length; i++)
        {            
            dataArray[i] = Nodin[outerLoop++];
        }
        dataArray[5 + Nodin.Length] = ModelNode;
        dataArray[6 + Nodin.Length] = AddedMass;

        return dataArray;   
    }


    /// <summary>
    /// Retrieve object data for the SIF checker.
    /// This method is same above GetSifCheckerData(), but considering regions, inboard and outboard where maximum number of nodes are same.
    /// </summary>
    /// <returns>Data as double array.</returns>
    public double[] GetSifCheckerData(int maxNumberOfNodes)
    {
        // Pads every record to the same width so elements with fewer nodes line up.
        // maxNumberOfNodes must be at least Nodin.Length, or the node loop runs past the slots
        // reserved for them.
        double[] dataArray = new double[7 + maxNumberOfNodes];
        dataArray[0] = Elnox;
        dataArray[1] = Elno;
        dataArray[2] = Eltyp;
        dataArray[3] = Eltyad;
        // The true node count is still written, so a reader can tell real nodes from the zero
        // padding.
        dataArray[4] = Nodin.Length;
        int outerLoop = 0;
        for (int i = 5; i < 5 + Nodin.Length; i++)
        {
            dataArray[i] = Nodin[outerLoop++];
        }

        //fill rest of not available node number 0 for inboard and outboard region where not all elements have same number of nodes.
        for (int i = 5 + Nodin.Length; i < 5 + maxNumberOfNodes; i++)
        {
            dataArray[i] = 0;
        }
        dataArray[5 + maxNumberOfNodes] = ModelNode;
        dataArray[6 + maxNumberOfNodes] = AddedMass;

        return dataArray;
    }
    
    #endregion


    #region Data serialization

    /// <summary>
    /// Retrieve object data as a LF-file data
    /// </summary>
    /// <returns>Array of data as double values</returns>
    public override double[] GetLfData()
    {
        // LF layout is Nfield, Elnox, Elno, Eltyp, Eltyad, the nodes, ModelNode, AddedMass. For a
        // 4-node element Nfield = 11: nodes at 5..8, ModelNode at 9, AddedMass at 10. Nfield is
        // rewritten here, so it always matches NumberOfNodes after a call.
        Nfield = 7 + NumberOfNodes;
        double[] dataArray = new double[Nfield];
        dataArray[0] = Nfield;
        dataArray[1] = Elnox;
        dataArray[2] = Elno;
        dataArray[3] = Eltyp;
        dataArray[4] = Eltyad;
        // Nodin.Length must not exceed NumberOfNodes, or the nodes run into the ModelNode and
        // AddedMass slots that are written afterwards.
        for (int i = 0; i < Nodin.Length; i++)
        {
            dataArray[5 + i] = Nodin[i];
        }
        dataArray[Nfield - 2] = ModelNode;
        dataArray[Nfield - 1] = AddedMass;

        return dataArray;
    }


    /// <summary>
    /// Retrieve object data as a SIF-file data (with shifted fields)
    /// </summary>
    /// <returns>Array of data as double values</returns>
    public override double[] GetSifDataArray() => CoreDefinitions.ResizeAndShiftLeft(GetLfData()); 
    

    /// <summary>
    /// SIF data don't contain previously added first three parameters - Nfield, Elnox, Elno
    /// </summary>
    /// <returns>Data as double array.</returns>
    public double[] GetSifDataArrayShortForm()
    {
        // Relies on Nfield set by an earlier GetLfData or Initialize; the copy starts at Elnox and
        // takes Nfield - 3 values.
        double[] dataArray = new double[Nfield - 3];
        Array.Copy(GetLfData(), 1, dataArray, 0, dataArray.Length);
        return dataArray;
    }


    /// <summary>
    /// Initialize card data from array (LF file format)
    /// </summary>
    /// <param name="dataArray">data array</param>
    public override sealed void Initialize(double[] dataArray)
    {
        // Minimum requirement is that there is data available
        if( dataArray.Length == 0 )
        {
            throw new ApplicationException("GELMNT1.Initialize -- Incomplete data - cannot build element - Likely because data type is not in increasing sequence of internal index");
        }

        Nfield = (int)dataArray[0];
        Elnox = (int)dataArray[1];
        Elno = (int)dataArray[2];
        Eltyp = (int)dataArray[3];
        Eltyad = (int)dataArray[4];
        SesamFiniteElementType = (SesamFiniteElementType)Eltyp;

        // Only ENo15 is flagged as a two-noded beam and framework element; the Eltyp 70 branch
        // below sets node count only.
        TwoNodedBeam = SesamFiniteElementType == SesamFiniteElementType.ENo15;        
        IsFrameworkElement = TwoNodedBeam;

        // Determine the number of nodes in the element
        if (Eltyp == 70) 
        { 
            // Is an Element.Framework element - get number of nodes from Eltyad
            NumberOfNodes = Eltyad;
        }
        else
        {
            // Is not an Element.Framework element - get number of nodes from Eltyp
            NumberOfNodes = this.GetNumberOfNodes(); 
        }

        int localNode = 0;
        Nodin = new int[NumberOfNodes];
        for (int i = 5; i < 5 + NumberOfNodes; i++)
        {
            // The bound comes from the Nfield stored in the record header, not from the array
            // length, so a header too short for the node count of this type is rejected even when
            // the array holds enough values.
            if (i > Nfield - 1)
            {
                throw new InvalidOperationException("Gelmnt1::Initialize -- Inconsistent node data - element no = " + Elno.ToString(System.Globalization.CultureInfo.InvariantCulture) + 
                       "  element type = " + Eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture)); 
            }

            Nodin[localNode++] = (int)dataArray[i];
        }

        // ModelNode and AddedMass are optional trailing fields; they are read only when the array
        // reaches NumberOfNodes + 7 values, else both default to zero. For 4 nodes that means at
        // least 11 values.
        if (NumberOfNodes + 7 <= dataArray.Length)
        {
            ModelNode = (int)dataArray[NumberOfNodes + 5];
            AddedMass = (int)dataArray[NumberOfNodes + 6];
        }
        else
        {
            // Default values if data is not set
            ModelNode = 0;
            AddedMass = 0;
        }

        // The stored Nfield is replaced by the size this object will write, so a longer header is
        // not kept and a later GetLfData gives the same length.
        Nfield = 7 + NumberOfNodes;
    }


    /// <summary>
    /// Initialize card data from array (SIF file format)
    /// </summary>
    /// <param name="dataArray">Sif data</param>
    public override sealed void InitializeSif(double[] dataArray) => Initialize(CoreDefinitions.ResizeAndShiftRight(dataArray));
    
    #endregion
    

    /// <summary>
    /// Determine the number of nodes from eltyp value
    /// Overloaded methods for different input  (integer or enum SesamFiniteElementType)
    /// </summary>
    /// <returns></returns>
    public int GetNumberOfNodes() => GetNumberOfNodes(Eltyp);


    /// <summary>
    /// Get permutation indices for reversing node order in an element for correct normal direction.
    /// </summary>
    /// <returns>Array of node indices</returns>
    public int[] GetReflectedNodePermutation()
    {
        switch (Eltyp)
        {
            // Indices are zero-based positions in Nodin. Most types keep the first node and
            // reverse the rest of the cycle, flipping the normal. Example ENo24: nodes a, b, c, d
            // become a, d, c, b. Two-node lines just swap ends.
            case (int)SesamFiniteElementType.ENo15: return [1, 0];
            case (int)SesamFiniteElementType.ENo23: return [2, 1, 0];
            case (int)SesamFiniteElementType.ENo24: return [0, 3, 2, 1];
            case (int)SesamFiniteElementType.ENo25: return [0, 2, 1];
            case (int)SesamFiniteElementType.ENo28: return [0, 7, 6, 5, 4, 3, 2, 1];
            case (int)SesamFiniteElementType.ENo29: return [0, 7, 6, 5, 4, 3, 2, 1];
            case (int)SesamFiniteElementType.ENo6:  return [0, 2, 1, 5, 4, 3];
            case (int)SesamFiniteElementType.ENo26: return [0, 2, 1, 5, 4, 3];
            case (int)SesamFiniteElementType.ENo27: return [0, 2, 1, 5, 4, 3];
            case (int)SesamFiniteElementType.ENo8:  return [0, 3, 2, 1, 7, 6, 5, 4];
            // For ENo20 each group of corner and midside nodes is reversed separately while its
            // first node stays in place: 0..7, then 8..11, then 12..19.
            case (int)SesamFiniteElementType.ENo20: return [0, 7, 6, 5, 4, 3, 2, 1, 8, 11, 10, 9,
                                                            12, 19, 18, 17, 16, 15, 14, 13];
            case (int)SesamFiniteElementType.ENo21: return [0, 3, 2, 1, 4, 7, 6, 5];
            case (int)SesamFiniteElementType.ENo30: return [0, 5, 4, 3, 2, 1, 6, 8, 7, 9, 14, 13, 12, 11, 10];
            case (int)SesamFiniteElementType.ENo31: return [0, 5, 4, 3, 2, 1, 6, 8, 7, 9];
            case (int)SesamFiniteElementType.ENo32: return [0, 2, 1, 3, 5, 4];
            case (int)SesamFiniteElementType.ENo33: return [0, 2, 1, 3];
            case (int)SesamFiniteElementType.ENo40: return [1, 0];
            case (int)SesamFiniteElementType.ENo9:  return [0, 3, 2, 1];
            case (int)SesamFiniteElementType.ENo3:  return [0, 2, 1];
            case (int)SesamFiniteElementType.ENo10: return [1, 0];
            case (int)SesamFiniteElementType.ENo12: return [1, 0];
            case (int)SesamFiniteElementType.ENo16: return [1, 0];
            case (int)SesamFiniteElementType.ENo17: return [1, 0];
            case (int)SesamFiniteElementType.ENo59: return [0, 2, 1];
            case (int)SesamFiniteElementType.ENo60: return [0, 3, 2, 1];
            case (int)SesamFiniteElementType.ENo63: return [0, 2, 1];
            case (int)SesamFiniteElementType.ENo64: return [0, 3, 2, 1];

            // Types not listed have no known reversal and throw rather than return an identity
            // order.
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetMirrorNodePermutation -- Element type = " + 
                                                  Eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
    
    #region Private properties

    private bool TwoNodedBeam { get; set; }
    #endregion


    /// <summary>
    /// Determine required material types for a finite element.
    /// </summary>
    /// <param name="elementType">Sesam element type</param>
    /// <returns>List of strings with mtyp types</returns>
    /// <exception cref="NotImplementedException">Type not implemented</exception>
    public static List<string> GetMaterialTypesForElement(SesamFiniteElementType elementType)
    {
        switch( elementType )
        {
            case SesamFiniteElementType.ENo10:
            case SesamFiniteElementType.ENo15:
            case SesamFiniteElementType.ENo23:
                // Framework element, membrane shell and beam elements requires mtyp SEL
                return [ "MISOSEL " ];
                
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetMaterialTypesForElement -- Element type = " 
                                                  + elementType.ToString());
        }
    }


    /// <summary>
    /// Get local index for a node in the elements connectivity. 
    /// This is the first variant where you don't have connected nodes data i.e. brace member data is not available.
    /// </summary>
    /// <param name="internalNodeNumber"></param>
    /// <param name="gelmnt1"></param>
    /// <returns>Index in Nodin array of element, -1 if not found.</returns>
    public static int GetLocalNodeIndex(int internalNodeNumber, Gelmnt1 gelmnt1)
    {
        for (int i = 0; i < gelmnt1.Nodin.Length; i++)
        {
            if (gelmnt1.Nodin[i] == internalNodeNumber)
                return i;
        }
        return -1;
    }


    /// <summary>
    /// Find the finite shell mesh index for a given node number and within a given Gelmnt1 object.
    /// </summary>
    /// <param name="gelmnt1">Gelmnt1 data</param>
    /// <returns>Integer array of node numbers.</returns>
    public static int[] GetFirstOrderNodesForSecondOrderElements(Gelmnt1 gelmnt1)
    {
        // This first switch only rejects unsupported types, so the index reads in the second
        // switch can assume a full Nodin for one of the listed types.
        switch (gelmnt1.SesamFiniteElementType)
        {
            // These element types are stated at top corner nodes
            case SesamFiniteElementType.ENo23:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo30:
            case SesamFiniteElementType.ENo31:
            // These element types are numbered from corner nodes
            case SesamFiniteElementType.ENo6:
            case SesamFiniteElementType.ENo8:
            case SesamFiniteElementType.ENo20:
                break;
            default:
                throw new ApplicationException("Gelmnt1.GetFirstOrderNodesForSecondOrderElements - Element type not implemented: " + gelmnt1.SesamFiniteElementType.ToString());
        }
        
        switch (gelmnt1.SesamFiniteElementType)
        {
                // 2 node beam element
            case SesamFiniteElementType.ENo23:          return [gelmnt1.Nodin[0], gelmnt1.Nodin[2]];

                // Triangles (6 & 26 have same nodin array)            
            case SesamFiniteElementType.ENo6:  
            case SesamFiniteElementType.ENo26:          return [gelmnt1.Nodin[0], gelmnt1.Nodin[1], gelmnt1.Nodin[2]]; 

                // Quadrilaterals
            case SesamFiniteElementType.ENo8:           return [gelmnt1.Nodin[0], gelmnt1.Nodin[1], gelmnt1.Nodin[2], gelmnt1.Nodin[3]];            
            // Corner nodes of ENo28 sit at even positions 0, 2, 4, 6, with midside nodes between
            // them; ENo6, ENo26 and ENo8 list their corners first instead.
            case SesamFiniteElementType.ENo28:          return [gelmnt1.Nodin[0], gelmnt1.Nodin[2], gelmnt1.Nodin[4], gelmnt1.Nodin[6]]; 
            
            // Brick elements block elements
            case SesamFiniteElementType.ENo20:          return [gelmnt1.Nodin[0], gelmnt1.Nodin[2],  gelmnt1.Nodin[4],  gelmnt1.Nodin[6], gelmnt1.Nodin[12], gelmnt1.Nodin[14], gelmnt1.Nodin[16], gelmnt1.Nodin[18]];
            case SesamFiniteElementType.ENo30:          return [gelmnt1.Nodin[0], gelmnt1.Nodin[2],  gelmnt1.Nodin[4],  gelmnt1.Nodin[9], gelmnt1.Nodin[11], gelmnt1.Nodin[13]];
            case SesamFiniteElementType.ENo31:          return [gelmnt1.Nodin[0], gelmnt1.Nodin[2],  gelmnt1.Nodin[4],  gelmnt1.Nodin[9]];
        }
        throw new ApplicationException("Gelmnt1.GetFirstOrderNodesForSecondOrderElements - Element type not implemented: " + gelmnt1.SesamFiniteElementType.ToString());
    }

    /// <summary>
    /// Determine the number of nodes from eltyp value.
    /// Overload for SesamFiniteElementType.
    /// </summary>
    /// <param name="eltyp">Element type as SesamFiniteElementType.</param>
    /// <returns>Number of nodes.</returns>
    public static int GetNumberOfNodes(SesamFiniteElementType eltyp) => GetNumberOfNodes((int)eltyp);


    /// <summary>
    /// Determine the number of nodes from eltyp value.
    /// </summary>
    /// <param name="eltyp">Element type value.</param>
    /// <returns>Number of nodes.</returns>
    public static int GetNumberOfNodes(int eltyp)
    {
        // Four-node surface count shared by all first-order quadrilateral types below.
        const int Surface_element_nodes = 4;
        
        return eltyp switch
        {
            (int)SesamFiniteElementType.ENo11 => 1,
            (int)SesamFiniteElementType.ENo18 => 1,
            (int)SesamFiniteElementType.ENo19 => 1,

            (int)SesamFiniteElementType.ENo2 => 2,
            (int)SesamFiniteElementType.ENo10 => 2,
            (int)SesamFiniteElementType.ENo12 => 2,
            (int)SesamFiniteElementType.ENo13 => 2,
            (int)SesamFiniteElementType.ENo15 => 2,
            (int)SesamFiniteElementType.ENo16 => 2,
            (int)SesamFiniteElementType.ENo17 => 2,
            (int)SesamFiniteElementType.ENo40 => 2,
            (int)SesamFiniteElementType.ENo51 => 2,
            
            // 2D trilateral
            (int)SesamFiniteElementType.ENo3 => 3,
            (int)SesamFiniteElementType.ENo22 => 3,
            (int)SesamFiniteElementType.ENo23 => 3,
            (int)SesamFiniteElementType.ENo25 => 3,
            (int)SesamFiniteElementType.ENo41 => 3,
            
            // Eltyps 59 and 63 are regarded as trilateral surface elements i.e. same finite element type as regular eltyp=3
            (int)SesamFiniteElementType.ENo59 => 3,
            (int)SesamFiniteElementType.ENo63 => 3,

            // 2D quadrilateral
            (int)SesamFiniteElementType.ENo9 => Surface_element_nodes,
            (int)SesamFiniteElementType.ENo24 => Surface_element_nodes,
            (int)SesamFiniteElementType.ENo33 => Surface_element_nodes,
            (int)SesamFiniteElementType.ENo42 => Surface_element_nodes,
            (int)SesamFiniteElementType.ENo52 => Surface_element_nodes,
            (int)SesamFiniteElementType.ENo53 => Surface_element_nodes,
            
            // Eltyps 60 and 64 are quadrilateral surface elements i.e. same finite element type as regular eltyp=9
            (int)SesamFiniteElementType.ENo60 => Surface_element_nodes,
            (int)SesamFiniteElementType.ENo64 => Surface_element_nodes,

            // 2D quadrilateral second order 
            (int)SesamFiniteElementType.ENo6 => 6,
            (int)SesamFiniteElementType.ENo26 => 6,
            (int)SesamFiniteElementType.ENo27 => 6,
            (int)SesamFiniteElementType.ENo32 => 6,
            (int)SesamFiniteElementType.ENo34 => 6,
            (int)SesamFiniteElementType.ENo43 => 6,
            (int)SesamFiniteElementType.ENo54 => 6,
            (int)SesamFiniteElementType.ENo55 => 6,

            // 2D quadrilateral second order 
            (int)SesamFiniteElementType.ENo8 => 8,
            (int)SesamFiniteElementType.ENo21 => 8,
            (int)SesamFiniteElementType.ENo28 => 8,
            (int)SesamFiniteElementType.ENo29 => 8,
            (int)SesamFiniteElementType.ENo35 => 8,
            (int)SesamFiniteElementType.ENo44 => 8,
            (int)SesamFiniteElementType.ENo56 => 8,

            (int)SesamFiniteElementType.ENo61 => 9,

            (int)SesamFiniteElementType.ENo31 => 10,

            (int)SesamFiniteElementType.ENo38 => 12,

            (int)SesamFiniteElementType.ENo30 => 15,
            (int)SesamFiniteElementType.ENo37 => 15,

            (int)SesamFiniteElementType.ENo57 => 16,

            (int)SesamFiniteElementType.ENo36 => 18,
            (int)SesamFiniteElementType.ENo58 => 18,

            (int)SesamFiniteElementType.ENo20 => 20,

            _ => throw new NotImplementedException("NotImplementedException -- Gelmnt1::NumberOfNodes -- " + 
                                                   eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture))
        };
    }


    /// <summary>
    /// Check if the finite element is of first order linear type.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <returns>True if first order type, false if not</returns>
    public static bool IsElementFirstOrder(SesamFiniteElementType eltyp)
    {
        // First order is defined as having no midside nodes.
        return !CoreDefinitions.GetElementHasMidsideNodes(eltyp);
    }

    
    /// <summary>
    /// Check if a given element line in a CBAR framework element is a real external boundary.
    /// </summary>
    /// <param name="node">One of the end points in the element line</param>
    /// <param name="connectedNode">The other end point in the elemen line</param>
    /// <param name="connectedNodes">The connected nodes from CbarFramework (currently read from Cbar-framework and Ciframe cards)</param>
    /// <returns>True if the element line is external boundary line, false if not</returns>
    public static bool IsElementLineExternalBoundaryLine(Gcoord node, int connectedNode, int[] connectedNodes)
    {
        // connectedNodes contains 100+ nodes
        // Here the task is to find if this line is already part of connected nodes, if it is final boundary line then discard.

        // The connected nodes are sorted by 3N-NODE or Ciframe-NODE 
        // They are not sorted by IFRAME     

        int ndx1;
        int ndx2;

        // Resolve and verify the node indices
        (ndx1, ndx2) = GetNodeIndexPair(node.Nodeno, connectedNode, connectedNodes);

        // Resolve and verify the node indices
        if (ndx1 > 0 && ndx2 > 0)
        {
            // 1. Special case: Check to see if we have a single element line with end points at detached nodal points
            //                  In this case the node indices are at the first and last position in the list
            //                  
            //                  Note: There may be detached nodes in the middle of the list. 
            //                        Those lines should not be skipped.
            int firstNodeNo = connectedNodes.First();
            int lastNodeNo = connectedNodes.Last();
            
            // The line joins the first and last entries of the list in either direction, which
            // means the list itself is the whole boundary line.
            if (firstNodeNo == node.Nodeno && lastNodeNo == connectedNode)
            {
                // Sure boundary line since the node list represents the full boundary line
                return true;
            }
            if (lastNodeNo == node.Nodeno && firstNodeNo == connectedNode) 
            {
                // Sure boundary line since the node list represents the full boundary line
                return true;
            }
            
            // 2. Check the node indices if they are adjacent
            if (Math.Abs(ndx1 - ndx2) == 1)
            {
                // Sure boundary line
                return true;
            }            
        }
        else
        {
            throw new ApplicationException("Gelmnt1.IsElementLineExternalBoundaryLine -- Connected nodes data structure is not consistent. A 'zero' index found.");
        }
        
        return false;
    }

    /// <summary>
    /// Check if 3N-Line element line is required or not based on element type.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <returns>True if the element line is required, false if not</returns>
    public static bool IsElementLineRequired(SesamFiniteElementType eltyp)
    {
        // Unknown types throw, so callers must limit themselves to the listed types.
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo59:
            case SesamFiniteElementType.ENo60:
                return true;

            // 2nd order geom
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo28:
                return false;

            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::IsElementLineRequired -- " + 
                                                  eltyp.ToString());
        }
    }
 
   
    /// <summary>
    /// Check if Sesam element type belongs to 1-D element.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <returns>True if it's a 2-noded or 3-noded line element, false if not</returns>
    public static bool Is1DElement(SesamFiniteElementType eltyp)
    {
        // Unlike the shape checks, unknown types return false here instead of throwing.
        switch (eltyp)
        {
                // 2-node
            case SesamFiniteElementType.ENo10:
            case SesamFiniteElementType.ENo15:
                // 2-nd order
            case SesamFiniteElementType.ENo22:
            case SesamFiniteElementType.ENo23:
                return true;
        }
        return false;
    }


    /// <summary>
    /// Check if Sesam element type belongs to 2-D element.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <returns>True if it's a 2-D element, false if not</returns>
    public static bool Is2DElement(SesamFiniteElementType eltyp)
    {
        switch (eltyp)
        {
            // 3-noded
            case SesamFiniteElementType.ENo3:
            case SesamFiniteElementType.ENo6:
            case SesamFiniteElementType.ENo8:
            case SesamFiniteElementType.ENo9:
            // Membranes
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo27:
            // Bending triangles
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo29:
            // Surface elements
            case SesamFiniteElementType.ENo59:
            case SesamFiniteElementType.ENo60:
            case SesamFiniteElementType.ENo63:
            case SesamFiniteElementType.ENo64:
                return true;

            default:
                return false;
        }
    }

    
    /// <summary>
    /// Check if element type is intrinsically equal
    /// </summary>
    /// <param name="eltypA">Element type to compare</param>
    /// <param name="eltypB">Element type to be compared with</param>
    /// <returns>True if intrinsically equal type, False if not</returns>
    public static bool AreElementsIntrinsicallyEqual(SesamFiniteElementType eltypA, SesamFiniteElementType eltypB)
    {
        // Shape is checked as beam, then tria, then quad. Each helper throws for types outside its
        // own list, so only the types listed in those helpers can be compared.
        if( IsElementBeam(eltypA) )
        {
            return IsElementBeam(eltypB);
        }
        
        if( IsElementTria(eltypA) )
        {
            return IsElementTria(eltypB);
        }

        if (IsElementQuad(eltypA))
        {
            return IsElementQuad(eltypB);
        }
        
        throw new ApplicationException("Gelmnt1::AreElementsIntrinsicallyEqual -- Unknown intrinsic shape for element type = " + eltypA.ToString() );
    }
    

    /// <summary>
    /// Check if finite element type is a tria type
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <returns>True if tria type, False if quad</returns>
    /// <exception cref="NotImplementedException">Error</exception>
    public static bool IsElementTria(SesamFiniteElementType eltyp)
    {
        // Only listed types are answered; others throw instead of returning false, so a false
        // means a known non-triangle.
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo59:
                return true;
            case SesamFiniteElementType.ENo15:
            case SesamFiniteElementType.ENo23:
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo60:
                return false;
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::IsElementTriangle -- " + eltyp.ToString());
        }
    }


    /// <summary>
    /// Check if finite element type is quad type, if not then use "IsElementTria()"
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <returns>True if quad type, False if tria or beam</returns>
    /// <exception cref="NotImplementedException">Error</exception>
    public static bool IsElementQuad(SesamFiniteElementType eltyp)
    {
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo60:
                return true;
            case SesamFiniteElementType.ENo15:
            case SesamFiniteElementType.ENo23:
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo59:
                return false;
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::IsElementQuad -- " + eltyp.ToString());
        }
    }


    /// <summary>
    /// Check if finite element type is a beam type element
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <returns>True if beam type, False if it is not beam</returns>
    /// <exception cref="NotImplementedException">Error</exception>
    public static bool IsElementBeam(SesamFiniteElementType eltyp)
    {
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo15:
            case SesamFiniteElementType.ENo23:
                return true;
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo59:
            case SesamFiniteElementType.ENo60:
                return false;
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::IsElementBeam -- " + eltyp.ToString());
        }
    }
 
    /// <summary>
    /// Get the internal node pair from the external nodes.
    /// </summary>
    /// <param name="nodeA">External node number for the first node</param>
    /// <param name="nodeB">External node number for the second node</param>
    /// <param name="externalInternalNodeMap">Mapping between external and internal nodes</param>
    /// <returns>Pair of integers (ValueTuple)</returns>
    public static (int, int) GetInternalNodeNumberPair(int nodeA, int nodeB, SortedDictionary<int, int> externalInternalNodeMap)
    {
        // Throws KeyNotFoundException if either external node is missing from the map.
        return (externalInternalNodeMap[nodeA], externalInternalNodeMap[nodeB]);
    }


    /// <summary>
    /// Get the internal node triple from the external nodes.
    /// </summary>
    /// <param name="nodeA">External node number for the first node</param>
    /// <param name="nodeB">External node number for the second node</param>
    /// <param name="nodeC">External node number for the third node</param>
    /// <param name="externalInternalNodeMap">Mapping between external and internal nodes</param>
    /// <returns></returns>
    public static (int, int, int) GetInternalNodeNumberTriple(int nodeA, int nodeB, int nodeC, SortedDictionary<int, int> externalInternalNodeMap)
    {
        return (externalInternalNodeMap[nodeA], externalInternalNodeMap[nodeB], externalInternalNodeMap[nodeC]);
    }


    /// <summary>
    /// Get the node indices for a consecutive pair of node numbers
    /// </summary>
    /// <param name="nodeA">First node number</param>
    /// <param name="nodeB">Second node number</param>
    /// <param name="nodeNumbers">Nodin for the element</param>
    /// <returns>Node pair of integers (ValueTuple)</returns>
    public static (int, int) GetNodeIndexPair(int nodeA, int nodeB, int[] nodeNumbers)
    {
        return (GetNodeIndex(nodeA, nodeNumbers), GetNodeIndex(nodeB, nodeNumbers));
    }

    
    /// <summary>
    /// Get the node indices for a consecutive pair of node numbers, including zero node numbers
    /// </summary>
    /// <param name="nodeA">First node number</param>
    /// <param name="nodeB">Second node number</param>
    /// <param name="nodeNumbers">Nodin for the element</param>
    /// <returns>Node pair of integers (ValueTuple)</returns>
    public static (int, int) GetNodeIndexPairPositive(int nodeA, int nodeB, List<int> nodeNumbers)
    {
        return (GetNodeIndexPositive(nodeA, nodeNumbers), GetNodeIndexPositive(nodeB, nodeNumbers));
    }


    /// <summary>
    /// Get the node indices for a pair of node numbers
    /// </summary>
    /// <param name="nodeA">First node number</param>
    /// <param name="nodeB">Second node number</param>
    /// <param name="nodeNumbers">Nodin for the element</param>
    /// <returns>Node pair of integers (ValueTuple)</returns>
    public static (int, int) GetNodeIndexPair(int nodeA, int nodeB, List<int> nodeNumbers)
    {
        return (GetNodeIndex(nodeA, nodeNumbers), GetNodeIndex(nodeB, nodeNumbers));
    }


    /// <summary>
    ///  Get the node indices for a consecutive triple of node numbers
    /// </summary>
    /// <param name="nodeA">First node number</param>
    /// <param name="nodeB">Second node number</param>
    /// <param name="nodeC">Third node number</param>
    /// <param name="nodeNumbers">Nodin for the element</param>
    /// <returns>Node triple of integers (ValueTuple)</returns>
    public static (int, int, int) GetNodeIndexTriple(int nodeA, int nodeB, int nodeC, int[] nodeNumbers)
    {
        return (GetNodeIndex(nodeA, nodeNumbers), GetNodeIndex(nodeB, nodeNumbers), GetNodeIndex(nodeC, nodeNumbers));
    }


    /// <summary>
    /// Get the node indices for a consecutive triple of node numbers
    /// </summary>
    /// <param name="nodeA">First node number</param>
    /// <param name="nodeB">Second node number</param>
    /// <param name="nodeC">Third node number</param>
    /// <param name="nodeNumbers">Nodin for the element</param>
    /// <returns>Node triple of integers (ValueTuple)</returns>
    public static (int, int, int) GetNodeIndexTriple(int nodeA, int nodeB, int nodeC, List<int> nodeNumbers)
    {
        return (GetNodeIndex(nodeA, nodeNumbers), GetNodeIndex(nodeB, nodeNumbers), GetNodeIndex(nodeC, nodeNumbers));
    }

    
    /// <summary>
    /// Determine the element edge from two node indices.
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    public static CoreDefinitions.ElementLine GetElementLine(SesamFiniteElementType eltyp, int nodeA, int nodeB)
    {
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo3:
            case SesamFiniteElementType.ENo9:
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo59:
            case SesamFiniteElementType.ENo60:
            case SesamFiniteElementType.ENo63:
            case SesamFiniteElementType.ENo64:
                // Routes through the int overload, which must list the same first-order types; a
                // type added here but not there throws there.
                return GetElementLine((int)eltyp, nodeA, nodeB);

            case SesamFiniteElementType.ENo6:
            case SesamFiniteElementType.ENo8:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo27:
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo29:
                // Second-order types go to the pair tables, which match two node indices;
                // three-index lookups use GetElementLine2.
                return GetElementLinePair2(eltyp, nodeA, nodeB);
        }

        throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLine -- " + eltyp.ToString());
    }


    /// <summary>
    /// Determine the element edge from two node indices.
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    public static CoreDefinitions.ElementLine GetElementLine(int eltyp, int nodeA, int nodeB)
    {
        switch (eltyp)
        {
            case (int)SesamFiniteElementType.ENo3:
            case (int)SesamFiniteElementType.ENo25:
            case (int)SesamFiniteElementType.ENo59:
            case (int)SesamFiniteElementType.ENo63:
                return GetElementLineBasicTriangles(nodeA, nodeB);

            case (int)SesamFiniteElementType.ENo9:
            case (int)SesamFiniteElementType.ENo24:
            case (int)SesamFiniteElementType.ENo60:
            case (int)SesamFiniteElementType.ENo64:
                return GetElementLineBasicQuadrilaterals(nodeA, nodeB);

            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLine -- " + 
                                                  eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }


    /// <summary>
    /// Determine the element edge from two node indices.
    /// </summary>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    public static CoreDefinitions.ElementLine GetElementLineBasicTriangles(int nodeA, int nodeB)
    {
        // Basic triangles - eltyp 3, 22, 25, 41

        if ((nodeA == 2 && nodeB == 3) || (nodeA == 3 && nodeB == 2))
        {
            // Edge across node 1
            return CoreDefinitions.ElementLine.Across1;
        }
        if ((nodeA == 3 && nodeB == 1) || (nodeA == 1 && nodeB == 3))
        {
            // Edge across node 2
            return CoreDefinitions.ElementLine.Across2;
        }
        if ((nodeA == 1 && nodeB == 2) || (nodeA == 2 && nodeB == 1))
        {
            // Edge across node 3
            return CoreDefinitions.ElementLine.Across3;
        }

        // Every edge test above accepts either node order; anything else falls through to the
        // internal, undefined or detached results of CheckPathological.
        return CheckPathological(nodeA, nodeB, 3);
    }


    /// <summary>
    /// Determine the element edge from two node indices.
    /// </summary>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    public static CoreDefinitions.ElementLine GetElementLineBasicQuadrilaterals(int nodeA, int nodeB)
    {
        // Basic quadrilaterals- eltyp 9, 24, 33, 42

        if ((nodeA == 1 && nodeB == 2) || (nodeA == 2 && nodeB == 1))
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        if ((nodeA == 2 && nodeB == 3) || (nodeA == 3 && nodeB == 2))
        {
            return CoreDefinitions.ElementLine.Across2;
        }
        if ((nodeA == 3 && nodeB == 4) || (nodeA == 4 && nodeB == 3))
        {
            return CoreDefinitions.ElementLine.Across3;
        }
        if ((nodeA == 4 && nodeB == 1) || (nodeA == 1 && nodeB == 4))
        {
            return CoreDefinitions.ElementLine.Across4;
        }

        return CheckPathological(nodeA, nodeB, 4);        
    }


    /// <summary>
    /// Determine the element edge from two node indices, where each is from a pair. Example: 3-4, 5-6 for Quad8
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    public static CoreDefinitions.ElementLine GetElementLinePair2(SesamFiniteElementType eltyp, int nodeA, int nodeB)
    {
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo6:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo27:
                return GetElementLineTrianglesPair(nodeA, nodeB);

            case SesamFiniteElementType.ENo8:
                return GetElementLineQuadrilateralsPair8(nodeA, nodeB);

            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo29:
                return GetElementLineQuadrilateralsPair(nodeA, nodeB);

            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLine2 -- " + eltyp.ToString());
        }
    }


    /// <summary>
    /// Determine the element edge from two/three node indices, where each is from a pair. Example: 3-4-5 for Quad8
    /// </summary>
    /// <param name="eltyp">Element type</param>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <param name="nodeC">Third node index. Optional. Omit for two-index case.</param>
    /// <returns>Element edge indicator as enum</returns>
    public static CoreDefinitions.ElementLine GetElementLine2(int eltyp, int nodeA, int nodeB, int nodeC = -1)
    {
        // nodeC defaults to -1 so two-index lines match the entries with -1 in the quadrilateral
        // tables.
        switch (eltyp)
        {
            case (int)SesamFiniteElementType.ENo6:
            case (int)SesamFiniteElementType.ENo26:
            case (int)SesamFiniteElementType.ENo27:
                return GetElementLineTriangles(nodeA, nodeB, nodeC);

            case (int)SesamFiniteElementType.ENo8:
                return GetElementLineQuadrilaterals8(nodeA, nodeB, nodeC);

            case (int)SesamFiniteElementType.ENo28:
            case (int)SesamFiniteElementType.ENo29:
                return GetElementLineQuadrilaterals(nodeA, nodeB, nodeC);

            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLine2 -- " + 
                                                  eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }


    /// <summary>
    /// Get the element nodes for a given finite element type and element line.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <param name="line">Line id</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three ordered integers</returns>
    public static (int, int, int) GetElementNodes(SesamFiniteElementType eltyp, CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {
        switch (eltyp)
        {
            case SesamFiniteElementType.ENo3:
            case SesamFiniteElementType.ENo9:
            case SesamFiniteElementType.ENo24:
            case SesamFiniteElementType.ENo25:
            case SesamFiniteElementType.ENo59:
            case SesamFiniteElementType.ENo60:
            case SesamFiniteElementType.ENo63:
            case SesamFiniteElementType.ENo64:
                // The Uls flag is passed on, but basic quadrilaterals ignore it and always use one
                // order.
                return GetElementNodes((int)eltyp, line, ulsUsage);

            case SesamFiniteElementType.ENo6:
            case SesamFiniteElementType.ENo8:
            case SesamFiniteElementType.ENo26:
            case SesamFiniteElementType.ENo27:
            case SesamFiniteElementType.ENo28:
            case SesamFiniteElementType.ENo29:
                return GetElementNodes2((int)eltyp, line, ulsUsage);
        }

        throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementNodes -- " + eltyp.ToString());
    }


    /// <summary>
    /// Get the element nodes for a given finite element type and element line.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <param name="line">Line id</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three ordered integers</returns>
    public static (int,int,int) GetElementNodes(int eltyp, CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {        
        switch (eltyp)
        {
            case (int)SesamFiniteElementType.ENo3:
            case (int)SesamFiniteElementType.ENo25:
            case (int)SesamFiniteElementType.ENo59:
            case (int)SesamFiniteElementType.ENo63:
                return GetElementNodesBasicTriangles(line, ulsUsage);

            case (int)SesamFiniteElementType.ENo9:
            case (int)SesamFiniteElementType.ENo24:
            case (int)SesamFiniteElementType.ENo60:
            case (int)SesamFiniteElementType.ENo64:
                return GetElementNodesBasicQuadrilaterals(line);
                                 
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementNodes -- " + 
                                                  eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }


    /// <summary>
    /// Get the element nodes for a given finite element type and element line.
    /// </summary>
    /// <param name="eltyp">Sesam element type</param>
    /// <param name="line">Line id</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three ordered integers</returns>
    public static (int, int, int) GetElementNodes2(int eltyp, CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {
        switch (eltyp)
        {
            case (int)SesamFiniteElementType.ENo6:
            case (int)SesamFiniteElementType.ENo26:
            case (int)SesamFiniteElementType.ENo27:
                return GetElementNodesTriangles(line, ulsUsage);

            case (int)SesamFiniteElementType.ENo8:
                return GetElementNodesQuadrilaterals8(line, ulsUsage);

            case (int)SesamFiniteElementType.ENo28:
            case (int)SesamFiniteElementType.ENo29:
                return GetElementNodesQuadrilaterals(line, ulsUsage);

            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementNodes2 -- " + 
                                                  eltyp.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }


    /// <summary>
    /// Check if a given node is defining an element line.
    /// </summary>
    /// <param name="node">Node number</param>
    /// <param name="eltyp">Sesam element type</param>
    /// <param name="line">Line id</param>
    /// <param name="nodin">Node data from element</param>
    /// <param name="ulsUsage">Default is false (Fls - Fatigue Limit State)</param>
    /// <returns>True if node is on the first position for defining the line.</returns>
    public static bool IsNodeFirstOnElementLine(int node, SesamFiniteElementType eltyp,
                                                CoreDefinitions.ElementLine line, int[] nodin, bool ulsUsage = false)
    {
        var (intValue, secondParameter, thirdParameter) = GetElementNodes(eltyp, line, ulsUsage);

        // Element node ids from GetElementNodes are 1-based, so nodin is read at id - 1. Example:
        // Across1 of a basic triangle starts at node 2, read from nodin[1].
        int firstNodeValue = nodin[intValue - 1];
        // Arrays are zero based (not considering array value at position 0), 
        // which is why we need to retrieve the Nodin value at intValue - 1. 
        if (node == firstNodeValue)
        {
            return true;
        }
        return false;
    }

    #region private methods

    /// <summary>
    /// Get the node index for a given node in an ordered list.
    /// </summary>
    /// <param name="node">Node number to check</param>
    /// <param name="nodeNumbers">Array of node numbers</param>
    /// <returns>1-based node index, zero if not found</returns>
    private static int GetNodeIndex(int node, IEnumerable<int> nodeNumbers)
    {
        // Index is 1-based and 0 means not found, so callers can test "> 0" for presence; both
        // element line lookups below rely on this.
        var index = 1;
        foreach (var nn in nodeNumbers)
        {
            if (nn == node)
            {
                return index;
            }
            index++;
        }
   
        return 0;
    }

    /// <summary>
    /// Get the node index for a given node in an ordered list. Accounts for midside nodes.
    /// </summary>
    /// <param name="node">Node number to check</param>
    /// <param name="nodeNumbers">Array of node numbers</param>
    /// <returns>1-based node index, zero if not found</returns>
    private static int GetNodeIndexPositive(int node, IEnumerable<int> nodeNumbers)
    {
        var index = 1;
        foreach (var nn in nodeNumbers)
        {
            if (nn == node)
            {
                return index;
            }
            // Zero entries stand for absent midside nodes and do not advance the index, so the
            // result counts real nodes only. Example: looking for 20 in [10, 0, 20] gives 2, not
            // 3. Looking for 0 gives the position the next real node would have.
            if (nn > 0)
            {
                index++;
            }
        }

        return 0;
    }


    /// <summary>
    /// Get element line from node values using a pair method to identify the line
    /// </summary>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    private static CoreDefinitions.ElementLine GetElementLineTrianglesPair(int nodeA, int nodeB)
    {
        // Triangles- eltyp 6, 26, 27

        if ((nodeA == 2 && nodeB == 3) || (nodeA == 3 && nodeB == 2))
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        if ((nodeA == 1 && nodeB == 3) || (nodeA == 3 && nodeB == 1))
        {
            return CoreDefinitions.ElementLine.Across2;
        }
        if ((nodeA == 1 && nodeB == 2) || (nodeA == 2 && nodeB == 1))
        {
            return CoreDefinitions.ElementLine.Across3;
        }

        if (nodeA > 0 && nodeA <= 3 && nodeB > 0 && nodeB <= 3)
        {
            return CoreDefinitions.ElementLine.ElementInternal;
        }
        if (nodeA == 0 && nodeB == 0)
        {
            
            return CoreDefinitions.ElementLine.UndefinedElementLine;
        }
        if (nodeA == 0 || nodeB == 0)
        {
            return CoreDefinitions.ElementLine.Detached;
        }

        // Indices above 3 or negative are not valid for a triangle.
        throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLineTrianglesPair -- Unknown node pair.");
    }


    /// <summary>
    /// Get element line from node indexes
    /// </summary>
    /// <param name="nodeA">Node index A</param>
    /// <param name="nodeB">Node index B</param>
    /// <param name="nodeC">Node index C</param>
    /// <returns>Element edge indicator as enum</returns>
    private static CoreDefinitions.ElementLine GetElementLineTriangles(int nodeA, int nodeB, int nodeC)
    {
        // Triangles- eltyp 6, 26, 27
        
        if (nodeA == 2 && nodeB == 5 && nodeC == 3)
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        if (nodeA == 1 && nodeB == 6 && nodeC == 3)
        {
            return CoreDefinitions.ElementLine.Across2;
        }
        if (nodeA == 1 && nodeB == 4 && nodeC == 2)
        {            
            return CoreDefinitions.ElementLine.Across3;
        }

        return CheckPathological(nodeA, nodeB, 3);      
    }
 

    /// <summary>
    /// Get the element nodes for a given element type and element line 
    /// </summary>
    /// <param name="line">Element line</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three integers representing the nodes on this element edge</returns>
    private static (int, int, int) GetElementNodesBasicTriangles(CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {
        switch (line)
        {
            case CoreDefinitions.ElementLine.Across1:
                // The third value -1 means the line has no midside node.
                return (2, 3, -1);
            case CoreDefinitions.ElementLine.Across2:
                // Uls reverses Across2 to 3-1 so all three edges keep the same running sense
                // around the triangle; Fls keeps the ascending order 1-3.
                return ulsUsage ? (3, 1, -1) : (1, 3, -1);
            case CoreDefinitions.ElementLine.Across3:
                return (1, 2, -1);
            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementNodesBasicTriangles -- Unknown line.");
        }
    }


    /// <summary>
    /// Get the element nodes for a given element type and element line 
    /// </summary>
    /// <param name="line">Element line</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three integers representing the nodes on this element edge</returns>
    private static (int, int, int) GetElementNodesTriangles(CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {
        // Node sequential in the anti-clockwise sense
        if (ulsUsage)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.Across1:
                    return (2, 5, 3);
                case CoreDefinitions.ElementLine.Across2:
                    // Only Across2 differs between Uls and Fls: 3-6-1 instead of 1-6-3, keeping
                    // the edges in one running sense.
                    return (3, 6, 1);
                case CoreDefinitions.ElementLine.Across3:
                    return (1, 4, 2);
                default:
                    throw new NotImplementedException(
                        "NotImplementedException -- Gelmnt1::GetElementNodesTriangles -- Unknown line.");
            }
        }
        switch (line)
        {
            case CoreDefinitions.ElementLine.Across1:
                return (2, 5, 3);
            case CoreDefinitions.ElementLine.Across2:
                return (1, 6, 3);
            case CoreDefinitions.ElementLine.Across3:
                return (1, 4, 2);
            default:
                throw new NotImplementedException(
                    "NotImplementedException -- Gelmnt1::GetElementNodesTriangles -- Unknown line.");
        }
    }


    /// <summary>
    /// Get element line from node values using a pair method to identify the line
    /// </summary>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    private static CoreDefinitions.ElementLine GetElementLineQuadrilateralsPair(int nodeA, int nodeB)
    {
        // Quadrilaterals- eltyp 8, 21, 28, 29

        if ((nodeA == 1 && nodeB == 2) || (nodeA == 2 && nodeB == 1))
        {
            return CoreDefinitions.ElementLine.Across6;
        }
        if ((nodeA == 2 && nodeB == 3) || (nodeA == 3 && nodeB == 2))
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        if ((nodeA == 3 && nodeB == 4) || (nodeA == 4 && nodeB == 3))
        {
            return CoreDefinitions.ElementLine.Across4;
        }
        if ((nodeA == 4 && nodeB == 1) || (nodeA == 1 && nodeB == 4))
        {
            return CoreDefinitions.ElementLine.Across3;
        }

        return CheckPathological(nodeA, nodeB, 4);
    }


    /// <summary>
    /// Get element line from node indexes
    /// </summary>
    /// <param name="nodeA">Node index A</param>
    /// <param name="nodeB">Node index B</param>
    /// <param name="nodeC">Node index C</param>
    /// <returns>Element edge indicator as enum</returns>
    private static CoreDefinitions.ElementLine GetElementLineQuadrilaterals(int nodeA, int nodeB, int nodeC)
    {
        // Quadrilaterals - eltyp 8, 21, 28, 29 

        if (nodeA == 3 && nodeB == 4 && nodeC == 5)
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        // Lines with only two indices are matched with nodeC = -1, the default of GetElementLine2,
        // which is how Across2 and Across5 are found.
        if (nodeA == 2 && nodeB == 6 && nodeC == -1)
        {
            return CoreDefinitions.ElementLine.Across2;
        }
        if (nodeA == 1 && nodeB == 8 && nodeC == 7)
        {
            return CoreDefinitions.ElementLine.Across3;
        }
        if (nodeA == 7 && nodeB == 6 && nodeC == 5)
        {
            return CoreDefinitions.ElementLine.Across4;
        }
        if (nodeA == 8 && nodeB == 4 && nodeC == -1)
        {
            return CoreDefinitions.ElementLine.Across5;
        }
        if (nodeA == 1 && nodeB == 2 && nodeC == 3)
        {
            return CoreDefinitions.ElementLine.Across6;
        }

        // Only the six listed index sequences in this order are accepted; the reverse order of a
        // line is not matched.
        throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLineQuadrilaterals -- Unknown node pair/triple.");
    }


    /// <summary>
    /// Get element line from node values using a pair method to identify the line. 
    /// This is only for line numbering convention for eltyp=8.
    /// </summary>
    /// <param name="nodeA">First node index</param>
    /// <param name="nodeB">Second node index</param>
    /// <returns>Element edge indicator as enum</returns>
    private static CoreDefinitions.ElementLine GetElementLineQuadrilateralsPair8(int nodeA, int nodeB)
    {
        // Quadrilaterals- eltyp 8 of certain element lines only

        if ((nodeA == 2 && nodeB == 3) || (nodeA == 3 && nodeB == 2))
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        if ((nodeA == 1 && nodeB == 4) || (nodeA == 4 && nodeB == 1))
        {
            return CoreDefinitions.ElementLine.Across3;
        }
        if ((nodeA == 1 && nodeB == 2) || (nodeA == 2 && nodeB == 1))
        {
            return CoreDefinitions.ElementLine.Across4;
        }
        if ((nodeA == 4 && nodeB == 3) || (nodeA == 3 && nodeB == 4))
        {
            return CoreDefinitions.ElementLine.Across6;
        }

        return CheckPathological(nodeA, nodeB, 4);
    }


    /// <summary>
    /// Get element line from node indexes for an eltyp=8 element.
    /// Reference: Sesam user manual eltyp=8 geometry included to determine element edge lines.
    /// </summary>
    /// <param name="nodeA">Node index A</param>
    /// <param name="nodeB">Node index B</param>
    /// <param name="nodeC">Node index C</param>
    /// <returns>Element edge indicator as enum</returns>
    private static CoreDefinitions.ElementLine GetElementLineQuadrilaterals8(int nodeA, int nodeB, int nodeC)
    {
        // Quadrilaterals - eltyp 8 of certain element lines only

        if (nodeA == 2 && nodeB == 6 && nodeC == 3)
        {
            return CoreDefinitions.ElementLine.Across1;
        }
        if (nodeA == 5 && nodeB == 7 && nodeC == -1)
        {
            return CoreDefinitions.ElementLine.Across2;
        }
        if (nodeA == 1 && nodeB == 8 && nodeC == 4)
        {
            return CoreDefinitions.ElementLine.Across3;
        }
        if (nodeA == 1 && nodeB == 5 && nodeC == 2)
        {
            return CoreDefinitions.ElementLine.Across4;
        }
        if (nodeA == 8 && nodeB == 6 && nodeC == -1)
        {
            return CoreDefinitions.ElementLine.Across5;
        }
        if (nodeA == 4 && nodeB == 7 && nodeC == 3)
        {
            return CoreDefinitions.ElementLine.Across6;
        }

        // Only the six listed ENo8 sequences in this order are accepted.
        throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementLineQuadrilaterals8 -- Unknown node pair/triple.");
    }

    /// <summary>
    /// Get the element nodes for a given element type and element line 
    /// </summary>
    /// <param name="line">Element line</param>
    /// <returns>Three integers representing the nodes on this element edge</returns>
    private static (int, int, int) GetElementNodesBasicQuadrilaterals(CoreDefinitions.ElementLine line)
    {
        switch (line)
        {
            case CoreDefinitions.ElementLine.Across1:
                return (1, 2, -1);
            case CoreDefinitions.ElementLine.Across2:
                return (2, 3, -1);
            case CoreDefinitions.ElementLine.Across3:
                return (3, 4, -1);
            case CoreDefinitions.ElementLine.Across4:
                return (4, 1, -1);

            default:
                throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementNodesBasicQuadrilaterals -- Unknown line.");
        }
    }


    /// <summary>
    /// Get the element nodes for a given element type and element line 
    /// </summary>
    /// <param name="line">Element line</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three integers representing the nodes on this element edge</returns>
    private static (int, int, int) GetElementNodesQuadrilaterals(CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {
        // Node sequential in the anti-clockwise sense
        if (ulsUsage)
        {
            switch (line)
            {
                case CoreDefinitions.ElementLine.Across1:
                    return (3, 4, 5);
                case CoreDefinitions.ElementLine.Across2:
                    return (2, 6, -1);
                case CoreDefinitions.ElementLine.Across3:
                    // Uls reverses Across3 and Across4 so their ends follow one running sense
                    // round the element; the other lines match the Fls table.
                    return (7, 8, 1);
                case CoreDefinitions.ElementLine.Across4:
                    return (5, 6, 7);
                case CoreDefinitions.ElementLine.Across5:
                    return (8, 4, -1);
                case CoreDefinitions.ElementLine.Across6:
                    return (1, 2, 3);

                default:
                    throw new NotImplementedException(
                        "NotImplementedException -- Gelmnt1::GetElementNodesQuadrilaterals -- Unknown line.");
            }
        }

        switch (line)
        {
            case CoreDefinitions.ElementLine.Across1:
                return (3, 4, 5);
            case CoreDefinitions.ElementLine.Across2:
                return (2, 6, -1);
            case CoreDefinitions.ElementLine.Across3:
                return (1, 8, 7);
            case CoreDefinitions.ElementLine.Across4:
                return (7, 6, 5);
            case CoreDefinitions.ElementLine.Across5:
                return (8, 4, -1);
            case CoreDefinitions.ElementLine.Across6:
                return (1, 2, 3);

            default:
                throw new NotImplementedException(
                    "NotImplementedException -- Gelmnt1::GetElementNodesQuadrilaterals -- Unknown line.");
        }
    }


    /// <summary>
    /// Get the element nodes for a given element type and element line. 
    /// Reference: Sesam user manual eltyp=8 geometry included to determine element edge lines.
    /// </summary>
    /// <param name="line">Element line</param>
    /// <param name="ulsUsage">Indicator of Uls usage. True for Uls (Default is false for Fls)</param>
    /// <returns>Three integers representing the nodes on this element edge</returns>
    private static (int, int, int) GetElementNodesQuadrilaterals8(CoreDefinitions.ElementLine line, bool ulsUsage = false)
    {
        // Node sequential in the anti-clockwise sense
        if (ulsUsage)
        {
            // ENo8 has only the Fls table; Uls callers get an exception instead of a wrong order.
            throw new NotImplementedException("NotImplementedException -- Gelmnt1::GetElementNodesQuadrilaterals8 -- Not implemented for Uls analysis.");
        }
        
        // Reference: Sesam user manual eltyp=8 geometry included to determine element edge lines.
        switch (line)
        {
            case CoreDefinitions.ElementLine.Across1:
                return (2, 6, 3);
            case CoreDefinitions.ElementLine.Across2:
                return (5, 7, -1);
            case CoreDefinitions.ElementLine.Across3:
                return (1, 8, 4);
            case CoreDefinitions.ElementLine.Across4:
                return (1, 5, 2);
            case CoreDefinitions.ElementLine.Across5:
                return (8, 6, -1);
            case CoreDefinitions.ElementLine.Across6:
                return (4, 7, 3);

            default:
                throw new NotImplementedException(
                    "NotImplementedException -- Gelmnt1::GetElementNodesQuadrilaterals8 -- Unknown line.");
        }
    }


    /// <summary>
    /// Check if a node pair is pathological, details in #188024[1] Step 1A
    /// </summary>
    /// <param name="nodeA">Node index A</param>
    /// <param name="nodeB">Node index B</param>
    /// <param name="maxId">Max id value for user to indiciate it is for these line Id values (5, 6 or 4)</param>
    /// <returns>Element edge indicator as enum</returns>
    /// <exception cref="NotImplementedException">Not found</exception>
    private static CoreDefinitions.ElementLine CheckPathological(int nodeA, int nodeB, int maxId)
    {
        // Line in the internal of the element
        if (nodeA > 0 && nodeA <= maxId && nodeB > 0 && nodeB <= maxId)
        {
            return CoreDefinitions.ElementLine.ElementInternal;
        }
        
        // A point element
        if (nodeA == 0 && nodeB == 0)
        {
            return CoreDefinitions.ElementLine.UndefinedElementLine;
        }

        // Check for zero in one node i.e. not in both, then return Detached
        if (nodeA == 0 || nodeB == 0)
        {
            return CoreDefinitions.ElementLine.Detached;
        }

        // Reached when an index is above maxId or negative, for example node 5 on a triangle.
        throw new NotImplementedException("NotImplementedException -- Gelmnt1::CheckPathological -- Unhandled node pair, nodeA = " 
                                           + nodeA.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", nodeB = " 
                                           + nodeB.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
    #endregion
}
