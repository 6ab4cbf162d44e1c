// Nested types of CoreDefinitions that its callers use: names from every caller in the tree,
// values from the tables and switch statements of 056 and 149.

namespace MELVENIX.Sesam.SifApi.Core;

public partial class CoreDefinitions
{
    /// <summary>Finite element types. The ELTYP codes of GELMNT1 (ENoN is code N; the four-letter names are the same codes); the other names are types of other programs and get codes of their own from 1000.</summary>
    public enum SesamFiniteElementType
    {
        Undefined = 0,
        BEPS = 2,
        ENo2 = 2,
        CSTA = 3,
        ENo3 = 3,
        ENo6 = 6,
        ILST = 6,
        ENo8 = 8,
        IQQE = 8,
        ENo9 = 9,
        LQUA = 9,
        ENo10 = 10,
        TESS = 10,
        ENo11 = 11,
        GMAS = 11,
        ENo12 = 12,
        GLMA = 12,
        ENo13 = 13,
        GLDA = 13,
        BEAS = 15,
        ENo15 = 15,
        AXIS = 16,
        ENo16 = 16,
        AXDA = 17,
        ENo17 = 17,
        ENo18 = 18,
        GSPR = 18,
        ENo19 = 19,
        GDAM = 19,
        ENo20 = 20,
        IHEX = 20,
        ENo21 = 21,
        LHEX = 21,
        ENo22 = 22,
        SECB = 22,
        BTSS = 23,
        ENo23 = 23,
        ENo24 = 24,
        FQUS = 24,
        Fqus = FQUS,
        ENo25 = 25,
        FTRS = 25,
        Ftrs = FTRS,
        ENo26 = 26,
        SCTS = 26,
        Scts = SCTS,
        ENo27 = 27,
        MCTS = 27,
        ENo28 = 28,
        SCQS = 28,
        Scqs = SCQS,
        ENo29 = 29,
        MCQS = 29,
        ENo30 = 30,
        IPRI = 30,
        ENo31 = 31,
        ITET = 31,
        ENo32 = 32,
        TPRI = 32,
        ENo33 = 33,
        TETR = 33,
        ENo34 = 34,
        LCTS = 34,
        ENo35 = 35,
        LCQS = 35,
        ENo36 = 36,
        TRSI18 = 36,
        ENo37 = 37,
        TRSI15 = 37,
        ENo38 = 38,
        TRSI12 = 38,
        ENo40 = 40,
        GLSH = 40,
        AXCS = 41,
        ENo41 = 41,
        AXLQ = 42,
        ENo42 = 42,
        AXLS = 43,
        ENo43 = 43,
        AXQQ = 44,
        ENo44 = 44,
        CTCP = 51,
        ENo51 = 51,
        CTCL = 52,
        ENo52 = 52,
        CTAL = 53,
        ENo53 = 53,
        CTCC = 54,
        ENo54 = 54,
        CTAQ = 55,
        ENo55 = 55,
        CTLQ = 56,
        ENo56 = 56,
        CTCQ = 57,
        ENo57 = 57,
        CTMQ = 58,
        ENo58 = 58,
        ENo59 = 59,
        FTAS = 59,
        ENo60 = 60,
        FQAS = 60,
        ENo61 = 61,
        HCQS = 61,
        ENo63 = 63,
        THTS = 63,
        ENo64 = 64,
        THQS = 64,
        MATR = 70,
        GHEX = 100,
        BEAM2 = 1000,
        BEAM_ELEMENT = 1001,
        BEAM_ELEMENT_2D = 1002,
        BEAM_ELEMENT_SEC20 = 1003,
        BENDING_PLATE_ELEMENT = 1004,
        BENDING_PLATE_ELEMENT_QUAD4 = 1005,
        BENDING_SHELL_ELEMENT = 1006,
        BGMQU2 = 1007,
        BGMQUA = 1008,
        BGMTBR = 1009,
        BGTRIG = 1010,
        BQUAD = 1011,
        BQUAD_1ORDER = 1012,
        BTQUA_1ORDER = 1013,
        BTRIG = 1014,
        BTRIG_1ORDER = 1015,
        BTSP = 1016,
        Bar1N = 1017,
        Bar2 = 1018,
        Beam = BEAS, // 084 marks an on-axis stiffener segment as a beam piece when its element is a GELMNT1 beam
        BeamAxisymetric = BEAS, // 076 computes a BEAS beam through its beam class as a stand-in (Btsm)
        BeamStructuralSolidShell = BTSS, // the element type of 076's beam class (unit domain of BTSS)
        BiLinearShell3d = 1022,
        Btsm = BEAS,
        CBUSH_ELEMENT = 1024,
        CHEXA = 1025,
        CPENTA = 1026,
        CTETRA = 1027,
        CTRIA3 = 1028,
        CTRIA6 = 1029,
        CTRIA7 = 1030,
        Ctrm = 1031,
        Ctrs = 1032,
        Ctss = 1033,
        CubicBeamShell1d = 1034,
        CubicSolid3d = 1035,
        CubicTriangle2d = 1036,
        CubicTriangleShell = 1037,
        DAMPER = 1038,
        DAMPER_ELEMENT_DAMP6 = 1039,
        DAMPER_ELEMENT_DAMPING_3D = 1040,
        DAMPER_ELEMENT_GENERALISED_DOF = 1041,
        FEM_BMPR_SECTIONS = 1042,
        HEX = 1043,
        HQUAD = 1044,
        HTRIG = 1045,
        HermiteBeam1d = 1046,
        HermiteOneDim = 1047,
        Hex20 = 1048,
        Hex8 = 1049,
        LinearBeam1d = 1050,
        LinearBeamShellQuadrangle3d = 1051,
        LinearBeamShellTriangle3d = 1052,
        LinearOneDim = 1053,
        LinearQuadrangle2d = 1054,
        LinearShell3d = 1055,
        LinearSolid3d = 1056,
        LinearSolid3dpenta = 1057,
        LinearTriangle2d = 1058,
        MASS = 1059,
        MASS_ELEMENT = 1060,
        MASS_ELEMENT_3_TERM = 1061,
        MASS_ELEMENT_3_TERM_PLANE = 1062,
        MASS_ELEMENT_6_TERM = 1063,
        MASS_ELEMENT_DIAGONAL_MATRIX = 1064,
        MAT1D4 = 1065,
        MAT2D = 1066,
        MAT2D4 = 1067,
        MAT2D8 = 1068,
        MAT2D9 = 1069,
        MAT2DH = 1070,
        MAT2DL = 1071,
        MAT2DL4 = 1072,
        MAT2DV = 1073,
        MAT3D20 = 1074,
        MAT3D8 = 1075,
        MEMBRANE_ELEMENT = 1076,
        MEMBRANE_ELEMENT_QUAD4 = 1077,
        MEMBRANE_ELEMENT_TRIA3 = 1078,
        Penta15 = 1079,
        Penta6 = 1080,
        Plane = 1081,
        QUAD = 1082,
        QUAD_ARB = 1083,
        QUAD_ARB_8 = 1084,
        Qass = 1085,
        Qdrm = 1086,
        Qdrs = 1087,
        Qrhm = 1088,
        Qrsm = 1089,
        Qrss = 1090,
        Quad4 = 1091,
        Quad4MidSidedShell = 1092,
        Quad4Shell = 1093,
        Quad8 = 1094,
        QuadraticBeamShell1d = 1095,
        QuadraticQuadrangle2d = 1096,
        QuadraticQuadrangleShell = 1097,
        QuadraticSolid3d = 1098,
        QuadraticTriangle2d = 1099,
        QuadraticTriangleShell = 1100,
        QuarticTriangle2d = 1101,
        SHEAR_PANEL_ELEMENT = 1102,
        SPRING = 1103,
        SPRING_ELEMENT = 1104,
        SQUS = 1105,
        SSBEAM = 1106,
        Shell3 = FTRS,
        Shell4 = FQUS,
        Shell6 = SCTS,
        Shell8 = SCQS,
        TEN4DL = 1111,
        TEN4DQ = 1112,
        TETRA = 1113,
        THN6 = 1114,
        THX8 = 1115,
        TRIAD_ELEMENT = 1116,
        TRIA_ARB = 1117,
        TRIA_ARB_6 = 1118,
        TRUSS = 1119,
        TSL4 = 1120,
        TSQ8 = 1121,
        Tet10 = 1122,
        Tet4 = 1123,
        Tri6MidSidedShell = 1124,
        Tria3 = 1125,
        Tria6 = 1126,
        TriangularMembraneElement = 1127,
        Trig3 = 1128,
        Trts = 1129,
        Truss = 1130,
        Type15Line = 1131,
        // The engine's names of the SIF element types it takes (GELMNT1 carries the SIF number).
        iBeam2L = BEAS,
        iMbq4L = LQUA,
        iShl3L = FTRS,
        iShl4L = FQUS,
        iShl6L = SCTS,
        iShl8L = SCQS,
        BeamOrthotropicMaterial = 1138,
    }

