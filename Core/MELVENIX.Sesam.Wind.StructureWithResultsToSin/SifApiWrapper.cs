/*
 * Turns a StructureWithResults beam model and its time-step results into lists of SIF records
 * (ISifData), each built by SifDataFactory.Create from an eight-character card name and an array
 * of doubles. Apart from the Gnode records, each array starts with its own length. Callers pass in
 * dictionaries that map material names and (inner, outer) pipe diameters to numbers. The same
 * dictionaries feed GetBeamData, AddGpipe, AddGbeamg and AddMaterial, so the numbers in GELREF1
 * match the numbers of the geometry and material cards. Beams are tied to nodes by NodeNumber
 * through a linear search, and results are keyed by TimeStepNumber + 1 in both RVFORCES and
 * RDRESREF. Passing the same includeBladedLineLoads value to AddRdPoints and AddRvForces keeps
 * their two-point or three-point layouts in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Wind.Helpers.Math;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.Geometry;
using StructureWithResults;
using Vector3D = OBBEBEX.One.Geometry.Vector3D;
using Point3D = OBBEBEX.One.Geometry.Point3D;
using Matrix3D = OBBEBEX.One.Geometry.Matrix3D;

namespace MELVENIX.Sesam.Wind.StructureWithResultsToSin
{
    /// <summary>
    /// Stateless apart from the logger, so the methods can be called in any order; only the shared
    /// dictionaries and flags link their outputs.
    /// </summary>
    public static class SifApiWrapper
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type; the debug calls below
        /// check IsDebugEnabled first so no message is built when debug logging is off.
        /// </summary>
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        #region Public Methods

        /// <summary>
        /// Builds two parallel lists, one entry per node with a number of at least 1. The first
        /// list holds the records made from Gnode, and the second holds GCOORD records carrying the
        /// node number and its X, Y and Z coordinates.
        /// </summary>
        public static (List<ISifData> coordinateTriples, List<ISifData> transformationMatrices)
            GetNodeData(StructureWithResultsNode[] nodes)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetNodeData");
            }
            // A null node array gives a pair of nulls rather than empty lists, so callers have to
            // handle null.
            if (nodes == null)
            {
                return (null, null);
            }
            var coordinateTriple = new List<ISifData>();
            var transformationMatrix = new List<ISifData>();
            foreach (var structureWithResultsNode in nodes)
            {
                // Nodes numbered below 1 get no record at all; for example, node 0 is skipped,
                // while node 1 produces one entry in each list.
                if (Convert.ToDouble(structureWithResultsNode.NodeNumber,
                        CultureInfo.InvariantCulture) < 1)
                {
                    continue;
                }

                // The two constant arguments are passed to Gnode as they stand; its name and
                // GetLfData provide the card name and fields for the first list.
                var gnode = new Gnode(structureWithResultsNode.NodeNumber, 6, 123456);
                coordinateTriple.Add(SifDataFactory.Create(gnode.Name, gnode.GetLfData()));
                // Five fields: count 5, node number, then X, Y and Z. For node 7 at (1, 2, 3) the
                // array is [5, 7, 1, 2, 3].
                transformationMatrix.Add(SifDataFactory.Create("GCOORD  ",
                    [5, structureWithResultsNode.NodeNumber,
                        structureWithResultsNode.X, structureWithResultsNode.Y, structureWithResultsNode.Z]));
            }
            return (coordinateTriple, transformationMatrix);
        }

        /// <summary>
        /// Returns GELMNT1 and GELREF1 lists for the same beam array; the dictionaries are only
        /// used for GELREF1.
        /// </summary>
        public static (List<ISifData> beamData, List<ISifData> gelref1Data) GetBeamData(StructureWithResultsBeam[] beams,
            Dictionary<string, int> materialDictionary, Dictionary<(double, double), int> sectionDictionary, Dictionary<double, (int startOffsetGeomNumber, int endOffsetGeomNumber)> offsetDictionary)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("GetBeamData");
            }
            if (beams == null)
                return (null, null);
            // The two lists are built independently, so the GELMNT1 list can be null while the
            // GELREF1 list is still filled.
            return (AddGelmnt1ToSifFile(beams),
                AddGelref1ToSifFile(beams, materialDictionary, sectionDictionary, offsetDictionary));
        }

        /// <summary>
        /// Emits one GELMNT1 record per beam in array order, connecting the beam's start and end
        /// nodes under its beam number.
        /// </summary>
        public static List<ISifData> AddGelmnt1ToSifFile(StructureWithResultsBeam[] beams)
        {
            if (beams == null)
            {
                return null;
            }
            var sifBeams = new List<ISifData>();
            foreach (var structureWithResultsBeam in beams)
            {
                // A single beam with a number, start node or end node below 1 discards the whole
                // result and returns null, not a partial list.
                if (structureWithResultsBeam.BeamNumber < 1 || structureWithResultsBeam.EndNode < 1 ||
                    structureWithResultsBeam.StartNode < 1)
                {
                    return null;
                }

                // Seven fields: the count 7, the beam number twice, two fixed values, then the
                // start and end node numbers.
                sifBeams.Add(SifDataFactory.Create("GELMNT1 ",
                    [7, structureWithResultsBeam.BeamNumber, structureWithResultsBeam.BeamNumber,
                        15, 0, structureWithResultsBeam.StartNode,
                        structureWithResultsBeam.EndNode]));
            }
            return sifBeams;
        }

        /// <summary>
        /// Builds one GELREF1 record per beam, linking it to a material number, a pipe geometry
        /// number and, optionally, a pair of offset numbers.
        /// </summary>
        public static List<ISifData> AddGelref1ToSifFile(StructureWithResultsBeam[] beams,
            Dictionary<string, int> materialDictionary, Dictionary<(double, double), int> sectionDictionary, Dictionary<double, (int startOffsetGeomNumber, int endOffsetGeomNumber)> offsetDictionary)
        {
            if (beams == null)
            {
                return null;
            }
            var gelref1Data = new List<ISifData>();
            foreach (var beam in beams)
            {
                // Starts with 13 entries: index 0 is the count (set later), 1 is the beam number,
                // 2 is the material number, 3 to 11 are zeros and 12 repeats the beam number. A
                // beam with a named material needs that name as a key in materialDictionary, or
                // the indexer throws KeyNotFoundException; a beam without a material or name gets
                // 1.
                var gelref1Fields = new List<double>
                                        {0, beam.BeamNumber,
                                            beam.Material != null && beam.Material.Name != null
                                               ? materialDictionary[beam.Material.Name]
                                               : 1, 0,0,0,0,0,0,0,0,0,
                                            beam.BeamNumber}; //only needed in field 13

                // Index 9 receives the section number for pipe beams; beams without a pipe keep 0
                // there.
                if (beam.Pipe != null)
                {
                    gelref1Fields[9] = GetGeono(beam, sectionDictionary);
                }

                //Add eccentricity field if needed.
                if (offsetDictionary.TryGetValue(beam.BeamNumber, out var offsets))
                {
                    // Index 11 is set to -1 only for beams that appear in offsetDictionary, which
                    // is keyed by beam number.
                    gelref1Fields[11] = -1;
                    var (startOffsetGeomNumber, endOffsetGeomNumber) = offsets;
                    // The start and end offset numbers are appended after index 12, so a beam with
                    // offsets has 15 fields and one without has 13.
                    gelref1Fields.Add(startOffsetGeomNumber);
                    gelref1Fields.Add(endOffsetGeomNumber);
                }

                // The field count is written last because the list length depends on whether
                // offsets were appended; for example, 15 with offsets and 13 without.
                gelref1Fields[0] = gelref1Fields.Count;

                gelref1Data.Add(SifDataFactory.Create("GELREF1 ", gelref1Fields.ToArray()));
            }
            return gelref1Data;
        }

        /// <summary>
        /// Returns the number stored for the beam's exact (inner, outer) pipe diameters, or 0 for a
        /// beam without a pipe.
        /// </summary>
        public static int GetGeono(StructureWithResultsBeam beam, Dictionary<(double, double), int> sectionDictionary)
        {
            if (beam.Pipe != null)
            {
                // The key must be present in sectionDictionary, otherwise the indexer throws
                // KeyNotFoundException.
                return sectionDictionary[(beam.Pipe.InnerDiameter, beam.Pipe.OuterDiameter)];
            }
            return 0;
        }

        #endregion

        #region AddGpipe

        /// <summary>
        /// Given a model and the inner and outer diameter of beams, find a beam that has these diameters.
        /// </summary>
        /// <param name="model">The SWR model</param>
        /// <param name="innerOuterTuple">The inner and outer diameter</param>
        /// <returns>If a beam is found, return that beam. If no beam is found, return null.</returns>
        private static StructureWithResultsBeam FindABeamWithThisSection(StructureWithResults.StructureWithResults model, (double, double) innerOuterTuple)
        {
            // Linear scan of every beam in the model; the first beam that matches wins, and later
            // beams with the same section are never looked at.
            foreach (var beam in model.Beam)
            {
                // A match needs a pipe and diameters that Basics.NotEqual does not report as
                // different from the tuple, with Item1 compared to the inner diameter and Item2 to
                // the outer diameter.
                if (beam.Pipe != null && !Basics.NotEqual(beam.Pipe.InnerDiameter, innerOuterTuple.Item1) &&
                    !Basics.NotEqual(beam.Pipe.OuterDiameter, innerOuterTuple.Item2))
                {
                    return beam;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes one GPIPE card per section key that some beam in the model actually uses, and
        /// returns a map from each section number to a label. The SortedDictionary keeps the labels
        /// in ascending number order.
        /// </summary>
        public static (List<ISifData> gpipeData, SortedDictionary<int, string> sectionDictionary) AddGpipe(StructureWithResults.StructureWithResults model, Dictionary<(double, double), int> sectionDictionary)
        {
            var gpipeData = new List<ISifData>();
            var sectionDictionaryWithInt = new SortedDictionary<int, string>();

            foreach (var sectionElement in sectionDictionary)
            {
                // The section key is only used to find a representative beam; the diameters
                // written and the number used come from that beam.
                var beamWithThisSection = FindABeamWithThisSection(model, sectionElement.Key);

                //If no beam is found with this section, don't add a GPIPE card.
                if (beamWithThisSection == null || beamWithThisSection.Pipe == null)
                    continue;
                    
                // Nine fields: count, section number, inner diameter, outer diameter, wall
                // thickness, two fixed 1s and two zeros. The thickness is (outer − inner) / 2; for
                // example, inner 0.8 and outer 1.0 give 0.1.
                var gpipe = new double[]
                {
                    9, GetGeono(beamWithThisSection, sectionDictionary), beamWithThisSection.Pipe.InnerDiameter,
                    beamWithThisSection.Pipe.OuterDiameter,((beamWithThisSection.Pipe.OuterDiameter - beamWithThisSection.Pipe.InnerDiameter)/2),1, 1,
                    0, 0
                };
                gpipeData.Add(SifDataFactory.Create("GPIPE   ", gpipe));
                var dictionaryKey = GetGeono(beamWithThisSection, sectionDictionary);
                // Each section number becomes "Sect" plus its invariant-culture digits, so 3 gives
                // "Sect3". Add throws ArgumentException if the same number is produced twice.
                sectionDictionaryWithInt.Add(dictionaryKey, "Sect" + dictionaryKey.ToString(CultureInfo.InvariantCulture));
            }
            return (gpipeData, sectionDictionaryWithInt);
        }

        #endregion

        #region AddGeccen
        /// <summary>
        /// Adds GECCEN data to the SIN file
        /// </summary>
        public static List<ISifData> AddGeccen(
            List<(double startOffsetInDegreesZ, double startOffsetInDegreesY, double endOffsetInDegreesZ)> offsets)
        {
            // Produces one GECCEN record per offset tuple, numbered from 1 in list order, so the
            // position in the list decides the number that GELREF1 offset fields must refer to.
            var gecccenData = new List<ISifData>();
            // The counter is incremented after use, so the first tuple gets number 1 and the third
            // gets 3.
            var count = 1;

            foreach (var offset in offsets)
            {
                var startOffsetInDegreesZ = offset.startOffsetInDegreesZ;
                var startOffsetInDegreesY = offset.startOffsetInDegreesY;
                var endOffsetInDegreesZ = offset.endOffsetInDegreesZ;
                
                // Five fields: count 5, running number, then the three tuple values in the order
                // given.
                var gecccen = new double[] { 5, count++, startOffsetInDegreesZ, startOffsetInDegreesY, endOffsetInDegreesZ };
                gecccenData.Add(SifDataFactory.Create("GECCEN  ", gecccen));
            }
            
            return gecccenData;
        }
        #endregion

        #region AddGbeamg

        /// <summary>
        /// Calculates data for circular sections
        /// </summary>
        public static void CalculateDataForCircularSection(double thickness, double outerDiameter, double sfy, double sfz,
            out double area, out double ix, out double iy, out double iz, out double iyz, out double wxmin,
            out double wymin, out double wzmin, out double sy, out double sz, out double shary, out double sharz,
            out double shceny, out double shcenz)
        {
            // ReSharper disable InconsistentNaming
            area = System.Math.PI * thickness * (outerDiameter - thickness);
            // The area above is π·t·(D − t), the annulus area. ix is the polar moment π(D⁴ −
            // d⁴)/32 with inner diameter d = D − 2t. For D = 1 and t = 0.1, the area is π·0.1·0.9
            // ≈ 0.2827, and ix = π(1 − 0.8⁴)/32 ≈ 0.05796.
            ix = System.Math.PI * (System.Math.Pow(outerDiameter, 4) -
                                   System.Math.Pow(outerDiameter - 2 * thickness, 4)) / 32;
            // For a circular tube each bending moment is half the polar moment, so iy = iz ≈
            // 0.02898 in the example, and the cross product iyz is 0 by symmetry.
            iy = ix / 2;
            iz = iy;
            iyz = 0;
            // Each section modulus divides its moment by the outer radius D/2; the example gives
            // wxmin ≈ 0.1159 and wymin = wzmin ≈ 0.05796.
            wxmin = ix / (outerDiameter / 2);
            wymin = iy / (outerDiameter / 2);
            wzmin = iz / (outerDiameter / 2);
            // First moment of area (D³ − d³)/12; for D = 1 and d = 0.8 this is (1 − 0.512)/12 ≈
            // 0.04067, and sz takes the same value.
            sy = (System.Math.Pow(outerDiameter, 3) - System.Math.Pow(outerDiameter - 2 * thickness, 3)) / 12;
            sz = sy;
            // Shear area is I·2t/S times the given factor; the example with factor 1 gives
            // 0.02898·0.2/0.04067 ≈ 0.1425 for both directions. An outer diameter equal to twice
            // the thickness makes sy zero and the divisions non-finite.
            shary = iz * 2 * thickness / sy * sfy;
            sharz = iy * 2 * thickness / sz * sfz;
            shceny = 0;
            shcenz = 0;
            // ReSharper restore InconsistentNaming
        }

        /// <summary>
        /// Writes one GBEAMG card per section key that some beam uses, computing the properties as
        /// a circular tube from that beam's pipe diameters with both shear factors set to 1.
        /// </summary>
        public static List<ISifData> AddGbeamg(StructureWithResults.StructureWithResults model, Dictionary<(double, double), int> sectionDictionary)
        {
            var beamData = new List<ISifData>();

            foreach (var sectionElement in sectionDictionary)
            {
                // FindABeamWithThisSection only returns beams that have a pipe, so the Pipe
                // accesses below cannot hit a null pipe.
                var beamWithThisSection = FindABeamWithThisSection(model, sectionElement.Key);

                if (beamWithThisSection == null)
                    continue;

                // Despite its name, this holds the section number from GetGeono, the same number
                // that GPIPE and GELREF1 index 9 use.
                var materialNumber = GetGeono(beamWithThisSection, sectionDictionary);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug("AddGbeamg");
                }

                // The thickness is derived as (outer − inner) / 2, the same value GPIPE writes, so
                // the two cards describe the same tube.
                CalculateDataForCircularSection((beamWithThisSection.Pipe.OuterDiameter - beamWithThisSection.Pipe.InnerDiameter) / 2, beamWithThisSection.Pipe.OuterDiameter, 1, 1, out var area, out var ix, out var iy, out var iz, out var iyz, out var wxmin, out var wymin, out var wzmin, out var sy, out var sz, out var shary, out var sharz, out var shceny, out var shcenz);

                // Seventeen slots filled in sequence through i; the order here differs from the
                // out-parameter order, with shear areas and shear centres placed before sy and sz.
                var gbeamgFields = new double[17];
                var i = 0;
                gbeamgFields[i++] = 17; // number of fields
                gbeamgFields[i++] = materialNumber; //property geometry unique number
                gbeamgFields[i++] = 0; //always use 0 as the third field
                gbeamgFields[i++] = area; //area
                gbeamgFields[i++] = ix; //moment of inertia
                gbeamgFields[i++] = iy; //moment of inertia
                gbeamgFields[i++] = iz; //moment of inertia
                gbeamgFields[i++] = iyz; //moment of inertia
                gbeamgFields[i++] = wxmin; //minimum torsional section modulus
                gbeamgFields[i++] = wymin; //minimum section moduli
                gbeamgFields[i++] = wzmin; //minimum section moduli
                gbeamgFields[i++] = shary; //shear area
                gbeamgFields[i++] = sharz; //shear area
                gbeamgFields[i++] = shceny; //distance from the origin reference axis
                gbeamgFields[i++] = shcenz; //distance from the origin reference axis
                gbeamgFields[i++] = sy; //first moment of area
                gbeamgFields[i++] = sz; //first moment of area

                // Each card holds exactly 17 values, matching the count written in slot 0.
                beamData.Add(SifDataFactory.Create("GBEAMG  ", gbeamgFields));
            }
            return beamData;
        }
        #endregion

        #region AddMaterial
        /// <summary>
        /// Writes one MISOSEL card per material name used by at least one beam, and returns the
        /// number-to-name map in ascending number order. The numbers come from the dictionary
        /// values, so they match those GELREF1 writes at index 2.
        /// </summary>
        public static (List<ISifData> materialData, SortedDictionary<int, string> materialDictionary) AddMaterial(StructureWithResults.StructureWithResults model, Dictionary<string, int> materialDictionary)
        {
            var materialData = new List<ISifData>();
            var mappingDictionary = new SortedDictionary<int, string>();

            foreach (var materialElement in materialDictionary)
            {
                // Properties come from the first beam carrying this material name, so beams that
                // share a name but differ in values are not checked.
                var beamWithThisMaterial = FindABeamWithThisMaterial(model, materialElement.Key);
                
                //If no beam is found with this material, don't add a MISOSEL card.
                if (beamWithThisMaterial == null)
                    continue;

                if (Log.IsDebugEnabled)
                {
                    Log.Debug("AddMaterial");
                }
                materialData.Add(SifDataFactory.Create("MISOSEL ", FillOutMisoselFields(beamWithThisMaterial, materialElement.Value)));
                // Add throws ArgumentException if two names in materialDictionary share a number.
                mappingDictionary.Add(materialElement.Value, materialElement.Key);
            }
            return (materialData, mappingDictionary);

        }

        /// <summary>
        /// Returns the first beam whose material name equals materialName by ordinal string
        /// comparison, or null when none matches. Any exception during the scan is logged and also
        /// gives null.
        /// </summary>
        public static StructureWithResultsBeam FindABeamWithThisMaterial(StructureWithResults.StructureWithResults model, string materialName)
        {
            try
            {
                foreach (var beamElement in model.Beam)
                {
                    // The null-conditional chain lets beams that are null or have no material be
                    // skipped instead of throwing.
                    if (beamElement?.Material?.Name == materialName)
                    {
                        return beamElement;
                    }
                }
            }
            catch (Exception exception)
            {
                // Logging here means the caller sees the same null as for "not found".
                Log.Error("FindABeamWithThisMaterial Exception: ", exception);
            }
            return null;
        }

        /// <summary>
        /// Always returns a nine-element array; if filling it throws, the error is logged and the
        /// fields not yet set stay 0.
        /// </summary>
        public static double[] FillOutMisoselFields(StructureWithResultsBeam beam, int materialNumber)
        {
            var misoselData = new double[9];
            try
            {
                misoselData[0] = 9; //Number of fields
                misoselData[1] = materialNumber; //Material identification number
                // Without a material, Young's modulus defaults to 2.1E+11 and Poisson's ratio to
                // 0.3, both given as float literals.
                misoselData[2] = beam.Material?.Young ?? 2.1E+11f; //Modulus of elasticity
                misoselData[3] = beam.Material?.PoissonsRatio ?? 0.3f; //Poisson's ratio
                misoselData[4] = beam.Material?.Density ?? 0; //Specific weight (Density) Kg/m3
                misoselData[5] = 0; //Mean heat expansion coefficient
                misoselData[6] = 0; //Internal damping
                // Slot 7 is 1 only when a yield value above 0 exists; a missing material or
                // missing yield makes the comparison false, giving 0. For example, yield 355e6
                // gives 1 and 355e6 in slot 8, while no yield gives 0 in both.
                misoselData[7] = (!(beam.Material?.Yield > 0)) ? 0 : 1; //Description for yield conditions
                misoselData[8] = beam.Material?.Yield ?? 0; //Yield condition (yield stress or strain)
            }
            catch (Exception exception)
            {
                Log.Error("FillOutMisoselFields Exception: ", exception);
            }
            return misoselData;
        }
        #endregion

        #region  AddGunivec

        /// <summary>
        /// One GUNIVEC card per beam in array order, numbered by beam number, so GELREF1 and
        /// GUNIVEC share numbering per beam.
        /// </summary>
        public static List<ISifData> AddGunivec(StructureWithResultsBeam[] beams)
        {
            var unitVectorData = new List<ISifData>();
            foreach (var beam in beams)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("AddGunivec");
                }
                unitVectorData.Add(SifDataFactory.Create("GUNIVEC ", FillOutGunivecFields(beam)));
            }
            return unitVectorData;
        }

        /// <summary>
        /// Five fields: count 5, beam number, then the beam's DirectionalCosine X, Y and Z copied
        /// without normalisation.
        /// </summary>
        public static double[] FillOutGunivecFields(StructureWithResultsBeam beam)
        {
            return new double[]
            {
                5, beam.BeamNumber,
                beam.DirectionalCosine.X,
                beam.DirectionalCosine.Y,
                beam.DirectionalCosine.Z
            };
        }
        #endregion

        #region AddRdPoints

        /// <summary>
        /// The two layouts differ only in length and tail: 7 fields ending -1, 1 when Bladed line
        /// loads are included, otherwise 8 fields ending -1, 0, 1. The element type is written as
        /// its integer value.
        /// </summary>
        public static double[] GetTheRdielcorArray(SesamFiniteElementType identifier, bool includeBladedLineLoads)
        {
            if (includeBladedLineLoads)
            {
                return new double[] { 7, (int)identifier, 0, 0, 0, -1, 1 };
            }
            return new double[] { 8, (int)identifier, 0, 0, 0, -1, 0, 1 };
        }

        /// <summary>
        /// Adds information about beams in Sesam
        /// </summary>
        /// <param name="model">The current StructureWithResults (SWR)</param>
        /// <param name="includeBladedLineLoads">Whether the RD points will contain nodes for 1) Start, 2) Mid 3) End or only for 1 and 2 (To facilitate Bladed line loads)</param>
        /// <returns>A list of ISifData</returns>
        public static List<ISifData> AddRdPoints(StructureWithResults.StructureWithResults model, bool includeBladedLineLoads)
        {
            var rdPoints = new List<ISifData>();
            foreach (var beam in model.Beam)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug("AddRdPoints");
                }
                // 30 fields for three points (9 header values, three node groups of 4, and 9
                // matrix values) or 26 fields for two points, when the mid node group is left out.
                var numberOfFields = 30 - (includeBladedLineLoads?4:0);
                var rdPointsData = new double[numberOfFields];
                rdPointsData[0] = numberOfFields; //Number of fields
                rdPointsData[1] = 1; //The number of beam or element triples to follow
                rdPointsData[2] = beam.BeamNumber; //identification number of the element containing the nodes
                rdPointsData[3] = 15; //number of degrees of freedom in each node
                // Three nodes (start, mid, end) normally, two (start, end) when Bladed line loads
                // are included; the same count is written into slots 4 and 5.
                var numberOfNodes = 2 + (!includeBladedLineLoads ? 1 : 0); //Number of nodes used to define stresses and the position of the local XYZ axes has to be 2
                rdPointsData[4] = numberOfNodes;
                rdPointsData[5] = numberOfNodes;
                // Slot 6 depends on the node count, giving 10103 for three nodes and 10102 for
                // two.
                rdPointsData[6] = 10100 + numberOfNodes;
                rdPointsData[7] = 1;
                rdPointsData[8] = 0;
                var rdPointsIndex = 9;
                rdPointsData[rdPointsIndex++] = 1; //renumbered node no.
                // Each coordinate repeats the linear search in FindNodeCoordinates; a start node
                // missing from model.Node gives coordinates (0, 0, 0).
                rdPointsData[rdPointsIndex++] =
                    FindNodeCoordinates(beam.StartNode, model.Node).X; //coordinates of 1st node in global x direction
                rdPointsData[rdPointsIndex++] =
                    FindNodeCoordinates(beam.StartNode, model.Node).Y; //coordinates of 1st node in global y direction
                rdPointsData[rdPointsIndex++] =
                    FindNodeCoordinates(beam.StartNode, model.Node).Z; //coordinates of 1st node in global z direction

                if (!includeBladedLineLoads)
                {
                    // The mid point is the average of the start and end coordinates; for example,
                    // start (0, 0, 0) and end (10, 0, 4) give (5, 0, 2).
                    rdPointsData[rdPointsIndex++] = 2; //renumbered node no.
                    rdPointsData[rdPointsIndex++] =
                        GetStartEndCoordinateMeanValue(beam, model.Node).X; //mean in global x-direction
                    rdPointsData[rdPointsIndex++] =
                        GetStartEndCoordinateMeanValue(beam, model.Node).Y; //mean in global y-direction
                    rdPointsData[rdPointsIndex++] =
                        GetStartEndCoordinateMeanValue(beam, model.Node).Z; //mean in global z-direction
                }

                // The end node takes the last local number, 3 with a mid point and 2 without, so
                // the numbering stays consecutive.
                rdPointsData[rdPointsIndex++] = numberOfNodes; //renumbered node no.
                rdPointsData[rdPointsIndex++] =
                    FindNodeCoordinates(beam.EndNode, model.Node).X; //coordinates of 2nd node in global x direction
                rdPointsData[rdPointsIndex++] =
                    FindNodeCoordinates(beam.EndNode, model.Node).Y; //coordinates of 2nd node in global y direction
                rdPointsData[rdPointsIndex++] =
                    FindNodeCoordinates(beam.EndNode, model.Node).Z; //coordinates of 2nd node in global z direction

                // The directional cosine is wrapped as a vector, both to build the rotation and to
                // appear in NaN log messages.
                var vector3D = new Vector3D(beam.DirectionalCosine.X, beam.DirectionalCosine.Y, beam.DirectionalCosine.Z);

                // Without stored RdPoints, the nine orientation values come from a rotation matrix
                // built from the start and end points and the directional-cosine vector; otherwise
                // the stored values are copied.
                if (beam.RdPoints == null)
                {
                    var r = Transformation.CreateRotationMatrixFromStartAndEndNodeAndTzornt(
                        NodeToPoint3D(FindNodeCoordinates(beam.StartNode, model.Node)),
                        NodeToPoint3D(FindNodeCoordinates(beam.EndNode, model.Node)), vector3D, out _, out _, out _);
                    
                    // The matrix is written column by column (M11, M21, M31, then M12…), and any
                    // NaN entry becomes 0 with an error logged.
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M11, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M21, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M31, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M12, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M22, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M32, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M13, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M23, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(r.M33, beam, vector3D);
                }
                else
                {
                    // Stored values are written in the order X1, X2, X3, Y1, Y2, Y3, Z1, Z2, Z3,
                    // going through the same NaN replacement.
                    var beamRdPoints = beam.RdPoints;
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.X1, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.X2, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.X3, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.Y1, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.Y2, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.Y3, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.Z1, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.Z2, beam, vector3D);
                    rdPointsData[rdPointsIndex++] = GetZeroValueInsteadOfNan(beamRdPoints.Z3, beam, vector3D);
                }
                rdPoints.Add(SifDataFactory.Create("RDPOINTS", rdPointsData));
            }
            return rdPoints;
        }

        /// <summary>
        /// Returns the number unchanged unless it is NaN. In that case it logs the beam number, its
        /// nodes and the vector as errors and returns 0, so one bad value does not stop the record
        /// from being written.
        /// </summary>
        public static double GetZeroValueInsteadOfNan(double number, StructureWithResultsBeam beam, Vector3D vector3D)
        {
            if (double.IsNaN(number))
            {
                Log.Error("Some beam numbers are not a number! " + beam.BeamNumber.ToString(CultureInfo.InvariantCulture));
                Log.Error($"start node: {beam.StartNode}, end node: {beam.EndNode} ");
                Log.Error(vector3D.ToString());
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Problem transforming to global coordinates for beam {beam.BeamNumber}");
                }
                return 0;
            }
            return number;
        }

        /// <summary>
        /// Copies a node's coordinates into a Point3D; any exception, such as a null node, gives
        /// the origin instead.
        /// </summary>
        public static Point3D NodeToPoint3D(StructureWithResultsNode node)
        {
            try
            {
                return new Point3D(node.X, node.Y, node.Z);
            }
            catch (Exception)
            {
                return new Point3D(0, 0, 0);
            }
        }

        /// <summary>
        /// Returns a new node at the midpoint of the beam's start and end nodes, with only X, Y and
        /// Z set. Nodes that cannot be found count as (0, 0, 0), which shifts the midpoint toward
        /// the origin.
        /// </summary>
        public static StructureWithResultsNode GetStartEndCoordinateMeanValue(StructureWithResultsBeam beam, StructureWithResultsNode[] nodes)
        {
            try
            {
                var start = FindNodeCoordinates(beam.StartNode, nodes);
                var end = FindNodeCoordinates(beam.EndNode, nodes);
                // Example: start (2, 4, 6) and end (4, 8, 10) give (3, 6, 8).
                var meanCoordinate = new StructureWithResultsNode { X = (start.X + end.X) / 2, Y = (start.Y + end.Y) / 2, Z = (start.Z + end.Z) / 2 };
                return meanCoordinate;

            }
            catch (Exception)
            {
                // ignored
            }

            // Reached only if building the midpoint throws; the caller then gets the origin and no
            // log entry.
            return new StructureWithResultsNode { X = 0, Y = 0, Z = 0 };
        }
        #endregion

        #region FindNodeCoordinates
        /// <summary>
        /// Finds the node with the given number to get its coordinates
        /// </summary>
        /// <param name="nodeNumber">The node number</param>
        /// <param name="nodes">A list of nodes</param>
        /// <returns>The node coordinates</returns>
        public static StructureWithResultsNode FindNodeCoordinates(int nodeNumber, IEnumerable<StructureWithResultsNode> nodes)
        {
            // The scan returns the first node with a matching number, so with duplicate numbers
            // later nodes are never used. A null sequence throws inside the try and is swallowed.
            try
            {
                foreach (var node in nodes)
                {
                    if (node.NodeNumber == nodeNumber) return node;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            // The fallback node has only X, Y and Z set, so callers cannot tell a missing node
            // from a real node at the origin.
            return new StructureWithResultsNode { X = 0, Y = 0, Z = 0 };
        }
        #endregion

        #region AddRvForce
        /// <summary>
        /// Emits one RVFORCES record per beam per time step, with time steps in the outer loop, so
        /// all beams of step 0 come before any beam of step 1.
        /// </summary>
        public static List<ISifData> AddRvForces(StructureWithResults.StructureWithResults model, bool includeBladedLineLoads)
        {
            var rvForceSifData = new List<ISifData>();

            foreach (var timeStepsElement in model.Results.TimeSteps)
            {
                foreach (var beam in timeStepsElement.Beam)
                {
                    // TimeStepNumber serves as the load-case base; the record adds 1 to it.
                    var rvForceData = FillOutRvForcesFields(timeStepsElement.TimeStepNumber, beam, includeBladedLineLoads);

                    rvForceSifData.Add(SifDataFactory.Create("RVFORCES", rvForceData));
                }
            }
            return rvForceSifData;
        }

        /// <summary>
        /// Lays out section forces at the start, mid (if present) and end of a beam, six values per
        /// point, after a five-value header.
        /// </summary>
        public static double[] FillOutRvForcesFields(double loadCaseNumber, StructureWithResultsResultsTimeStepsBeam beam, bool includeBladedLineLoads)
        {
            // 23 fields with a mid point (5 + 3×6), or 17 without one (5 + 2×6), matching the
            // three- or two-point layout of RDPOINTS for the same flag.
            var numberOfFields = 23 - (includeBladedLineLoads?6:0);
            var rvFields = new double[numberOfFields];

            rvFields[0] = numberOfFields; //Number of fields
            // Load cases are numbered from 1; time step 0 becomes load case 1, the same number
            // RDRESREF writes for that step.
            rvFields[1] = loadCaseNumber + 1; //loadcase number
            rvFields[2] = beam.BeamNumber; //element number
            rvFields[3] = 1; //the result points are node numbers with identifier 1
            rvFields[4] = 15; //Symbolising 15 degrees of freedom
            var rvIndex = 5;
            rvFields[rvIndex++] = beam.StartResult.Fx;
            // Fy and My change sign at every point, while Fx, Fz, Mx and Mz keep theirs.
            rvFields[rvIndex++] = -beam.StartResult.Fy;
            rvFields[rvIndex++] = beam.StartResult.Fz;
            rvFields[rvIndex++] = beam.StartResult.Mx;
            rvFields[rvIndex++] = -beam.StartResult.My;
            rvFields[rvIndex++] = beam.StartResult.Mz;
            if (!includeBladedLineLoads)
            {
                // The mid point values are averages of the start and end values, with the same
                // sign changes; for example, start Fy 100 and end Fy 300 give −100, −200 and −300.
                rvFields[rvIndex++] = (beam.StartResult.Fx + beam.EndResult.Fx) / 2;
                rvFields[rvIndex++] = -(beam.StartResult.Fy + beam.EndResult.Fy) / 2;
                rvFields[rvIndex++] = (beam.StartResult.Fz + beam.EndResult.Fz) / 2;
                rvFields[rvIndex++] = (beam.StartResult.Mx + beam.EndResult.Mx) / 2;
                rvFields[rvIndex++] = -(beam.StartResult.My + beam.EndResult.My) / 2;
                rvFields[rvIndex++] = (beam.StartResult.Mz + beam.EndResult.Mz) / 2;
            }
            rvFields[rvIndex++] = beam.EndResult.Fx;
            rvFields[rvIndex++] = -beam.EndResult.Fy;
            rvFields[rvIndex++] = beam.EndResult.Fz;
            rvFields[rvIndex++] = beam.EndResult.Mx;
            rvFields[rvIndex++] = -beam.EndResult.My;
            // The last write does not advance the index, and it lands on the final slot: 22 for 23
            // fields, or 16 for 17.
            rvFields[rvIndex] = beam.EndResult.Mz;
            return rvFields;
        }

        /// <summary>
        /// Nine fields: count, element type as an integer, then the value 6 followed by six fixed
        /// values.
        /// </summary>
        public static double[] GetTheRdforcesArray(SesamFiniteElementType identifier)
        {
            return new double[]
            {
                9, (int)identifier, 6, 1, 2, 3, 10, 11, 12
            };
        }
        #endregion

        #region AddRdResRef
        /// <summary>
        /// Writes one RDRESREF record of 25 fields per time step; apart from the case number and
        /// the time, every value is fixed.
        /// </summary>
        public static List<ISifData> AddRdResRef(StructureWithResults.StructureWithResultsResults results)
        {
            const int amountOfFields = 25;

            var rdResRefData = new List<ISifData>();
            foreach (var timeStepsElement in results.TimeSteps)
            {
                var resRefData = new double[amountOfFields];

                resRefData[0] = amountOfFields;
                // Time step 0 becomes result case 1, so each record pairs with the RVFORCES
                // records of the same step.
                resRefData[1] = timeStepsElement.TimeStepNumber + 1; //result case number. This should match the loadcase numbers in RVFORCES
                resRefData[2] = 1;
                resRefData[3] = 1;
                resRefData[4] = 0;
                resRefData[5] = 0;
                resRefData[6] = 6;
                resRefData[7] = 1;
                resRefData[8] = 1;
                resRefData[9] = 0;
                resRefData[10] = 2;
                resRefData[11] = 1;
                // Slot 12 carries the step's time; for example, a step with Time 0.05 writes 0.05
                // here.
                resRefData[12] = timeStepsElement.Time;
                resRefData[13] = 5;
                resRefData[14] = 1;
                resRefData[15] = 0;
                resRefData[16] = 8;
                resRefData[17] = 1;
                resRefData[18] = 0;
                resRefData[19] = 17;
                resRefData[20] = 1;
                resRefData[21] = 0;
                resRefData[22] = 6;
                resRefData[23] = 1;
                resRefData[24] = 0;

                rdResRefData.Add(SifDataFactory.Create("RDRESREF", resRefData));
            }
            return rdResRefData;
        }
        #endregion
    }
}
