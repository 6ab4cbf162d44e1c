using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using Microsoft.Extensions.Logging;
using MELVENIX.Sesam.Sif.Ellib.Cpp;
using MELVENIX.Sesam.Sif.Ellib.Hub;

namespace MELVENIX.Sesam.RecTool.Parsers
{
    /// <summary>
    /// Class to convert line loads (intensities and positions) into equivalent nodal forces, i.e.
    /// moments included. The loads can either be distributed loads on beam elements or Morison loads.
    /// </summary>
    /// <remarks>
    /// The equivalent nodal loads are obtained by reusing the ELLIB routine BEAS33 or BTSS33 to
    /// compute the loads. The line load data are provided with each call.
    /// Geometrical and material data is read from the model data provided in the constructor.
    /// This will also pass on eccentricities and translations from the model, as it was read from SIF file
    /// in another context. Hence this class can be used repeatedly. Note that the number of stations is fixed
    /// at number of nodes, assuming velocity over element has a consistent wave component,
    /// although the element may be curved.
    /// Also note that loads are computed in global system (bending and surface loads in local strip axes).
    /// </remarks>
    public class LineLoadConverter : IDisposable
    {
        /// <summary>
        /// Each buffer is allocated once and reused on every call, so one converter instance must
        /// not be called from several threads at the same time.
        /// </summary>
        private readonly EllibBeamDataPOH beasData;
        private readonly EllibBeamDataPOH btssData;
        private readonly bool ignoreHinges;
        private readonly Dictionary<int,SifBeamElementProperties> beamProperties = new Dictionary<int, SifBeamElementProperties>();
        /// <summary>
        /// Records elements already warned about so that each element is logged at most once.
        /// </summary>
        private readonly HashSet<int> elementsWithWarning = new HashSet<int>();
        private const int maxHingeWarningsToPrint = 10;

        /// <summary>
        /// May be null; in that case warnings are simply not written.
        /// </summary>
        private ILogger? logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineLoadConverter"/> class.
        /// </summary>
        /// <param name="model">The model data containing element properties.</param>
        /// <param name="ignoreHinges">If true, hinges are ignored in the equivalent nodal load computation.</param>
        /// <param name="logger">The optional logger for warnings.</param>
        public LineLoadConverter(IModelData model, bool ignoreHinges, ILogger? logger)
        {
            // Properties for every beam element are collected up front, so a model lacking any
            // section, material, eccentricity, coordinate or orientation data fails here rather
            // than during conversion.
            Initialize(model, ignoreHinges);
            beasData = new EllibBeamDataPOH(2); // BEAS: two nodes
            btssData = new EllibBeamDataPOH(3); // BTSS: three nodes
            this.ignoreHinges = ignoreHinges;
            this.logger = logger;
        }

        /// <summary>
        /// Computes equivalent nodal loads for a beam element under a distributed line load.
        /// </summary>
        /// <param name="force">The line load components in <see cref="Direction"/> order (N/m or N for along-beam director).</param>
        /// <param name="l1">The distance from start node (internal node 1) to the load start.</param>
        /// <param name="l2">The distance from start node (internal node 1) to the load end.</param>
        /// <param name="entityno">The element (entity) number in the model (internal).</param>
        /// <param name="isMomentLoad">Whether the provided forces are moments (not yet supported).</param>
        /// <param name="loadVector">The buffer for output: equivalent nodal load in the ELLIB format <see cref="Direction"/>, last entries is filled with zeros if shorter load vector is returned (N or Nm).</param>
        /// <exception cref="Exception">Thrown when element properties are missing, element type is unsupported, or moment loads are provided.</exception>
        public void GetEquivalentNodalLoad(double[] force, double l1, double l2, int entityno, bool isMomentLoad, double[] loadVector)
        {
            // The check for moment loads comes before the property lookup, so a moment load is
            // rejected even for an unknown element.
            if(isMomentLoad)
                throw new Exception($"Moment line loads are not yet supported. Element {entityno} (internal) has a moment load defined.");

            if (beamProperties.TryGetValue(entityno, out SifBeamElementProperties properties))
            {
                if(properties.hasHinges)
                {
                    if(!ignoreHinges)
                    {
                        throw new Exception($"Hinges on beam elements are not supported in Morison load transfer. Element (internal) {entityno}. Hinges can be ignored for the purpose of Morison load transfer by setting ReconstructionInput.IgnoreHingesInMorisonElements to true.");
                    }
                    // Count is checked before Add so that no element is recorded once the cap is
                    // reached. The Add call only returns true the first time an element is seen.
                    if(elementsWithWarning.Count < maxHingeWarningsToPrint && elementsWithWarning.Add(entityno))
                    {
                        // The tenth distinct element gets the suppression notice in place of its
                        // own warning, so at most nine element-specific warnings are printed.
                        if(elementsWithWarning.Count < maxHingeWarningsToPrint)
                        {
                            logger?.LogWarning($"Hinges are ignored in Morison load transfer for beam element number {entityno} (internal). Impact of Morison load may be inaccurate. ");
                        }
                        else
                        {
                            logger?.LogWarning("At least one additional warning about hinges on beam elements with Morison load is suppressed. ");
                        }
                    }
                   
                }
                // The converter is chosen by the model's element type, and only these two types
                // are handled.
                if(properties.type == (int)MELVENIX.Sesam.Sif.Ellib.Cpp.ElementType.Bas)
                {
                    GetEquivalentBeasNodeLoad(force, l1, l2, entityno, properties, loadVector);
                }
                else if (properties.type == (int)MELVENIX.Sesam.Sif.Ellib.Cpp.ElementType.Btts)
                {
                    // The BTSS route ignores l1 and l2, so the load is passed without a load start
                    // or end position.
                    GetEquivalentBtssNodeLoad(force, entityno, properties, loadVector);
                }
                else
                {
                    throw new Exception($"Unsupported element type {properties.type} for element {entityno} (internal). Only BEAS (type {(int)ElementType.Bas}) and BTSS (type {(int)ElementType.Btts}) beam elements are supported for line load conversion.");
                }

            }
            else
            {
                throw new Exception($"Element properties not found for element {entityno} (internal). Cannot compute equivalent nodal load without element properties.");
            }
        }