    /// <summary>Structural dimension of an element type (see GetSesamFiniteElementTypeDimension).</summary>
    public enum SesamFiniteElementTypeDimension
    {
        NoDimension = 0,
        Dim1Db = 1,
        Dim1Dm = 2,
        // Dim2D and Membrane2D are other names of the shell and membrane dimensions (084 names them so).
        Dim2D = Dim2Ds,
        Dim2Dm = 4,
        Dim2Ds = 5,
        Dim3D = 6,
        Illegal = 7,
        Membrane2D = Dim2Dm,
        SESAM_FINITE_ELEMENT_TYPE_DIMENSION_TREE_DIMENSIONAL_SHELL = 9,
        SESAM_FINITE_ELEMENT_TYPE_DIMENSION_TREE_DIMENSIONAL_SOLID = 10,
        SESAM_FINITE_ELEMENT_TYPE_DIMENSION_TWO_DIMENSIONAL = 11,
    }

    /// <summary>Index layout of a data type in the SIN database (data group table type definition code, see GetSinDataIndexType).</summary>
    public enum SinDataIndexType
    {
        NoIndexTypeDefined = -1,
        NoReference = 0,
        OneDimensional = 1,
        TwoDimensional = 2,
        ThreeDimensional = 3,
        IIFNoReference = 20,
        IIFOneReference1DataField = 21,
        IIFTwoReference12DataField = 22,
        IIFOneReference2DataField = 31,
        IIFNoReferenceDateText = 40,
        RIFOneReference = 41,
        RIFTwoReference = 42,
        IIFOneReference1ManyWithTheSameReference = 51,
        IIFTwoReference15ManyWithTheSameReference = 52,
        HIERARCH = 1000,
        Invalid = NoIndexTypeDefined,
        One = OneDimensional,
        OneWhereOneEqualBlock = IIFOneReference1DataField,
        OneWhereOneEqualElementTypCoord = IIFTwoReference12DataField,
        OneWhereOneEqualOneGroup = IIFOneReference2DataField,
        OneWhereOneEqualSuperElement = RIFOneReference,
        OneWhereOneEqualTwoGroups = RIFTwoReference,
        OneWithOneReadact = IIFNoReference,
        OneWithTwoReaderfts = IIFNoReferenceDateText,
        SifDataTypeConnectionMasterConnectionElements = IIFTwoReference15ManyWithTheSameReference,
        SifDataTypeTableOfContextIndexes = IIFOneReference1ManyWithTheSameReference,
        SifIndexDefinitionMustBeDefined = 1012,
        SifIndexDefinitionUndefined = 1013,
        Three = ThreeDimensional,
        Two = TwoDimensional,
        WithAnyKindOfRepetitionMultipleTimes = IIFOneReference1ManyWithTheSameReference,
        WithExtraDataTypRows = IIFTwoReference15ManyWithTheSameReference,
        Zero = NoReference,
    }

