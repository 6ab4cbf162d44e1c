using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Card names, padded to eight characters as in the files (the CoreDefinitions NAME constants).
    /// </summary>
    public static class DataDeckTypes
    {
        public const string RDMLFACT = CoreDefinitions.NAMERDMLFACT;
        public const string RDRESREF = CoreDefinitions.NAMERDRESREF;
        public const string RDSERIES = CoreDefinitions.NAMERDSERIES;
        public const string RDSOIPRF = CoreDefinitions.NAMERDSOIPRF;
        public const string RDSTRAIN = CoreDefinitions.NAMERDSTRAIN;
        public const string RDSTRESS = CoreDefinitions.NAMERDSTRESS;
        public const string RDTRANS = CoreDefinitions.NAMERDTRANS;
        public const string RSUMLOAD = CoreDefinitions.NAMERSUMLOAD;
        public const string RSUMREAC = CoreDefinitions.NAMERSUMREAC;
        public const string RSUPTRAN = CoreDefinitions.NAMERSUPTRAN;
        public const string RVABSCIS = CoreDefinitions.NAMERVABSCIS;
        public const string RVELNFOR = CoreDefinitions.NAMERVELNFOR;
        public const string RVFATDAM = CoreDefinitions.NAMERVFATDAM;
        public const string RVFATDMG = CoreDefinitions.NAMERVFATDMG;
        public const string RVFORCES = CoreDefinitions.NAMERVFORCES;
        public const string RVNODACC = CoreDefinitions.NAMERVNODACC;
        public const string RVNODDIS = CoreDefinitions.NAMERVNODDIS;
        public const string RVNODREA = CoreDefinitions.NAMERVNODREA;
        public const string RVNODVEL = CoreDefinitions.NAMERVNODVEL;
        public const string RVSTRAIN = CoreDefinitions.NAMERVSTRAIN;
        public const string RVSTRESS = CoreDefinitions.NAMERVSTRESS;
    }

    /// <summary>Whether result values are real, or complex (real and imaginary part).</summary>
    public enum ComplexReal
    {
        Real = 0,
        Complex = 1,
    }

    /// <summary>Kind of an element result.</summary>
    public enum ElementResultType
    {
        Element,
    }

    /// <summary>Nodal result components, in the order of the six degrees of freedom.</summary>
    public enum NodeComponents
    {
        DisplacementX = 1,
        DisplacementY = 2,
        DisplacementZ = 3,
        RotationX = 4,
        RotationY = 5,
        RotationZ = 6,
    }

    /// <summary>Kind of a nodal result.</summary>
    public enum NodeResultType
    {
        Total,
        Elastic,
        Reference,
        Nodal,
        Displacement,
        Velocity,
        Acceleration,
        NModeDis,
        NModeVel,
        NModeAcc,
        NModeLoa,
    }

    /// <summary>Boundary condition code of a degree of freedom (BNBCD FIX): free, fixed, retained.</summary>
    public enum BoundaryConditionCodes
    {
        None = 0,
        Fixed = 1,
        Retained = 4,
    }

    /// <summary>Degrees of freedom of a node (GNODE ODOF, the digits of the free ones).</summary>
    public enum DegreesOfFreedomCode
    {
    }

    /// <summary>Element nodal force component codes of RDELNFOR (ICOMP).</summary>
    public enum RdelnforCompRef
    {
    }

    /// <summary>Reference identification of the abscissa of RDSERIES (ITYABS).</summary>
    public enum RefIdentNum
    {
    }

    /// <summary>Type of values of the ordinate of RDSERIES (ITYORD).</summary>
    public enum TypesOfValuesForOrdinate
    {
    }

    /// <summary>Analysis type of a result case (RDRESREF ICALTY); ICALTY 3, 5 and 6 are time domain analyses.</summary>
    public enum AnalysisType
    {
        FreeHarmonicResponseAnalysis = 4,
    }

    /// <summary>Kind of a reference value of a result case (RDRESREF IREFTY); 2 is a time instant, 5 a wave direction.</summary>
    public enum ReferenceDescriptionType
    {
        NaturalFrequency = 1,
    }

    /// <summary>Constants shared by the data types.</summary>
    public static class MELVENIXMagicNumbers
    {
        /// <summary>Culture of numbers in texts and files.</summary>
        public static readonly CultureInfo DefaultCulture = CultureInfo.InvariantCulture;
    }
}
