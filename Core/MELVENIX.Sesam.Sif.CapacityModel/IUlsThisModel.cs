/*
 * Contract for a disposable capacity model on a finite element mesh. It holds node and element
 * number maps in both directions, plus sorted node, element and plate data keyed by int. It also
 * builds stress extraction lines and result points in a chain of calls. The tuple from
 * GetStressExtractionLineData carries a dictionary that ConstructStressExtractionLines accepts and
 * a string. ComputeResultPoints returns the same type as GetResultPoints. The
 * GetElementsForStressComputers overloads turn either stress line data or result point data into a
 * SortedSet of ints, which is the input the stress computer lookups take. The model also exposes
 * the capacity model entity, result query, FEM model, tolerances and option settings it works
 * with.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using Geometry = MELVENIX.Sesam.Sif.Json.Geometry;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public interface IUlsThisModel : System.IDisposable
    {
        CoreDefinitions.ElementSide ElementSide { get; }
        SortedDictionary<int,int> ExternalInternalElementMap { get; }
        SortedDictionary<int,int> InternalExternalElementMap { get; }
        SortedDictionary<int,int> ExternalInternalNodeMap  { get; }
        SortedDictionary<int,int> InternalExternalNodeMap { get; }
        SortedDictionary<int, SortedDictionary<int, double[ ]>> OnAxisTransformations { get; }
        SortedDictionary<int, List<OnAxisInformation>> ConnectionNodeDistances { get; }
        SortedDictionary<int, Gcoord> SortedNodeCoordinatesOnInternalIndex { get; }
        SortedDictionary<int, Gelmnt1> SortedElementSpecificationsOnInternalIndex { get; }
        SortedDictionary<int, UlsFeAdjacencyData> SortedPlateAdjacencyOnPlateIndex { get; }
        SortedDictionary<int, Geometry> SortedPlateGeometryOnPlateIndex { get; }
        
        SortedDictionary<int, SortedDictionary<UlsThisModelEnums.UlsAxisSide,int>> SortedConnectionGeometryEntityLocation { get; }
        Dictionary<int, List<UlsStressExtractionLineAndElementLevels>> GetStressLines( EntConnection connection, bool standardCheck );
        SortedDictionary<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>> GetConnectionStressLinesAndElementLevels( bool standardCheck );
        (Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>>, string) GetStressExtractionLineData( bool standardCheck, SesamCoreUlsWarning sesamCoreUlsWarning, bool storeDataInString );
        /// <summary>
        /// The argument has the same type as the first item of the tuple from
        /// GetStressExtractionLineData.
        /// </summary>
        Dictionary<int, Dictionary<ISifIndex, Dictionary<UlsThisModelEnums.UlsAxisSide,SortedDictionary<int, UlsStressExtractionConnectionPoint>>>> ConstructStressExtractionLines(
            Dictionary<int, Dictionary<ISifIndex, UlsStressExtractionLineData>> stressLineConstructionData );
        /// <summary>
        /// storeDataInString defaults to false. The return type matches GetResultPoints.
        /// </summary>
        public Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> ComputeResultPoints( bool standardCheck,
            bool storeDataInString = false );
        Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>> GetResultPoints { get; }
        SortedDictionary<int, SortedDictionary<ISifIndex, OnAxisSectionInformation>> ConnectionOnAxisSectionInformation { get; }
        /// <summary>
        /// Accepts the structure returned by GetConnectionStressLinesAndElementLevels.
        /// </summary>
        SortedSet<int> GetElementsForStressComputers( SortedDictionary<int, Dictionary<int, List<UlsStressExtractionLineAndElementLevels>>> stressLinesAndElementLevels);
        /// <summary>
        /// Accepts the structure returned by ComputeResultPoints or GetResultPoints.
        /// </summary>
        SortedSet<int> GetElementsForStressComputers( Dictionary<int, Dictionary<ISifIndex, SortedDictionary<ISifIndex, List<UlsElementUnitDomainResultData>>>>
            elementUnitDomainResultData );
        /// <summary>
        /// The SortedSet argument has the type both GetElementsForStressComputers overloads return.
        /// </summary>
        SortedDictionary<int, ISesamCoreElementStressComputer> GetSesamCoreElementStressComputers( SortedSet<int> listOfFiniteElementIds );
        (SortedDictionary<int, ISesamCoreElementStressComputer> stressComputers, SortedDictionary<int, ISesamCoreElement> sesamCoreElements)
            GetSesamCoreElementStressComputersAndSesamCoreElement( SortedSet<int> listOfFiniteElementIds );
        double[ ] GetOnAxisTransformation( int connectionId, int internalOnAxisNodeId );
        SortedDictionary<int, Gcoord> OnAxisNodeCoordinatesOnInternalIndex { get; }
        /// <summary>
        /// The displacement list has the type ISestraResultQuery.GetNodalDisplacements returns. The
        /// stress computer has the value type of GetSesamCoreElementStressComputers. The double
        /// array has the type GetOnAxisTransformation returns. The method returns nothing.
        /// </summary>
        void GetTransformedStresses( List<INodeDisplacement> displacements, ISesamCoreElementStressComputer stressComputer, List<UlsElementUnitDomainResultData> elementUnitDomainResultData,
            double[ ] globalToLocalTransformation, SortedDictionary<double, List<IElementIdAndStressForce>> constructedLine );
        EntSGCMn CapacityModel { get; }
        ISestraResultQuery SestraResultQuery { get; }
        IUlsFemModel FemModel { get; }
        EngineeringTolerances Tolerances { get; }
        string CheckForUlsAnalysisWarning { get; }
        UlsControlOptionSettings ControlOptionSettings { get; }
    }
}