    /// <summary>Kind of interface file.</summary>
    public enum SifFileType
    {
        InputSifFile = SIF,
        SIF = 1,
        SIN = 2,
        SIU = 3,
        Sie = 4,
        Sif = SIF,
        SifResultFile = 6,
        Sin = SIN,
        SinFile = SIN,
        Siu = SIU,
    }

    /// <summary>Kind of card (see GetCardType).</summary>
    public enum CardType
    {
        BASICTEXTCARD = 0,
        CARD = 1,
        DateTextCard = 2,
        GROUP_FIXED_NOT_ELEMENT = 3,
        TDTEXTCARD = 4,
        TdTextCard = 5,
    }

    /// <summary>How a reader reads data.</summary>
    public enum ReadMethod
    {
        BlockRead = 0,
        FatigueService = 1,
        Flat = 2,
    }

    /// <summary>Stress component codes of RDSTRESS/PDSTRESS (ICOMP); 1 to 29 in the order of RdstressCompRefDescription.</summary>
    public enum RdstressCompRef
    {
        Sigxx = 1,
        Sigyy = 2,
        Sigzz = 3,
        Tauxy = 4,
        Tauxz = 5,
        Tauyz = 6,
        Sigmx = 7,
        Sigmy = 8,
        Sigbyx = 9,
        Sigbzx = 10,
        Sigbxy = 11,
        Sigbzy = 12,
        Sigbxz = 13,
        Sigbyz = 14,
        Taubxy = 15,
        Taubxz = 16,
        Taubyx = 17,
        Taubyz = 18,
        Taubzx = 19,
        Taubzy = 20,
        Tautxy = 21,
        Tautxz = 22,
        Tautzy = 23,
        Sigrr = 24,
        Taurz = 25,
        Hoop = 26,
        PSig1 = 27,
        PSig2 = 28,
        PSig3 = 29,
        BeamCurved_planeMaxshearPlaneBend = 1000,
        BeamCurved_planeStressInPlaneBend = 1001,
        BeamCurved_planeStressLateralBend = 1002,
        NormalX = 1003,
        NormalY = 1004,
        PSTFJ = 1005,
        PSTSJ = 1006,
        PSTTJ = 1007,
        PlaneStress_General_1 = 1008,
        PlaneStress_General_12 = 1009,
        PlaneStress_General_2 = 1010,
        PrincipalStress1 = 1011,
        PrincipalStress2 = 1012,
        RBXBYBZ = 1013,
        RPRIN1PRIN2 = 1014,
        RPRINC1 = 1015,
        RPRINC2 = 1016,
        RXX = 1017,
        RXY = 1018,
        RYY = 1019,
        RdmincmX = 1020,
        RdmincmY = 1021,
        RdsigmaX = 1022,
        RdsigmaXY = 1023,
        RdsigmaY = 1024,
        SIGM3 = 1025,
        SIGM4 = 1026,
        SX = 1027,
        SY = 1028,
        SZ = 1029,
        S_Principle = 1030,
        S_VonMises = 1031,
        Sig_equiv_PLUS_BENDING_PLUS = 1032,
        Sig_x_sig_y_BENDING = 1033,
        Sig_xx_sig_yy_BENDING = 1034,
        Sig_xx_sig_yy_MEMBRANE = 1035,
        Sig_xx_sig_yy_MEMBRANE_PLUS_BENDING_PLUS = 1036,
        Sigxy = 1037,
        SxAtXWith0Tx = 1038,
        SxAtXWithTx = 1039,
        SxAtXWithTy = 1040,
        TAU34 = 1041,
        TXY = 1042,
        TXZ = 1043,
        TYZ = 1044,
        Tau = 1045,
        tau_n2strss = 1046,
        tau_nstrss = 1047,
        tau_nthstrss = 1048,
    }

