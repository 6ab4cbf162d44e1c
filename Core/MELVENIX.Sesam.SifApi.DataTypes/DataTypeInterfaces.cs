/*
 * Declares contracts only: cards that are read from and written to interface files and compared,
 * and read-only views of nodes, elements, units, materials, result points, stress and force
 * results and fatigue damage. A stress result specification and a stress result each bring
 * together a result point definition, its coordinates and a stress component definition. Fatigue
 * data nests from sector to critical plane candidate to result point damage, and hot spot data
 * from position to hot spot to parameter pairs. Real and imaginary values sit in separate arrays
 * next to a flag telling whether results are complex.
 */
using System.Collections.Generic;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    // The contracts of the data types: each holds the members its implementing class lists under
    // "Implement I..." and the members its callers use through it.

    /// <summary>A card that can be read from and written to an interface file.</summary>
    public interface ISifDataType
    {
        string Name { get; }
        void Initialize(double[] dataArray);
        void InitializeSif(double[] dataArray);
        void SetTextData(List<string> text);
    }

    /// <summary>A card that can give its data for writing.</summary>
    public interface IWriteDataTypes
    {
        double[] GetLfData();
        double[] GetSifDataArray();
        /// <summary>
        /// The culture comes from the caller; MELVENIXMagicNumbers.DefaultCulture is the invariant
        /// culture used for numbers in files.
        /// </summary>
        string ToHeaderString(CultureInfo cultureInfo);
        string ToDataString(CultureInfo cultureInfo);
    }

    /// <summary>A card that compares to another card of its type by value.</summary>
    public interface IByValueComparable<in T>
    {
        /// <summary>
        /// T is contravariant, so a comparable written for a base card type can stand where one for
        /// a derived card type is wanted; the same holds for ICardComparer, which takes both cards
        /// instead of comparing against itself.
        /// </summary>
        bool CompareToByValue(T compareTo);
    }

    /// <summary>Compares two cards.</summary>
    public interface ICardComparer<in T>
    {
        bool Compare(T toCompare, T compareWith);
    }

    public interface IComplex
    {
        bool Complex { get; }
    }

    public interface IResult
    {
        /// <summary>
        /// Id is an ISifIndex of one to three parts, so results keyed by it sort and match part by
        /// part when it is a SifIndexBase.
        /// </summary>
        ISifIndex Id { get; }
    }

    public interface IElementStress : IElementResult
    {
        RdstressCompRef[] StressComponents { get; }
    }

    public interface IElementStressAndForce
    {
        Point Point { get; }
        int Id { get; }
        bool Complex { get; }
        /// <summary>
        /// StressReal and StressImag go with StressComponents, and the force arrays with
        /// ForceComponents; Complex and ForcesAreComputed tell which of the arrays carry data.
        /// </summary>
        double[] StressReal { get; }
        double[] StressImag { get; }
        RdstressCompRef[] StressComponents { get; }
        bool ForcesAreComputed { get; }
        double[] ForceReal { get; }
        double[] ForceImag { get; }
        RdforcesCompRef[] ForceComponents { get; }
    }

    public interface IElementIdAndStressForce : IElementStressAndForce
    {
        /// <summary>
        /// Adds an element number beside the Id inherited from IElementStressAndForce.
        /// </summary>
        int ElementId { get; }
    }

    public interface IResultPointLayer
    {
        int NumberOfResultPoint { get; }
        List<Point> ResultPoints { get; }
    }

    public interface INodalCoordinates
    {
        int NodeNumber { get; }
        double X { get; }
        double Y { get; }
        double Z { get; }
    }

    public interface INodalSpecification
    {
        int NodeNumber { get; }
        int ExternalNodeNumber { get; }
        int NumberOfDegreesOfFreedom { get; }
        /// <summary>
        /// DegreesOfFreedomCode declares no named values, so this holds the code as a plain number
        /// cast to the enum.
        /// </summary>
        DegreesOfFreedomCode DegreesOfFreedom { get; }
    }

    public interface INodalTransformation
    {
        int NodeNumber { get; }
        double[] GlobalToLocalTransformation { get; }
        double[] LocalToGlobalTransformation { get; }
    }

    public interface INodalBoundaryConditions
    {
        int NodeNumber { get; }
        int NumberOfDegreesOfFreedom { get; }
        /// <summary>
        /// BoundaryConditionCodes names only 0, 1 and 4 (free, fixed, retained); any other code
        /// passes through as an unnamed enum value.
        /// </summary>
        BoundaryConditionCodes[] BoundaryConditionCodes { get; }
    }

    public interface INodalBeamOrientation
    {
        int BeamOrientationNumber { get; }
        double Xu { get; }
        double Yu { get; }
        double Zu { get; }
    }

    public interface INodalEccentricities
    {
        int EccentricityNumber { get; }
        bool CreatedZeroEccentricity { get; }
        double Xe { get; }
        double Ye { get; }
        double Ze { get; }
    }

    public interface INodalThickness
    {
        int GeometryNumber { get; }
        double Thickness { get; }
    }

    public interface INodalSection
    {
        int GeometryNumber { get; }
        SectionGeneralProperties SectionProperties { get; }
    }

    public interface IModelUnits
    {
        double LengthConversionFactor { get; }
        double ForceConversionFactor { get; }
        double TemperatureDifferenceConversionFactor { get; }
    }

    public interface IElementDataDefinition
    {
        int ElementNumber { get; }
        int ExternalElementNumber { get; }
        int ElementType { get; }
        SesamFiniteElementType SesamFiniteElementType { get; }
        int NumberOfNodes { get; }
        int[] ElementNodes { get; }
    }

    public interface IReferenceToElementData
    {
        int MaterialNumber { get; }
        List<int> GeometryNumbers { get; }
        List<int> EccentricityNumbers { get; }
        List<int> TransformationNumbers { get; }
    }

    /// <summary>An element's definition (GELMNT1) with its references (GELREF1).</summary>
    public interface ISifMetaElementData : IElementDataDefinition, IReferenceToElementData
    {
    }

    public interface IExternalResultCase
    {
        int InternalResultCaseReferenceNumber { get; }
        int RunNumber { get; }
        int ExternalResultCaseIdentificationNumber { get; }
        int SesamCalculationTypeNumber { get; }
        bool ComplexResults { get; }
    }

    public interface IElementResultPointDefinition
    {
        int ElementNumber { get; }
        int ResultPointAlternative { get; }
        SesamFiniteElementType Ieltyp { get; }
        int Ijkdim { get; }
        int Nrp { get; }
        double[] Ipoint { get; }
        /// <summary>
        /// One overload returns a new array, the other fills the tMatrix the caller supplies, so a
        /// loop over result points can reuse one buffer.
        /// </summary>
        double[] GetTransformation(int i);
        void GetTransformation(int i, double[] tMatrix);
    }

    public interface IElementResultPointCoordinates
    {
        int ExtrapolationMatrixOrder { get; }
        double[] ExtrapolationMatrixToCornerNodes { get; }
        double[] ExtrapolationMatrixToMidSideNodes { get; }
        double[] ExtrapolationMatrixToSurface { get; }
        double[] InterpolationMatrixToCentroid { get; }
        void ComputeTex(double[] ipoint);
        void ComputeTexMex();
        bool ElementSupportExtrapolationToNodes();
        (List<IResultPointLayer>, List<IResultPointLayer>) ComputeMandatoryAndNonMandatoryResultPointLayers(CoreDefinitions.SesamFiniteElementType elementType, double[] ipoint, CoreDefinitions.SesamCoreContext sesamCoreContext = CoreDefinitions.SesamCoreContext.SesamCore);
    }

    /// <summary>An element's result points (RDPOINTS) with their coordinates (RDIELCOR).</summary>
    public interface IElementResultPointData
    {
    }

    public interface IStressComponentDefinition
    {
        int StressComponentDefinitionNumber { get; }
        int NumberOfStressComponents { get; }
        RdstressCompRef[] StressComponents { get; }
    }

    public interface IElementStressResultSpecification
    {
        /// <summary>
        /// The same three parts that IElementStressResult carries, here without element number and
        /// result case.
        /// </summary>
        IElementResultPointDefinition Rdpoints { get; }
        IElementResultPointCoordinates Rdielcor { get; }
        IStressComponentDefinition Rdstress { get; }
    }

    public interface IElementStressResult
    {
        int ElementNumber { get; }
        int ResultCaseNumber { get; }
        bool Complex { get; }
        IElementResultPointDefinition ElementResultPointDefinition { get; }
        IElementResultPointCoordinates ElementResultPointCoordinates { get; }
        IStressComponentDefinition StressComponentDefinition { get; }
    }

    public interface ISifMaterial
    {
        int Matno { get; }
    }

    /// <summary>
    /// Elastic and yield data share Matno through ISifMaterial, so both can be matched to one
    /// material number.
    /// </summary>
    public interface ISifElasticMaterial : ISifMaterial
    {
        double Young { get; }
        double Shear { get; }
        double Poiss { get; }
        double Rho { get; }
        double Damp { get; }
        double Alpha { get; }
    }

    public interface ISifYieldMaterial : ISifMaterial
    {
        int Iyield { get; }
        double Yield { get; }
    }

    public interface IParams
    {
        /// <summary>
        /// Both members are settable, so a parameter pair can be filled after it is created.
        /// </summary>
        int Iparam { get; set; }
        double Param { get; set; }
    }

    public interface IHotSpot
    {
        int Ihotspot { get; }
        double Damage { get; }
        double Cycles { get; }
        /// <summary>
        /// This overload takes the width of each item, so hot spot values can be written in
        /// fixed-width columns.
        /// </summary>
        string ToString(int widthPerItem);
    }

    public interface IHotSpotEntry
    {
        int Ihotspot { get; set; }
        int Nproperties { get; set; }
        List<IParams> Properties { get; set; }
    }

    public interface IPos
    {
        int Ipos { get; set; }
        int Iname { get; set; }
        int Ijoint { get; set; }
        int Nhots { get; set; }
        /// <summary>
        /// Nhots and HotSpots are set separately; keeping the count equal to the list is up to
        /// whoever fills them, and the same holds for Nproperties, Nposprop and their lists.
        /// </summary>
        List<IHotSpot> HotSpots { get; set; }
    }

    public interface IPositionEntry
    {
        int Ipos { get; set; }
        int Iname { get; set; }
        int Ijoint { get; set; }
        int Irsncurv { get; set; }
        int Nposprop { get; set; }
        List<IParams> PositionProperties { get; set; }
        int Nhots { get; set; }
        List<IHotSpotEntry> HotSpots { get; set; }
    }

    /// <summary>Fatigue damage in one result point.</summary>
    public interface IFatigueDamageResult
    {
        int ResultPointNumber { get; }
        /// <summary>
        /// Damage is the only settable member, so it can be updated after the result is built while
        /// its point number and cycles stay fixed.
        /// </summary>
        double Damage { get; set; }
        double Cycles { get; }
        /// <summary>
        /// Each fatigue level (sector, critical plane, result point) takes the same culture and
        /// timeSeriesLength for its text.
        /// </summary>
        string ToDataString(CultureInfo cultureInfo, double timeSeriesLength);
        /// <summary>
        /// Returns text and, through the out tuple, whether the two are equal and their relative
        /// difference; ignoreCycles sets whether cycles take part in the check.
        /// </summary>
        string Compare(IFatigueDamageResult other, bool ignoreCycles, out (bool equal, double relativeDifference) equal);
    }

    /// <summary>A critical plane candidate: its angle and the damage in each result point.</summary>
    public interface IFatigueCriticalPlane
    {
        double Theta { get; }
        List<IFatigueDamageResult> Results { get; }
        string ToDataString(CultureInfo cultureInfo, double timeSeriesLength);
        string Compare(IFatigueCriticalPlane other, bool ignoreCycles, out (bool equal, double relativeDifference) equal);
    }

    /// <summary>A sector of critical plane candidates.</summary>
    public interface IFatigueSector
    {
        int NumberOfCriticalPlanes { get; }
        double FirstCriticalPlaneCandidateAngle { get; set; }
        double LastCriticalPlaneCandidateAngle { get; set; }
        List<IFatigueCriticalPlane> CriticalPlaneCandidates { get; }
        /// <summary>
        /// CriticalPlaneCandidates has only a getter, so candidates come in through this method or
        /// through the returned list itself; NumberOfCriticalPlanes and the two angle bounds sit
        /// beside it.
        /// </summary>
        void AddCriticalPlaneCandidate(IFatigueCriticalPlane criticalPlaneCandidate);
        string ToDataString(CultureInfo cultureInfo, double timeSeriesLength);
        string Compare(IFatigueSector other, bool ignoreCycles, out (bool equal, double relativeDifference) equal);
    }
}
