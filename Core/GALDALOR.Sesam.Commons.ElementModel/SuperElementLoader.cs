/*
 * Turns a provider's super element files into models and their placement tree. Load reads the top
 * level file, builds its model, then builds the tree from its HIERARCH and HSUPTRAN cards and
 * loads each further type the tree names. SuperElementLoader.Build converts one file: it reads
 * nodes, then the property cards into its lookup tables, then the elements, and last the GELREF1
 * cards. Elements resolve their references against the same loader, so the tables must be full
 * before GELREF1 is read. Each problem goes through Error, which reports it and either throws or
 * lets the caller skip the card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBBEBEX.One.Geometry;
using GALDALOR.Belvara.Commons.ElementModel;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Reads the super element files that a provider opens: the top level file with its hierarchy (HIERARCH,
    /// HSUPTRAN cards), then one file per super element type placed in it.
    /// </summary>
    public static class SuperElementProviderExtensions
    {
        /// <summary>
        /// Fills superElements in place and returns the tree's root. Each file gets a fresh
        /// SuperElementLoader, so material and section numbers from one file never resolve against
        /// another.
        /// </summary>
        public static SuperElementHierarchyNode Load(this ISuperElementProvider provider, SuperElementLoadingOptions options,
            Dictionary<int, SuperElement> superElements)
        {
            // With default options no handler is set and nothing throws, so card errors are
            // dropped silently.
            options ??= new SuperElementLoadingOptions();
            int top = provider.TopLevelSuperElementNumber;
            SifFile topFile = Read(provider, top, options);
            // Dictionary.Add throws if the top level type is already in the dictionary.
            superElements.Add(top, new SuperElementLoader(options).Build(top, topFile));

            // A file without HIERARCH cards yields a single root of the top type with no
            // placement.
            SuperElementHierarchyNode root = BuildHierarchy(topFile, options) ?? new SuperElementHierarchyNode(top, null);
            // A type placed several times is read once. Example: the tree names types 1, 2, 2 and
            // 3 with top 1, so only 2 and 3 are read.
            foreach (int type in Types(root).Distinct().Where(t => !superElements.ContainsKey(t)).ToList())
                superElements.Add(type, new SuperElementLoader(options).Build(type, Read(provider, type, options)));
            return root;
        }

        /// <summary>
        /// Pre-order walk: the entry's own type, then its children's; an entry without a type adds
        /// nothing.
        /// </summary>
        private static IEnumerable<int> Types(SuperElementHierarchyNode node) =>
            (node.SuperElement.HasValue ? new[] { node.SuperElement.Value } : Array.Empty<int>()).Concat(node.Nodes.SelectMany(Types));

        /// <summary>
        /// The ElementLoading event fires only when options is a SuperElementModel.LoadingOptions.
        /// </summary>
        private static SifFile Read(ISuperElementProvider provider, int type, SuperElementLoadingOptions options)
        {
            (options as SuperElementModel.LoadingOptions)?.ElementLoading?.Invoke(provider,
                new SuperElementModel.ElementLoadingEventArgs { Path = provider.GetLocation(type), SuperElementType = type });
            // The stream is disposed when this method returns, so SifFile.Load must have read
            // everything by then.
            using var stream = provider.OpenElement(type);
            return SifFile.Load(stream, options.ProgressChanged);
        }

        private static SuperElementHierarchyNode BuildHierarchy(SifFile file, SuperElementLoadingOptions options)
        {
            var hierarch = file.GetCards("HIERARCH");
            if (hierarch == null || hierarch.Count == 0)
                return null;
            // HIERARCH: NFIELD, IHREF, ISELTY, INDSEL, ISLEVL, ITREF, IHPREF; HSUPTRAN: NFIELD, ITREF, T11..T44 by rows.
            var transforms = (file.GetCards("HSUPTRAN") ?? new SifFile.SifCardCollection()).ToDictionary(c => (int)c[1]);
            var nodes = new Dictionary<int, SuperElementHierarchyNode>();
            SuperElementHierarchyNode root = null;
            foreach (SifCard card in hierarch)
            {
                Matrix3D transformation = null;
                // Field 5 (ITREF) selects the HSUPTRAN card; without a match the entry gets no
                // placement.
                if (transforms.TryGetValue((int)card[5], out SifCard t))
                    transformation = new Matrix3D(t[2], t[3], t[4], t[5], t[6], t[7], t[8], t[9], t[10], t[11], t[12], t[13],
                        t[14], t[15], t[16], t[17]);
                // Fields 1 and 2 are IHREF (this entry's key) and ISELTY (the type). Every entry
                // built here has a type, so Model is true.
                var node = new SuperElementHierarchyNode((int)card[2], transformation);
                nodes[(int)card[1]] = node;
                // Parent 0 marks the root; if several cards have parent 0, the last one wins. A
                // parent must come before its children in card order, or the child is reported as
                // an orphan and left out.
                if ((int)card[6] == 0)
                    root = node;
                else if (nodes.TryGetValue((int)card[6], out var parent))
                    parent.Nodes.Add(node);
                else
                    SuperElementLoader.Error(options, $"Hierarchy entry {(int)card[1]} refers to the unknown parent {(int)card[6]}.", card);
            }

            // Null when no card has parent 0; Load then falls back to a lone top entry.
            return root;
        }
    }

    /// <summary>
    /// What is read while one super element file is turned into its model: materials and thicknesses by number.
    /// </summary>
    public class SuperElementLoader
    {
        private readonly SuperElementLoadingOptions options;
        /// <summary>
        /// These tables are filled by Build and read back by the elements through the getters
        /// during SetReferences.
        /// </summary>
        private readonly Dictionary<int, Material> materials = new Dictionary<int, Material>();
        private readonly Dictionary<int, Thickness> thicknesses = new Dictionary<int, Thickness>();
        private readonly Dictionary<int, BeamSection> sections = new Dictionary<int, BeamSection>();
        private readonly Dictionary<int, Vector3D> unitVectors = new Dictionary<int, Vector3D>();

        public SuperElementLoader(SuperElementLoadingOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// An unknown number gives null rather than an exception; the same holds for the other
        /// three getters.
        /// </summary>
        internal Material GetMaterial(int number) => materials.TryGetValue(number, out var m) ? m : null;

        internal Thickness GetThickness(int number) => thicknesses.TryGetValue(number, out var t) ? t : null;

        internal BeamSection GetSection(int number) => sections.TryGetValue(number, out var s) ? s : null;

        internal Vector3D? GetUnitVector(int number) => unitVectors.TryGetValue(number, out var v) ? v : null;

        internal SuperElement Build(int type, SifFile file)
        {
            var se = new SuperElement(type);
            var index = new Dictionary<int, int>();
            // GCOORD is keyed by its field 0 and matched to GNODE's field 1; a repeated GCOORD
            // number makes ToDictionary throw.
            var positions = Cards(file, "GCOORD").ToDictionary(c => (int)c[0], c => new Point3D(c[1], c[2], c[3]));
            foreach (SifCard c in Cards(file, "GNODE"))
            {
                // If the error does not throw, the node is still added, at the default position.
                if (!positions.TryGetValue((int)c[1], out Point3D position))
                    Error(options, $"Node {(int)c[0]} has no coordinates.", c);
                // Maps the GNODE internal number to the node's list position; BNMASS and GELMNT1
                // node numbers are looked up here.
                index[(int)c[1]] = se.Nodes.Count;
                se.Nodes.Add(new Node { ExternalNodeNumber = (int)c[0], NodeNumber = (int)c[1], Position = position });
            }

            // MISOSEL: MATNO, YOUNG, POISS, RHO, DAMP, ALPHA, DUMMY, YIELD
            foreach (SifCard c in Cards(file, "MISOSEL"))
            {
                // Field 5 (expansion) and field 7 (yield) are optional. For a repeated number the
                // table keeps the last card, but the list gets both.
                var m = new Material { MaterialNumber = (int)c[0], YoungsModulus = c[1], PoissonsRatio = c[2], Density = c[3], ThermalExpansion = c.Length > 5 ? c[5] : 0 };
                if (c.Length > 7)
                    m.YieldStrength = c[7];
                materials[m.MaterialNumber] = m;
                se.Materials.Add(m);
            }

            // GELTH: GEONO, TH, NINT
            foreach (SifCard c in Cards(file, "GELTH"))
            {
                // NINT is optional and defaults to 0.
                var t = new Thickness(c[1], c.Length > 2 ? (int)c[2] : 0);
                thicknesses[(int)c[0]] = t;
                se.Thicknesses.Add(t);
            }

            // TDMATER: NFIELD, IDENT (MATNO), CODNAM, CODTXT and the name
            foreach (SifCard c in Cards(file, "TDMATER"))
                if (materials.TryGetValue((int)c[1], out var m))
                    m.Name = (c as SifTextCard)?.Text;

            // GPIPE: GEONO, DI, DY, T, SFY, SFZ, NCIR, NRAD
            foreach (SifCard c in Cards(file, "GPIPE"))
                sections[(int)c[0]] = new PipeSection { InnerDiameter = c[1], OuterDiameter = c[2], Thickness = c[3], ShearFactorY = c[4], ShearFactorZ = c[5] };

            // GUNIVEC: TRANSNO, UNIX, UNIY, UNIZ
            foreach (SifCard c in Cards(file, "GUNIVEC"))
                unitVectors[(int)c[0]] = new Vector3D(c[1], c[2], c[3]);

            // BNMASS: NODENO, NDOF, M1, ..., MNDOF; BNBCD: NODENO, NDOF, FIX1, ..., FIXNDOF
            foreach (SifCard c in Cards(file, "BNMASS"))
                if (index.TryGetValue((int)c[0], out int i))
                    se.Nodes[i].Mass = c.Data.Skip(2).Take((int)c[1]).ToArray();
            // Node numbers in BNBCD are not checked against the node map; NDOF codes after the two
            // leading fields are kept.
            foreach (SifCard c in Cards(file, "BNBCD"))
                se.BoundaryConditonNodes.Add(new NodeBoundaryCondition { NodeNumber = (int)c[0], DegreesOfFreedom = (int)c[1], NodeBoundaryConditonCodes = c.Data.Skip(2).Take((int)c[1]).Select(d => (int)d).ToList() });

            // GELMNT1: ELNOX, ELNO, ELTYP, ELTYAD, NODIN1, NODIN2, ...
            var elements = new Dictionary<int, Element>();
            foreach (SifCard c in Cards(file, "GELMNT1"))
            {
                Element e = CreateElement((int)c[2]);
                // Node fields start at index 4 and stop at the first value of zero or below, which
                // drops padding. Example: 5, 9, 0, 0 gives nodes 5 and 9.
                var nodeNumbers = c.Data.Skip(4).Select(d => (int)d).TakeWhile(n => n > 0).ToArray();
                // Unsupported types are reported and skipped.
                if (e == null)
                {
                    Error(options, $"Element {(int)c[0]} has the unsupported element type {(int)c[2]}.", c);
                    continue;
                }

                // An element with any unknown node is skipped whole.
                if (nodeNumbers.Any(n => !index.ContainsKey(n)))
                {
                    Error(options, $"Element {(int)c[0]} refers to a node that is not in the model.", c);
                    continue;
                }

                e.Number = (int)c[0];
                // ELNO keys the element table that GELREF1 refers to.
                e.InternalNumber = (int)c[1];
                e.ElementType = (int)c[2];
                e.NodeIndices = nodeNumbers.Select(n => index[n]).ToArray();
                e.Nodes = e.NodeIndices.Select(i => se.Nodes[i]).ToArray();
                e.Points = e.Nodes.Select(n => n.Position).ToArray();
                elements[e.InternalNumber] = e;
                se.Elements.Add(e);
            }

            // Must run after every property card and element is read, because SetReferences looks
            // them up through this loader.
            foreach (SifCard c in Cards(file, "GELREF1"))
            {
                var elref = new ElementDataReference(c);
                if (elements.TryGetValue(elref.ElementNumber, out Element e))
                    e.SetReferences(elref, this);
                else
                    Error(options, $"Element references for the unknown element {elref.ElementNumber}.", c);
            }

            // TDLOAD: NFIELD, ILREF, CODNAM, CODTXT and the name; BNLOAD: LLC, ...
            foreach (SifCard c in Cards(file, "TDLOAD"))
                se.LoadCases.Add(new LoadCase { LoadCaseNumber = (int)c[1], Name = (c as SifTextCard)?.Text });
            // Adds each BNLOAD load case that TDLOAD did not already name, once and without a
            // name.
            foreach (int llc in Cards(file, "BNLOAD").Select(c => (int)c[0]).Distinct())
                if (se.LoadCases.All(l => l.LoadCaseNumber != llc))
                    se.LoadCases.Add(new LoadCase { LoadCaseNumber = llc });
            return se;
        }

        /// <summary>
        /// The element of a type number: beams and shells; null for the types the model does not hold.
        /// </summary>
        private static Element CreateElement(int eltyp) => (ElementType)eltyp switch
        {
            ElementType.BEAS or ElementType.BTSS => new Beam(),
            ElementType.FQUS or ElementType.FTRS or ElementType.SCTS or ElementType.SCQS => new Plate(),
            ElementType.GSPR => new GroundSpring(),
            _ => null,
        };

        /// <summary>
        /// A missing card kind gives an empty sequence, so the loops above need no null checks.
        /// </summary>
        private static IEnumerable<SifCard> Cards(SifFile file, string id) => (IEnumerable<SifCard>)file.GetCards(id) ?? Array.Empty<SifCard>();

        /// <summary>
        /// The handler gets a null sender. When it does not throw, the caller goes on, skipping the
        /// card or keeping defaults.
        /// </summary>
        internal static void Error(SuperElementLoadingOptions options, string message, SifCard card)
        {
            options.ErrorHandler?.Invoke(null, new ErrorArgs(message, card));
            if (options.ThrowExceptionOnError)
                throw new ElementModelException(message);
        }
    }
}