    /// <summary>Force component codes of RDFORCES (ICOMP): the section forces and moments 1 to 6; the other names get codes of their own.</summary>
    public enum RdforcesCompRef
    {
        FX = 1,
        FY = 2,
        FZ = 3,
        MX = 4,
        MY = 5,
        MZ = 6,
        BeamCurved_normalForce = 1000,
        BeamCurved_shearForceInPlane = 1001,
        BeamCurved_shearForceNormalToPlane = 1002,
        BeamCurved_torsionalMomentInPlane = 1003,
        BeamCurved_momentInPlane = 1004,
        BeamCurved_momentNormalToPlane = 1005,
        DistributedForceFx = 1006,
        DistributedForceFy = 1007,
        DistributedForceFz = 1008,
    }

    /// <summary>Strain component codes of RDSTRAIN (ICOMP).</summary>
    public enum RdstrainCompRef
    {

    }

    /// <summary>Stress state of an element result.</summary>
    public enum StressState
    {
        ENUM_YSTSTST_3D2D = 0,
        ENUM_YSTSTST_3D5C = 1,
        ENUM_YSTSTST_3D6 = 2,
        // 084's principal stress computers name the three component layouts (3, 5 and 6 components) so.
        HarmonicAxiSymStress = ENUM_YSTSTST_3D5C,
        PlaneStress = ENUM_YSTSTST_3D2D,
        Stress3DGeneral = ENUM_YSTSTST_3D6,
        Stress_2D_Element = ENUM_YSTSTST_3D2D,
        Stress_3D_Element = ENUM_YSTSTST_3D6,
        Stress_Undetermined = ENUM_YSTSTST_3D5C,
    }

    /// <summary>Line of an element (edge or line through it).</summary>
    public enum ElementLine
    {
        Undefined = 0,
        Across1 = 1,
        Across2 = 2,
        Across3 = 3,
        Across4 = 4,
        Across5 = 5,
        Across6 = 6,
        Bottom = 7,
        Detached = 8,
        Diagonal = 9,
        DiagonalNode13 = 10,
        DiagonalNode24 = 11,
        ELEMENT_TOP_SURFACE = 12,
        ELEMENT_TRIANGLE_LINE_1 = 13,
        ELEMENT_TRIANGLE_LINE_2 = 14,
        ELEMENT_TRIANGLE_LINE_3 = 15,
        ElementInternal = 16,
        ElementLineLeftSide = 17,
        LP = 18,
        Line1 = 19,
        Line2 = 20,
        Line3 = 21,
        Line4 = 22,
        Line5 = 23,
        Line6 = 24,
        LineEnd = 25,
        LineExternal = 26,
        LineInternal = 27,
        LineMidSide = 28,
        LineOne = 29,
        LineStart = 30,
        LineThree = 31,
        LineTwo = 32,
        LowerUpper = 33,
        Mid = 34,
        Top = 35,
        UL = 36,
        UndefinedElementLine = 37,
        Unknown = 38,
    }

    /// <summary>How an element line is placed or split.</summary>
    public enum ElementLineCode
    {
        Unknown = 0,
        BowToStern = 1,
        ConnectedToLowerNode = 2,
        ConnectedToUpperNode = 3,
        Diagonal = 4,
        DissectLineOne = 5,
        DissectLineTwo = 6,
        DissectNodeOne = 7,
        DissectNodeTwo = 8,
        EndOfConnectionStress = 9,
        I25P75 = 10,
        IJ = 11,
        J25P75 = 12,
        JI = 13,
        LeftDissectedElementLine = 14,
        LowerTangent = 15,
        Midline = 16,
        NotDissected = 17,
        OtherElementLine = 18,
        PanelLineA = 19,
        Parallel = 20,
        ParallelElementDiagonal = 21,
        ParallelElementLine = 22,
        Retained05 = 23,
        Retained08 = 24,
        RightDissectedElementLine = 25,
        SplitNode12 = 26,
        SplitNode23 = 27,
        SternToBow = 28,
        TriNodeSplit1 = 29,
        TriNodeSplit2 = 30,
        UpperTangent = 31,
    }

    /// <summary>Where along an element line stresses are taken.</summary>
    public enum ElementLineStressOption
    {
        AllSidedStress = 0,
        ELEMENT_LINE_STRESS_OPTION_MIDPOINT = 1,
        EndPointsAndMidPoint = 2,
        ExtrapolatedFromGaussPoints = 3,
        InterpolatedOnLine = 4,
        MidPoint = 5,
        StressForceDisplacementAndLoad = 6,
        TwoSidesOfLine = 7,
    }