        /// <summary>
        /// Each call overwrites the shared BTSS buffer, so the result must be copied out before the
        /// next call.
        /// </summary>
        private void GetEquivalentBtssNodeLoad(double[] force, int entityno, SifBeamElementProperties properties, double[] loadVectorBuffer)
        {
            int lineLoadSwitchId = (int)LineLoadSwitch.Osloidm;
            CopyFromPropertiesBtss(entityno, force, lineLoadSwitchId, properties);
            // Reads btssData.LoadInputData and fills LoadOutputData, which is then exposed through
            // btssData.LoadVector.
            Sesam.Sif.Ellib.Cpp.EllibCpp.btss33Hub(btssData.LoadInputData, btssData.LoadOutputData);
            CopyDataFillRemainingBuffer(btssData.LoadVector, loadVectorBuffer);
        }

        private void GetEquivalentBeasNodeLoad(double[] force, double l1, double l2, int entityno, SifBeamElementProperties properties, double[] loadVectorBuffer)
        {
            // BEAS uses a different line load switch from BTSS. Both switches come from the
            // LineLoadSwitch enumeration.
            int lineLoadSwitchId = (int)LineLoadSwitch.Olomoid;
            CopyFromPropertiesBeas(entityno, force, l1, l2, lineLoadSwitchId, properties);
            Sesam.Sif.Ellib.Cpp.EllibCpp.beas33Hub(beasData.LoadInputData, beasData.LoadOutputData);
            CopyDataFillRemainingBuffer(beasData.LoadVector, loadVectorBuffer);
        }

        /// <summary>
        /// Callers may pass one buffer large enough for either element type. Entries beyond the
        /// returned vector are zeroed so that no values from a previous element remain.
        /// </summary>
        private void CopyDataFillRemainingBuffer(double[] source, double[] destination)
        {
            if(destination.Length < source.Length)
                throw new Exception($"Destination buffer is too small. Required length is {source.Length}, but provided buffer has length {destination.Length}.");
            System.Array.Copy(source, destination, source.Length);
            // When the lengths are equal the fill count is zero, so nothing is written.
            System.Array.Fill(destination, 0.0, source.Length, destination.Length - source.Length);
        }

