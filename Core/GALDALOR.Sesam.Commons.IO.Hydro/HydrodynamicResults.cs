/*
 * Turns a parsed SIF file into hydrodynamic results: body conditions, wave directions and
 * frequencies, motion, excitation and section force transfer functions, and 6×6 hydrodynamic
 * matrices. LoadSifFile reads the card groups in a fixed order. The reference cards build the maps
 * from result case number to direction and frequency index that every later result card relies on.
 * The result arrays are sized from the body condition, direction, frequency and section counts
 * gathered before them. The Get methods then slice those arrays into one FrequencyResponse per
 * wave frequency, optionally after locating a direction by value.
 */
using System.Numerics;
namespace GALDALOR.Sesam.Commons.IO.Hydro
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using OBBEBEX.One.Geometry;

    public class BodyCondition
    {
        // This class represents a body condition, that is, the state of the structure in terms of fixed and free degrees of freedom
        internal BodyCondition(BodyDefinitionCard bd, BodyConditionCard bc)
        {
            // The condition number comes from the body definition card and the external number
            // from the condition card's body field. LoadSifFile pairs the two cards through the
            // definition card's condition number.
            this.ConditionReferenceNumber = bd.ibcond;
            this.ExternalConditionReferenceNumber = bc.ibody;
            this.CharacteristicLength = bd.clenb;
            this.TotalMass = bd.bmass;
            this.WetSurfaceArea = bd.wsarea;
            this.WaterPlaneArea = bd.wparea;
            this.SubmergedVolume = bd.vol;
            this.CenterOfGravity = new Point3D(bd.xcg, bd.ycg, bd.zcg);
            this.CenterOfBuoyancy = new Point3D(bd.xcb, bd.ycb, bd.zcb);
            this.ResultPoint = new Point3D(bd.xrb, bd.yrb, bd.zrb);
            // bd.T is handed over whole, as the 4×4 array that BodyDefinitionCard filled column by
            // column from the card.
            this.InputToGlobalTransformation = new Matrix3D(bd.T);

            // A condition card that declares zero conditions leaves its arrays null. Count then
            // falls back to 0, so ReferenceConditions becomes an empty array instead of null.
            var count = bc.iconty?.Length ?? 0;
            this.ReferenceConditions = new ReferenceCondition[count];
            for (var i = 0; i < count; i++)
            {
                // Type is cast directly from the stored integer, so a code with no named
                // ConditionType member is still kept as that number.
                this.ReferenceConditions[i] = new ReferenceCondition
                {
                    ConditionType = (ConditionType)bc.iconty[i],
                    ConditionValue = bc.condat[i]
                };
            }
        }

        public Point3D CenterOfBuoyancy { get; set; }

        public Point3D CenterOfGravity { get; set; }

        public double CharacteristicLength { get; set; }

        public int ConditionReferenceNumber { get; set; }

        public int ExternalConditionReferenceNumber { get; set; }

        public Matrix3D InputToGlobalTransformation { get; set; }

        public ReferenceCondition[] ReferenceConditions { get; set; }

        public Point3D ResultPoint { get; set; }

        public double SubmergedVolume { get; set; }

        public double TotalMass { get; set; }

        public double WaterPlaneArea { get; set; }

        public double WetSurfaceArea { get; set; }
    }

    public class FrequencyResponse
    {
        public FrequencyResponse(double frequency, Complex response)
        {
            this.WaveFrequency = frequency;
            this.Response = response;
        }

        public Complex Response { get; set; }

        public double WaveFrequency { get; set; }

        /// <summary>
        /// Treats WaveFrequency as angular, with T = 2π/ω: 0.5 rad/s gives about 12.57 s, and a
        /// zero frequency gives positive infinity.
        /// </summary>
        public double WavePeriod
        {
            get { return 2 * Math.PI / this.WaveFrequency; }
        }

        /// <summary>
        /// The period is rounded to one decimal in the current culture, so a period of 12.566
        /// prints as 12.6s followed by the complex value.
        /// </summary>
        public override string ToString()
        {
            return $"{this.WavePeriod:0.0}s : {this.Response}";
        }
    }

    /// <summary>
    /// Holds a reference to the array passed in, so changes made through Matrix are seen by every
    /// holder of that array.
    /// </summary>
    public class HydrodynamicMatrix
    {
        public HydrodynamicMatrix(double[,] matrix)
        {
            this.Matrix = matrix;
        }

        public double[,] Matrix { get; set; }
    }

    public class HydrodynamicResultsFile
    {
        // Static containers for the relevant sif file cards.
        public static IReadOnlySet<string> RequiredCardNames { get; } = new HashSet<string>(StringComparer.Ordinal)
        {
            TextCardName, WglobdefCardName, WbodyCardName, WbodconCardName,
            WdresrefCardName, W1MotionCardName, W1ExForceCardName,
            WsectionCardName, W1SForceCardName, W1MatrixCardName
        };

        /// <summary>
        /// Uses the same axes as MotionData: body condition, direction, frequency, then component 0
        /// to 5. It stays null when GetCards gives no list for the excitation card name, and a slot
        /// without a card holds Complex.Zero.
        /// </summary>
        public Complex[,,,] ExcitationForceData { get; private set; }

        // Force data indexed by body condition, section index, direction, frequency, and component.
        // The component index is Fx, Fy, Fz, Mx, My, and Mz.
        public Complex[,,,,] ForceData { get; private set; }

        // Motion data indexed by body condition, direction, frequency, and component (0 to 5 are surge, sway, heave, roll, pitch, yaw).
        public Complex[,,,] MotionData { get; private set; }

        // Omitted cards:
        // W1MASS  W1HINT  W1VISDMP  W1MFLEX  W1FERVOR  WLOADCS  WCDYNAM

        private const string W1ExForceCardName = "W1EXFORC";

        private const string W1MatrixCardName = "W1MATRIX";

        private const string W1MotionCardName = "W1MOTION";

        private const string W1SForceCardName = "W1SFORCE";

        private const string WbodconCardName = "WBODCON";

        private const string WbodyCardName = "WBODY";

        private const string WdresrefCardName = "WDRESREF";

        // A global definition card that defines the gravity constant, fluid density, and water depth.
        private const string WglobdefCardName = "WGLOBDEF";

        private const string WsectionCardName = "WSECTION";

        // Line with a human-readable description of the hydrodynamic data.
        private const string TextCardName = "Text";

        /// <summary>
        /// Indexed by direction then frequency. A slot with no added mass card for that result case
        /// stays null.
        /// </summary>
        public HydrodynamicMatrix[,] AddedMassMatrix { get; private set; }

        // General data
        public BodyCondition[] BodyConditions { get; private set; }

        // Hydrodynamic data
        public HydrodynamicMatrix BodyMassMatrix { get; private set; }

        public HydrodynamicMatrix[,] DampingMatrix { get; private set; }

        /// <summary>
        /// Holds NaN instead of the value read when the global card's depth flag is 0.
        /// </summary>
        public double Depth { get; private set; }

        public string Description { get; private set; }

        public double FluidDensity { get; private set; }

        public double Gravity { get; private set; }

        public HydrodynamicMatrix MooringRestoringMatrix { get; private set; }

        public HydrodynamicMatrix RestoringMatrix { get; private set; }

        /// <summary>
        /// Stays null when there are no section cards. The section force array is sized from its
        /// length.
        /// </summary>
        public Section[] Sections { get; private set; }

        public HydrodynamicMatrix ViscousDampingMatrix { get; private set; }

        // Hydrodynamic result reference cards
        public double[] WaveDirections { get; private set; }

        /// <summary>
        /// Holds the distinct frequencies in the order first met in the reference cards, not
        /// sorted. Every FrequencyResponse array follows this order.
        /// </summary>
        public double[] WaveFrequencies { get; private set; }

        /// <summary>
        /// The progress reporter goes only to SifFile.Load. Building the results from the parsed
        /// cards reports nothing.
        /// </summary>
        public static HydrodynamicResultsFile Load(Stream stream, IProgress<double> progress = null)
        {
            return LoadSifFile(SifFile.Load(stream, RequiredCardNames, progress));
        }

        public static HydrodynamicResultsFile LoadSifFile(SifFile file)
        {
            var result = new HydrodynamicResultsFile();
            var descriptionBuilder = new System.Text.StringBuilder();

            // Read description text from TEXT cards.
            var textCards = file.GetCards(TextCardName);
            if (textCards != null)
            {
                foreach (var card in textCards.OfType<SifTextCard>())
                {
                    // Each text line is trimmed and ended with a newline. The final Trim removes
                    // the last newline, so a file with no text cards yields an empty description.
                    descriptionBuilder.AppendLine(card.Text.Trim());
                }
            }

            result.Description = descriptionBuilder.ToString().Trim();

            // Global analysis data
            var wglobdefCards = file.GetCards(WglobdefCardName);
            if (wglobdefCards != null)
            {
                // Each valid global card overwrites all three properties, so when several are
                // present the last one wins. Cards for which Create returns null change nothing.
                foreach (var wglobdefCard in wglobdefCards)
                {
                    var card = GlobalAnalysisDataCard.Create(wglobdefCard);
                    if (card != null)
                    {
                        result.Gravity = card.g;
                        result.FluidDensity = card.ro;
                        result.Depth = card.depth;
                        // A depth flag of 0 replaces whatever depth was read with NaN: flag 0 with
                        // depth 300 still leaves Depth as NaN.
                        if (card.idepth == 0)
                        {
                            result.Depth = double.NaN;
                        }
                    }
                }
            }

            // Body data
            var wbodyCards = file.GetCards(WbodyCardName);
            var wbodconCards = file.GetCards(WbodconCardName);
            var bodyConditions = new List<BodyCondition>();
            // Each body card takes the condition card at position ibcond - 1, so condition numbers
            // act as 1-based positions in the condition card list; number 3 reads the third card.
            // Several body cards may share one condition card.
            for (var i = 0; i < wbodyCards.Count; i++)
            {
                var wbodyCard = new BodyDefinitionCard(wbodyCards[i]);
                var wbodconCard = new BodyConditionCard(wbodconCards[wbodyCard.ibcond - 1]);
                bodyConditions.Add(new BodyCondition(wbodyCard, wbodconCard));
            }

            result.BodyConditions = bodyConditions.ToArray();

            // Hydrodynamic results
            var wdresrefCards = file.GetCards(WdresrefCardName);

            var directions = new List<double>();
            var frequencies = new List<double>();
            var resultCaseToDirectionIndex = new Dictionary<int, int>();
            var resultCaseToFrequencyIndex = new Dictionary<int, int>();
            // Each reference card lists rows of values per reference type. Directions and
            // frequencies are gathered without duplicates, and a value's position in its list
            // becomes the array index used for all result data.
            foreach (var wdresrefCard in wdresrefCards)
            {
                var card = new ResultReferenceCard(wdresrefCard);
                for (var i = 0; i < card.numtyp; i++)
                {
                    for (var j = 0; j < card.nresrf; j++)
                    {
                        if (card.irefty[i] == 3)
                        {
                            continue; // There is a weird card in some test files, with type 3, which I suppose is a grouping card for other types.
                        }

                        if (card.irefty[i] == 1)
                        {
                            // Wave directions
                            var dir = card.refdat[i, j];
                            // Duplicates are found by exact equality, not a tolerance, so 0.1 and
                            // 0.1000001 become two separate directions.
                            var index = directions.FindIndex(x => x.Equals(dir));
                            if (index < 0)
                            {
                                index = directions.Count;
                                directions.Add(dir);
                            }

                            // TryAdd keeps the first mapping for a result case. If one card lists
                            // several directions, the case points to the first one, while the
                            // later values are still added to the directions list.
                            resultCaseToDirectionIndex.TryAdd(card.iwres, index);
                        }
                        else if (card.irefty[i] == 2)
                        {
                            // Frequencies
                            var freq = card.refdat[i, j];
                            var index = frequencies.FindIndex(x => x.Equals(freq));
                            if (index < 0)
                            {
                                index = frequencies.Count;
                                frequencies.Add(freq);
                            }

                            // Frequencies follow the same rule: a result case maps to the first
                            // frequency seen for it.
                            resultCaseToFrequencyIndex.TryAdd(card.iwres, index);
                        }
                    }
                }
            }

            result.WaveFrequencies = frequencies.ToArray();
            result.WaveDirections = directions.ToArray();

            // Motion data
            var w1motionCards = file.GetCards(W1MotionCardName);
            if (w1motionCards != null)
            {
                // Sized from the counts gathered above, with six components per entry. A slot with
                // no motion card keeps Complex.Zero, the default.
                result.MotionData = new Complex[result.BodyConditions.Length, result.WaveDirections.Length, result.WaveFrequencies.Length, 6];
                foreach (var wb1motionCard in w1motionCards)
                {
                    if (wb1motionCard.NField < 1) // Skip empty cards
                    {
                        continue;
                    }

                    var card = MotionCard.Create(wb1motionCard);
                    if (card != null)
                    {
                        // The dictionary indexer throws KeyNotFoundException when the card's
                        // result case appeared in no reference card of that type.
                        var directionIndex = resultCaseToDirectionIndex[card.iwres];
                        var frequencyIndex = resultCaseToFrequencyIndex[card.iwres];
                        // Body condition numbers are 1-based, so condition 1 fills row 0.
                        var bodyConditionIndex = card.ibcond - 1;
                        for (var i = 0; i < card.rbm.Length; i++)
                        {
                            result.MotionData[bodyConditionIndex, directionIndex, frequencyIndex, i] = card.rbm[i];
                        }
                    }
                }
            }

            var w1exforceCards = file.GetCards(W1ExForceCardName);
            if (w1exforceCards != null)
            {
                // Built like the motion data, with the same axes, the same 1-based condition
                // number and the same lookup from result case to direction and frequency index.
                result.ExcitationForceData = new Complex[result.BodyConditions.Length, result.WaveDirections.Length, result.WaveFrequencies.Length, 6];
                foreach (var wb1exforceCard in w1exforceCards)
                {
                    if (wb1exforceCard.NField < 1) // Skip empty cards
                    {
                        continue;
                    }

                    var card = MotionCard.Create(wb1exforceCard); // Really an ExForceCard, but same structure as MotionCard
                    if (card != null)
                    {
                        // Here too a missing result case throws KeyNotFoundException from the
                        // indexer, while the section force block throws InvalidDataException.
                        var directionIndex = resultCaseToDirectionIndex[card.iwres];
                        var frequencyIndex = resultCaseToFrequencyIndex[card.iwres];
                        var bodyConditionIndex = card.ibcond - 1;
                        for (var i = 0; i < card.rbm.Length; i++)
                        {
                            result.ExcitationForceData[bodyConditionIndex, directionIndex, frequencyIndex, i] = card.rbm[i];
                        }
                    }
                }
            }

            var wsectionCards = file.GetCards(WsectionCardName);
            if (wsectionCards != null)
            {
                // Sections keeps the card order, while section force data is indexed by section
                // number minus one.
                var sections = new List<Section>();
                foreach (var wsectionCard in wsectionCards)
                {
                    var card = new SectionDefinitionCard(wsectionCard);
                    sections.Add(new Section(card));
                }

                result.Sections = sections.ToArray();
            }

            var w1sforceCards = file.GetCards(W1SForceCardName);
            if (w1sforceCards != null)
            {
                // Sized with Sections.Length, so the section cards must be read before this block.
                result.ForceData = new Complex[result.BodyConditions.Length, result.Sections.Length, result.WaveDirections.Length, result.WaveFrequencies.Length, 6];

                foreach (var wb1sforceCard in w1sforceCards)
                {
                    if (wb1sforceCard.NField < 1) // Skip empty cards
                    {
                        continue;
                    }

                    var card = new ForceCard(wb1sforceCard);

                    // A result case with no direction or frequency mapping raises
                    // InvalidDataException naming the result case, the body condition and the
                    // section.
                    if (!resultCaseToDirectionIndex.TryGetValue(card.iwres, out var directionIndex) ||
                        !resultCaseToFrequencyIndex.TryGetValue(card.iwres, out var frequencyIndex))
                    {
                        throw new InvalidDataException($"Result case reference {card.iwres} not found for force card with body condition {card.ibcond} and section {card.isect}.");
                    }

                    var sectionIndex = card.isect - 1;
                    var bodyConditionIndex = card.ibcond - 1;
                    // ForceCard leaves rbm null when field 0 is negative or the field count does
                    // not match. Such cards store nothing, though their result case is still
                    // checked above.
                    if (card.rbm != null)
                    {
                        for (var i = 0; i < card.rbm.Length; i++)
                        {
                            result.ForceData[bodyConditionIndex, sectionIndex, directionIndex, frequencyIndex, i] = card.rbm[i];
                        }
                    }
                }
            }

            var w1matrixCards = file.GetCards(W1MatrixCardName);
            if (w1matrixCards != null)
            {
                // Only added mass and potential damping vary with direction and frequency, so only
                // they get a slot per pair. The other types are single body matrices, and for
                // those the last card of a type wins.
                result.AddedMassMatrix = new HydrodynamicMatrix[result.WaveDirections.Length, result.WaveFrequencies.Length];
                result.DampingMatrix = new HydrodynamicMatrix[result.WaveDirections.Length, result.WaveFrequencies.Length];

                foreach (var wb1matrixCard in w1matrixCards)
                {
                    // MatrixCard.Create returns null when field 0 is negative, and such cards are
                    // skipped.
                    var card = MatrixCard.Create(wb1matrixCard);
                    if (card == null)
                    {
                        continue;
                    }

                    // Type codes other than the six listed fall through the switch and are
                    // ignored.
                    switch (card.imtyp)
                    {
                        case 11: // Mass matrix, BodyMatrix
                            result.BodyMassMatrix = new HydrodynamicMatrix(card.hmat);
                            break;
                        case 12: // Added mass, FrqMatrix
                            // Variables declared in one switch section share the scope of the
                            // whole switch block, which is why case 21 uses separate names.
                            var directionIndex = resultCaseToDirectionIndex[card.iwres];
                            var frequencyIndex = resultCaseToFrequencyIndex[card.iwres];
                            result.AddedMassMatrix[directionIndex, frequencyIndex] = new HydrodynamicMatrix(card.hmat);
                            break;
                        case 21: // Hydrodynamic potential damping, FrqMatrix
                            var directionIndex2 = resultCaseToDirectionIndex[card.iwres];
                            var frequencyIndex2 = resultCaseToFrequencyIndex[card.iwres];
                            result.DampingMatrix[directionIndex2, frequencyIndex2] = new HydrodynamicMatrix(card.hmat);
                            break;
                        case 22: // Hydrodynamic viscous damping, BodyMatrix
                            result.ViscousDampingMatrix = new HydrodynamicMatrix(card.hmat);
                            break;
                        case 31: // Hydrostatic restoring, BodyMatrix
                            result.RestoringMatrix = new HydrodynamicMatrix(card.hmat);
                            break;
                        case 32: // Mooring/piping stiffness, BodyMatrix
                            result.MooringRestoringMatrix = new HydrodynamicMatrix(card.hmat);
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With double.Epsilon as the tolerance, only a bit-exact match passes, because two
        /// distinct doubles differ by at least that much. The direction must be in the stored
        /// units, the radians that GetDirections converts.
        /// </summary>
        public int GetDirectionIndex(double direction)
        {
            return FindIndex(this.WaveDirections, direction, double.Epsilon);
        }

        /// <summary>
        /// Converts the stored radians to degrees, so π/2 gives 90. The index lookups still expect
        /// radians.
        /// </summary>
        public IEnumerable<double> GetDirections()
        {
            return this.WaveDirections.Select(d => d / Math.PI * 180);
        }

        /// <summary>
        /// Returns one FrequencyResponse per wave frequency for the chosen component, in
        /// WaveFrequencies order.
        /// </summary>
        public FrequencyResponse[] GetExcitationForceResponse(int bodyConditionIndex, int directionIndex, Component component)
        {
            return CreateResponse(this.ExcitationForceData, bodyConditionIndex, directionIndex, component);
        }

        /// <summary>
        /// Returns null, not an empty array, when no stored direction matches exactly.
        /// </summary>
        public FrequencyResponse[] GetExcitationForceResponse(int bodyConditionIndex, double direction, Component component)
        {
            var directionIndex = FindIndex(this.WaveDirections, direction, double.Epsilon);
            if (directionIndex < 0)
            {
                return null;
            }

            return GetExcitationForceResponse(bodyConditionIndex, directionIndex, component);
        }

        public FrequencyResponse[] GetForceResponse(int bodyConditionIndex, int sectionIndex, double direction, Component component)
        {
            var directionIndex = FindIndex(this.WaveDirections, direction, double.Epsilon);
            if (directionIndex < 0)
            {
                return null;
            }

            return GetForceResponse(bodyConditionIndex, sectionIndex, directionIndex, component);
        }

        public FrequencyResponse[] GetForceResponse(int bodyConditionIndex, int sectionIndex, int directionIndex, Component component)
        {
            return CreateResponse(this.ForceData, bodyConditionIndex, sectionIndex, directionIndex, component);
        }

        public FrequencyResponse[] GetMotionResponse(int bodyConditionIndex, int directionIndex, Component component)
        {
            return CreateResponse(this.MotionData, bodyConditionIndex, directionIndex, component);
        }

        public FrequencyResponse[] GetMotionResponse(int bodyConditionIndex, double direction, Component component)
        {
            var directionIndex = FindIndex(this.WaveDirections, direction, double.Epsilon);
            if (directionIndex < 0)
            {
                return null;
            }

            return GetMotionResponse(bodyConditionIndex, directionIndex, component);
        }

        public IEnumerable<string> GetSectionNames()
        {
            // The naming of sections are not in use since files have various naming schemes. Instead, the user defined ID is used as the suffix in the names.
            return this.Sections.Select(s => "SEC" + s.UserDefinedIdentification);
        }

        /// <summary>
        /// Linear search that returns the first i with |values[i] - value| &lt; epsilon, or -1 when
        /// nothing matches or the array is null.
        /// </summary>
        private static int FindIndex(double[] values, double value, double epsilon)
        {
            if (values == null)
            {
                return -1;
            }

            for (var i = 0; i < values.Length; i++)
            {
                if (Math.Abs(values[i] - value) < epsilon)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Walks the frequency axis with the other indices fixed. The component's enum value is the
        /// last index, so Heave reads slot 2 of each entry.
        /// </summary>
        private FrequencyResponse[] CreateResponse(Complex[,,,] data, int bodyConditionIndex, int directionIndex, Component component)
        {
            var results = new FrequencyResponse[this.WaveFrequencies.Length];
            for (var i = 0; i < this.WaveFrequencies.Length; i++)
            {
                results[i] = new FrequencyResponse(this.WaveFrequencies[i], data[bodyConditionIndex, directionIndex, i, (int)component]);
            }

            return results;
        }

        /// <summary>
        /// Same walk over frequencies for section forces, with the section index placed before
        /// direction.
        /// </summary>
        private FrequencyResponse[] CreateResponse(Complex[,,,,] data, int bodyConditionIndex, int sectionIndex, int directionIndex, Component component)
        {
            var results = new FrequencyResponse[this.WaveFrequencies.Length];
            for (var i = 0; i < this.WaveFrequencies.Length; i++)
            {
                results[i] = new FrequencyResponse(this.WaveFrequencies[i], data[bodyConditionIndex, sectionIndex, directionIndex, i, (int)component]);
            }

            return results;
        }

        // Motion and force components
        public enum Component
        {
            /// <summary>
            /// These values are used directly as the last array index, so the order 0 to 5 must
            /// match the six values each result card stores.
            /// </summary>
            Surge = 0,
            Sway = 1,
            Heave = 2,
            Roll = 3,
            Pitch = 4,
            Yaw = 5
        }
    }

    public class ReferenceCondition
    {
        public ConditionType ConditionType { get; set; }

        public double ConditionValue { get; set; }
    }

    public class Section
    {
        internal Section(SectionDefinitionCard c)
        {
            // The section number as given on the card; section force data is stored at this number
            // minus one.
            this.ReferenceNumber = c.isect;
            this.Type = (SectionType)c.isecty;
            // Feeds GetSectionNames, so an identifier of 4 is listed as SEC4. It is 0 when the
            // card has only four fields.
            this.UserDefinedIdentification = c.secusr;
            this.Point1 = new Point3D(c.xp1, c.yp1, c.zp1);
            this.Point2 = new Point3D(c.xp2, c.yp2, c.zp2);
            this.Point3 = new Point3D(c.xp3, c.yp3, c.zp3);
        }

        public Point3D Point1 { get; set; }

        public Point3D Point2 { get; set; }

        public Point3D Point3 { get; set; }

        public int ReferenceNumber { get; set; }

        public SectionType Type { get; set; }

        public int UserDefinedIdentification { get; set; }
    }
}