    /// <summary>Side of an element (surface) where results are taken.</summary>
    public enum ElementSide
    {
        None = 0,
        Both = 1,
        BothSides = 2,
        Bottom = 3,
        Element = 4,
        ElementLeftSide = 5,
        ElementSideBottom = 6,
        ElementSideBottomOrTop = 7,
        ElementSideInBetween = 8,
        ElementSideInside = 9,
        ElementSideInsideOrOutside = 10,
        ElementSideOutside = 11,
        ElementSideTop = 12,
        Inside = Middle, // the mid-plane stresses that the ULS model (ProjectionOnElementCenterLine) and 084 use
        MidPos = 14,
        Middle = 15,
        PositiveSide = 16,
        ProjectionOnElementCenterLine = Middle,
        ResultPlane = 18,
        SideA1 = 19,
        SideA2 = 20,
        SideAMidPoint = 21,
        SideBMidPoint = 22,
        Top = 23,
    }

    /// <summary>Context a core computation runs in. Global, LocalCore and SesamA are the names other
    /// versions give the standard (SesamCore) context, Assembly that of the element routine's own order (UnitDomainA).</summary>
    public enum SesamCoreContext
    {
        UNDEFINED = 0,
        Assembly = UnitDomainA,
        Constrained = SesamCore, // the hot-spot preparation node's context (071)
        FinelBool = 3,
        FourNodeShell = 4,
        Global = SesamCore,
        Legacy = 6,
        LocalCore = SesamCore,
        ReferenceSesamCore = 8,
        ScreeningDecimation_and_PostProcessing = SesamCore, // the fatigue run's context for on-the-fly screening (049)
        SesamA = SesamCore,
        SesamAnalyzer = 11,
        SesamCore = 12,
        SesamFatigue = 13,
        SifGallium = 14,
        SilentTree = 15,
        ULS = 16,
        Unconstrained = 17,
        UnitDomainA = 18,
        Sestra = SesamCore,
    }

    /// <summary>Options of core computations.</summary>
    public enum SesamCoreMethodOption
    {
        WarpCorrectorActive = 0,
    }