        /// <summary>
        /// The ignoreHinges parameter is not read here; only each element's hinge flag is stored,
        /// and the check happens per call.
        /// </summary>
        private void Initialize(IModelData model, bool ignoreHinges)
        {
            foreach ((int elementInternalNumber, int elementType) in model.GetBeamElementNumbersInternalAndType())
            {
                if (!model.TryGetSection(elementInternalNumber, out MELVENIX.Sesam.Sif.Ellib.Cpp.Section? section))
                {
                    throw new System.Exception($"Could not find section for element {elementInternalNumber}");
                }
                if (!model.TryGetMaterial(elementInternalNumber, out MELVENIX.Sesam.Sif.Ellib.Cpp.Material? mat))
                {
                    throw new System.Exception($"Could not find material for element {elementInternalNumber}");
                }
                if (!model.TryGetEccentricities(elementInternalNumber, out (double[], double[], double[]) eccentricities))
                {
                    throw new System.Exception($"Could not find eccentricities for element {elementInternalNumber}");
                }
                if (!model.TryGetNodeCoordinates(elementInternalNumber, out (double[], double[], double[]) coordinates))
                {
                    throw new System.Exception($"Could not find node coordinates for element {elementInternalNumber}");
                }
                if (!model.TryGetBeamOrientation(elementInternalNumber, out (double[], double[], double[]) orientation))
                {
                    throw new System.Exception($"Could not find beam orientation for element {elementInternalNumber}");
                }
                // Dictionary.Add throws if the model reports the same internal element number
                // twice.
                beamProperties.Add(elementInternalNumber, new SifBeamElementProperties
                {
                    section = section,
                    material = mat,
                    coordinates = coordinates,
                    eccentricities = eccentricities, 
                    orientation = orientation, 
                    type = elementType,
                    hasHinges = model.HasHinges(elementInternalNumber)
                });
            }
        }

        /// <summary>
        /// Distances hold the load start and end measured from internal node 1, in metres.
        /// </summary>
        private void CopyFromPropertiesBeas(int entityNumber, double[] forces, double l1, double l2, int lineLoadSwitch, SifBeamElementProperties properties)
        {
            CopyFromPropertiesCommon(properties, beasData);

            // length from start of element at uniform load (m)
            beasData.Distances[0] = l1;
            // length from start of element at end of uniform load (m)
            beasData.Distances[1] = l2;

            GetEllibBEASLoadVectorFormat(forces, beasData.LoadIntensities);

            beasData.Set(
                entityNumber,
                properties.material,
                properties.section,
                lineLoadSwitch
                );
        }

        private void CopyFromPropertiesBtss(int entityNumber, double[] forces, int lineLoadSwitch, SifBeamElementProperties properties)
        {
            CopyFromPropertiesCommon(properties, btssData);
            // Only forces.Length entries are copied. The remaining intensities keep whatever
            // values the previous call left in them.
            System.Array.Copy(forces,0,btssData.LoadIntensities, 0, forces.Length);

            btssData.SetBtss(
               entityNumber,
               properties.section,
               lineLoadSwitch
               );
        }

        /// <summary>
        /// Copies the node coordinates, eccentricities and orientation vectors into the shared
        /// buffer. The lengths come from the source arrays, so the buffer arrays must be at least
        /// as long. The parameter serves for both the BEAS and the BTSS buffers, despite its name.
        /// </summary>
        private void CopyFromPropertiesCommon(SifBeamElementProperties properties, EllibBeamDataPOH btssData)
        {
            System.Array.Copy(properties.coordinates.Item1, 0, btssData.CoordX, 0, properties.coordinates.Item1.Length);
            System.Array.Copy(properties.coordinates.Item2, 0, btssData.CoordY, 0, properties.coordinates.Item2.Length);
            System.Array.Copy(properties.coordinates.Item3, 0, btssData.CoordZ, 0, properties.coordinates.Item3.Length);

            System.Array.Copy(properties.eccentricities.Item1, 0, btssData.EccX, 0, properties.eccentricities.Item1.Length);
            System.Array.Copy(properties.eccentricities.Item2, 0, btssData.EccY, 0, properties.eccentricities.Item2.Length);
            System.Array.Copy(properties.eccentricities.Item3, 0, btssData.EccZ, 0, properties.eccentricities.Item3.Length);
            System.Array.Copy(properties.orientation.Item1, 0, btssData.GunivecX, 0, properties.orientation.Item1.Length);
            System.Array.Copy(properties.orientation.Item2, 0, btssData.GunivecY, 0, properties.orientation.Item2.Length);
            System.Array.Copy(properties.orientation.Item3, 0, btssData.GunivecZ, 0, properties.orientation.Item3.Length);
        }

        /// <summary>
        /// Turns a layout of 2 stations by 3 directions into 3 directions by 2 stations. For
        /// example, input index i*3+j goes to output index j*2+i, so input[4], which is station 1
        /// in direction 1, becomes output[3]. The input must hold at least six values.
        /// </summary>
        private static void GetEllibBEASLoadVectorFormat(double[] input, double[] output)
        {
            int nd = 3;
            int ns = 2;
            for( int i = 0; i < ns; ++i)
            {
                for( int j = 0; j < nd; ++j)
                {
                    output[j * ns + i] = input[i*nd + j];
                }
            }
        }

        /// <summary>
        /// Disposes unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Both buffers are released; the converter must not be used after this call.
            beasData.Dispose();
            btssData.Dispose();
        }
    }
}