    /// <summary>Fatigue element check (method or stress point) of a check point.</summary>
    public enum SesamFatigueElementCheck
    {
        None = 0,
        AnyPoint = ElementStress, // the yield check's point definition (071): the element's stress points
        // 084's SesamCore check point names the element checks by these method names: the one-layer
        // checks (middle plane, centroid, beam, XC weld) and the two-layer ones (element, nodal, centre, notch welds).
        AtticeFatigueMaxStressRangeMethod = CentroidalElementStress,
        AtticeFatigueMinStressRangeMethod = CentroidalElementSurfaceStress,
        BeamStress = 4,
        Biaxial = 5,
        // The upper-case check names are older names of the same checks (149 names them so).
        CENTRE_STRESS = CentreElementStress,
        CENTRE_SURFACE = CentreElementSurfaceStress,
        CENTROID_SIDE1 = CentroidalElementStress,
        CENTROID_SIDE2 = CentroidalElementSurfaceStress,
        CORNER = NodalElementStress,
        CentreElementStress = 11,
        CentreElementSurfaceStress = 12,
        CentreLineResultsHotspotStress = 13,
        CentroidalElementStress = 14,
        CentroidalElementSurfaceStress = 15,
        ClassUsageMethod = ElementStress,
        CleavageFatigueMaxStressIntensityMethod = MiddlePlaneElementStress,
        CleavageFatigueMinStressIntensityMethod = MiddlePlaneElementSurfaceStress,
        D2 = 19,
        D4 = Type2, // a plate hot spot's check: lines of two surfaces (084's hot-spot statics) read at element stress points (084's level stresses)
        D5 = 21,
        Din108356Method = WeldNotchX,
        ELEMENT_MIDDLE_PLANE_SIDE1 = MiddlePlaneElementStress,
        ELEMENT_MIDDLE_PLANE_SIDE2 = MiddlePlaneElementSurfaceStress,
        ELEMENT_STRESS = ElementStress,
        ELEMENT_SURFACE = ElementSurfaceStress,
        EccentricityPointsHotspotStress = 27,
        ElementBending = 28,
        ElementStress = 29,
        ElementSurfaceStress = 30,
        ElementTension = 31,
        EurocodeMethod = CentreElementStress,
        FATIGUE_ELEMENT_CHECK_DEFAULT = 33,
        GermanischerLloydMethod = CentreElementSurfaceStress,
        Havncond = D4, // the plate hot spot's check as 071's preparation node names it
        IntersectionForcesHandbook = 36,
        IntersectionForcesModelLevel = 37,
        LineResultsHotspotStress = 38,
        LocalMemberBending = 39,
        LocalMemberTension = 40,
        LocalMemberTorsion = 41,
        MaxShear = 42,
        MaxVonMises = 43,
        MiddlePlaneElementStress = 44,
        MiddlePlaneElementSurfaceStress = 45,
        NodalElementStress = 46,
        NordicTimberCodesMethod = 47,
        NormalXz = 48,
        NormalY = 49,
        OffshoreMaxPrincipalStressMethod = WeldNoXCNoX,
        Q1 = 51,
        Q4 = 52,
        Q8 = 53,
        ReservedForFutureMethodEc1 = NodalElementStress,
        ReservedForFutureMethodEc5 = ElementSurfaceStress,
        Rrncond = D2, // the round hot spot's check as 071's preparation node names it
        SESAM_FATIGUE_ELEMENT_CHECK_01_AUTOSTRESS_INPLANE = 57,
        SESAM_FATIGUE_ELEMENT_CHECK_02_AUTOSTRESS_INSIDE = 58,
        SESAM_FATIGUE_ELEMENT_CHECK_03_AUTOSTRESS_OUTSIDE = 59,
        SESAM_FATIGUE_ELEMENT_CHECK_04_AUTOSTRESS_XY = 60,
        SESAM_FATIGUE_ELEMENT_CHECK_06_COILED_TUBING_CT_FATIGUE_CHECK = 61,
        SESAM_FATIGUE_ELEMENT_CHECK_09_3D_3_NORMAL_STRESS = 62,
        SESAM_FATIGUE_ELEMENT_CHECK_10_3D_4_SIGMA_X_BEAM = 63,
        SESAM_FATIGUE_ELEMENT_CHECK_11_3D_3_SHEAR_STRESS = 64,
        SESAM_FATIGUE_ELEMENT_CHECK_12_3D_4_TAU_BEAM = 65,
        SESAM_FATIGUE_ELEMENT_CHECK_2_NORMAL_STRESS = 66,
        SESAM_FATIGUE_ELEMENT_CHECK_3_SHEAR_STRESS = 67,
        SESAM_FATIGUE_ELEMENT_CHECK_4_Z_DIRECTION_LS = 68,
        SESAM_FATIGUE_ELEMENT_CHECK_5_TRESCA_LS_INSIDE = 69,
        SecondOrderScreening = 70,
        ShearFlowModelLevel = 71,
        ShearXy = 72,
        ShearYz = 73,
        ShellCentreResultsHotspotStress = 74,
        ShellEccentricityPointsHotspotStress = 75,
        ShellGivenAndLocalForcesModelLevel = 76,
        ShellShellBase = 77,
        ShellShellWeld = 78,
        T3 = 79,
        T6 = 80,
        T7 = 81,
        TankScantlingsMethod = BeamStress,
        To2DPlaneStress = 83,
        Torsion = 84,
        Type1Interpolated = 85,
        Type1Interpolated3dStressesBm3dCollOrx = 86,
        Type1Interpolated3dStressesShell3dCollBorx = 87,
        Type1Interpolated3dStressesShell3dCollOrx = 88,
        Type1Interpolated3dStressesShell3dCollOrxCtriangl = 89,
        Type1InterpolatedSeshydro = 90,
        Type1InterpolatedSoftware = 91,
        Type2 = ElementStress, // the element stress points of 084's level stresses: the SesamCore element check that reads them (036's result point interpreter)
        WarpingMethod = WeldXCXC,
        WeldNoXCNoX = 94,
        WeldNotchX = 95,
        WeldXCXC = 96,
        ForElementScreening = 97,
        GlobalInPlate = 98,
        GlobalOnPlate = 99,
        InPlane = 100,
        ShearAndTorsion = 101,
    }

    /// <summary>Side of a fatigue check point.</summary>
    public enum SesamFatigueCheckPointSide
    {
        NotAssigned = 0,
        A = Inside, // the plate hot spot's side as 071's preparation node names it
        BOTH = 2,
        BeamBottom = 3,
        BeamTop = 4,
        Both = 5,
        BothSides = 6,
        Bottom = 7,
        Inside = 8,
        Lower = 9,
        LowerSide = 10,
        MIDDLE_PLANE = 11,
        Middle = 12,
        MiddlePlane = 13,
        NA = 14,
        Negative = 15,
        NegativeZ = 16,
        NegativeZSide = 17,
        OpenSide = 18,
        OtherSide = 19,
        Outside = 20,
        Plate = 21,
        Positive = 22,
        PositiveZ = 23,
        PositiveZSide = 24,
        SESAM_FATIGUE_CHECK_POINT_SIDE_BOTTOM = 25,
        SESAM_FATIGUE_CHECK_POINT_SIDE_EITHER = 26,
        SESAM_FATIGUE_CHECK_POINT_SIDE_TOP = 27,
        SIDE1 = 28,
        SIDE2 = 29,
        Shell = 30,
        SideA = 31,
        SideB = 32,
        Top = 33,
        Upper = 34,
        UpperSide = 35,
        X = Outside, // the round hot spot's side as 071's preparation node names it
        Auto = 37,
    }

    /// <summary>Kind of fatigue check point.</summary>
    public enum SesamFatigueCheckPointType
    {
        NotAssigned = 0,
        Element = 1,
        ElementCheckPoint = 2,
        Hotspot = 3,
        JOINT_FORCE = 4,
        Joint = 5,
        Line = 6,
        Manual = 7,
        Point = 8,
    }

    /// <summary>Element method of a fatigue check point.</summary>
    public enum SesamFatigueCheckPointElementMethod
    {
        Undefined = 0,
        BendingType1 = 1,
        Default = 2,
        FsMethod = Screening2D, // the hot spot's element check points (084's FatigueCheckPointHotSpot): the 2D principal stresses
        // Other names of the two screening methods (084 and 071's strategy factories name them so).
        MaxPrincipal = MaxPrincipalStress,
        MaxPrincipalStress = 5,
        MaximumPrincipalStress = MaxPrincipalStress,
        PipeLongitudinal = 7,
        PrincipalStress2D = Screening2D,
        Screening2D = 9,
        StructuralFatigueElementMethod = 10,
    }

    /// <summary>Hot spot element patch type.</summary>
    public enum SesamFatigueHotSpotPatchType
    {
        Bar = 0,
        MID_THICKNESS_LINE = 1,
        MID_THICKNESS_POINT = 2,
        One_x_Two_And_A_Half_Type = 3,
        One_x_Two_Type = 4,
        Pipe = 5,
        SURFACE_LINE = _1_x_2_, // a 1 x 2 patch of first-order shells (084's verifier): its stresses averaged along the line (084's stress computer)
        SURFACE_POINT = 7,
        Simplified = 8,
        Standard1x3 = 9,
        Two_x_One_Type = 10,
        Two_x_Two_Type = 11,
        UsedParallelogramContour = 12,
        UsedRightAngledContour = _1_x_2_, // ... extrapolated as a right-angled first-order contour (084's FatigueCheckPointHotSpot)
        UsedRightAngledContourWithSecondOrderElements = 14,
        WeldedJoint = 15,
        _1_x_2_ = 16,
        _1_x_3_ = 17,
        _2_x_2_ = 18,
        _2_x_3_ = 19,
        UsedParallelogramContourWithSecondOrderElements = 20,
    }

    /// <summary>Hot spot type.</summary>
    public enum SesamFatigueHotSpotType
    {
        FORMULA_5_4_3 = 0,
        Global = 1,
        Line = 2,
        Linear = 3,
        NominalSup = 4,
        Plate = 5,
        Point = 6,
        Round = 7,
    }

    /// <summary>Hot spot effective stress method.</summary>
    public enum SesamFatigueHotSpotEffectiveStressMethod
    {
        CF12 = 0,
        MaximumShearStress = SIGM4341MARS, // the plate hot-spot run's method (071), counted by 084's S4341 accumulator
        ProtectAlways = 2,
        SIGM4341MARS = 3,
        Simple = 4,
        SesamFatigueHotSpotInPlaneShearStress = SIGM4341MARS, // 084's damage computer: the S4341 effective stress range of the S4341 accumulator's counts
        SesamFatigueHotSpotMultiDeviationEquivalentStress = 6,
    }

    /// <summary>Hot spot effective stress method (S4341).</summary>
    public enum SesamFatigueHotSpotEffectiveStressMethodS4341
    {
        A = 0,
        AnalyticMethodAt05T = 1,
        Direct = 2,
        FourPointSPerSlideExtrapolation = 3,
        WithAlphaScaling = 4,
    }

    /// <summary>Hot spot extrapolation type.</summary>
    public enum SesamFatigueHotSpotExtrapolationType
    {
        Goal = 0,
    }

    /// <summary>Hot spot interpolation type.</summary>
    public enum SesamFatigueHotSpotInterpolationType
    {
        CONSTANT = 0,
        LINEAR = 1,
        NangleInwardLinear = LINEAR, // the interpolation 071's hot-spot preparation node gives every patch
        order_2_ = 3,
        order_3__2_inDim_extrapolation = 4,
    }

    /// <summary>Equivalent stress method for plates with stresses in several directions.</summary>
    public enum SesamFatigueHotSpotPlateMultiDirEquivalentStressMethod
    {
        NotActive = 0,
        BasicShear = 1,
        CycleCoupled = 2,
        Max = 3,
        PartialSSQ = 4,
        SIGMH = 5,
        SIGMHV = 6,
        SIGMV = 7,
    }

    /// <summary>Alpha method of the RP-C203 hot spot stress.</summary>
    public enum SesamFatigueHotSpotRpc203AlphaMethod
    {

    }

    /// <summary>Sector method of a fatigue check.</summary>
    public enum SesamFatigueSectorMethod
    {
        None = 0,
        Area = 1,
        Method2 = 2,
        OneDegreeSector = 3,
        RepresentativeOrientations = 4,
        SESAM_FATIGUE_BASIC_SECTORS = 5,
        SESAM_FATIGUE_NON_UNIFORM_SECTORS = 6,
        Sector = 7,
        SectorMethod = 8,
        SesamFatigueSemiCircle = 9,
        SingleSectorOnElementBasis = 10,
        Automatic = 11,
    }

    /// <summary>Angle unit of fatigue input.</summary>
    public enum SesamFatigueAngleUnit
    {
        Degree = 0,
        Percentage = 1,
        SesamCAngleUnitRadian = 2,
    }

    /// <summary>Engineering adaptions applied to element checks.</summary>
    public enum EngineeringAdaptions
    {
        None = 0,
        CreateElementChecks = 1,
        NoAdaption = 2,
        NonAdapted = 3,
    }

    /// <summary>Order of the stress components in a plane stress array.</summary>
    public enum StressComponentOrder
    {
        SigmaXX = 0,
        SigmaYY = 1,
    }

    /// <summary>Beam element result components.</summary>
    public enum ElementResultsBeam
    {
        FX = 0,
    }

    /// <summary>Plate element result components.</summary>
    public enum ElementResultsPlate
    {
        FX = 0,
        MXX = 1,
    }

}

public partial class CoreDefinitions
{
    /// <summary>
    /// True when stresses are extracted along the element line: any element edge, and also an
    /// element internal line unless <paramref name="edgesOnly"/> is set. Undefined and detached
    /// lines are never used.
    /// </summary>
    public static bool ElementLineForStressExtraction(ElementLine elementLine, bool edgesOnly) =>
        elementLine switch
        {
            ElementLine.Across1 or ElementLine.Across2 or ElementLine.Across3 or ElementLine.Across4 or ElementLine.Across5
                or ElementLine.Across6 or ElementLine.Line1 or ElementLine.Line2 or ElementLine.Line3 or ElementLine.Line4
                or ElementLine.Line5 or ElementLine.Line6 => true,
            ElementLine.ElementInternal => !edgesOnly,
            _ => false,
        };
}

public partial class CoreDefinitions
{
    /// <summary>What a result point interpretation does with the stresses.</summary>
    public enum Action
    {
        Bending = 0,
        CheckElementStresses = 1,
        Membrane = 2,
        SetElementResults = 3,
        Shell = 4,
        Solid = 5,
    }

    /// <summary>How stresses are brought to a result point.</summary>
    public enum Method
    {
        EWM = 0,
        EXT = 1,
        Extrapolate = 2,
        HotSpot = 3,
        Interpolate = 4,
        NoAction = 5,
        SET = 6,
        StofatMethod = 7,
    }

    /// <summary>Part of an element a result point interpretation covers.</summary>
    public enum Area
    {
        Corner = 0,
        End = 1,
        Face = 2,
        InPlane = 3,
        Middle = 4,
        OneBnd = 5,
        PlaneStress = 6,
        WholeSection = 8,
        XY_area = 7,
    }

}

public partial class CoreDefinitions
{
    /// <summary>Definitions of the girder capacity models (imported by the buckling model JSON).</summary>
    public static class SesamGcmDefinitionsMn
    {
    }

    /// <summary>Definitions of the stiffener capacity models (imported by the buckling model JSON).</summary>
    public static class SesamScmDefinitionsMn
    {
    }
}

public partial class CoreDefinitions
{
    /// <summary>
    /// How stress concentration factors apply to an element type: to membrane, axisymmetric and
    /// solid elements through the axial and shear factors, to shells also through the bending
    /// factor; other element types take none.
    /// </summary>
    public enum ElementTypeForSCF
    {
        NotLegal = 0,
        ElementTypeMembrane = 1,
        ElementTypeShell = 2,
        ElementTypeSolid = 3,
        AxisymmetricElement = 4,
        MembraneElement = ElementTypeMembrane,
        ShellElement = ElementTypeShell,
    }

    public static ElementTypeForSCF IsLegalElementForSCF(SesamFiniteElementType elementType) =>
        elementType switch
        {
            SesamFiniteElementType.AXCS or SesamFiniteElementType.AXLQ or SesamFiniteElementType.AXLS or SesamFiniteElementType.AXQQ
                => ElementTypeForSCF.AxisymmetricElement,
            _ => GetSesamFiniteElementTypeDimension(elementType) switch
            {
                SesamFiniteElementTypeDimension.Dim2Dm => ElementTypeForSCF.ElementTypeMembrane,
                SesamFiniteElementTypeDimension.Dim2Ds => ElementTypeForSCF.ElementTypeShell,
                SesamFiniteElementTypeDimension.Dim3D => ElementTypeForSCF.ElementTypeSolid,
                _ => ElementTypeForSCF.NotLegal,
            },
        };
}

/// <summary>The element type look-ups of CoreDefinitions called on the element type itself.</summary>
public static class SesamFiniteElementTypeExtensions
{
    public static bool GetElementHasMidsideNodes(this CoreDefinitions.SesamFiniteElementType elementType) =>
        CoreDefinitions.GetElementHasMidsideNodes(elementType);

    public static bool Is2DElementThickShell(this CoreDefinitions.SesamFiniteElementType elementType) =>
        CoreDefinitions.Is2DElementThickShell(elementType);

    public static CoreDefinitions.ElementTypeForSCF IsLegalElementForSCF(this CoreDefinitions.SesamFiniteElementType elementType) =>
        CoreDefinitions.IsLegalElementForSCF(elementType);
}
