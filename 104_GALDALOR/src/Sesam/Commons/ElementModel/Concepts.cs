/*
 * Models structural concepts read from a loaded model. Each StructureConcept keeps its own number,
 * type, role and parent number, plus the numbers of its parts, joints, elements and nodes. It
 * resolves those numbers into objects only when asked, through the index maps of a SuperElement
 * passed in. The element and node lists start empty and are filled by Initialize, which reads
 * loader table rows chosen by concept type and role, so Initialize must run before GetElements can
 * return anything. The small reference and list classes pair type numbers with reference numbers,
 * and the hydrodynamic attribute set turns numbered codes into coefficient values.
 */
using System.Collections.Generic;
using System.Linq;
using GALDALOR.Sesam.Commons.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    /// <summary>
    /// Pairs an attribute type number with a reference number; both are set once in the constructor
    /// and have private setters.
    /// </summary>
    internal class ConceptPropertyAttributeRef
    {
        public ConceptPropertyAttributeRef(int typeprop, int irpattr)
        {
            // Global table IPATTR
            this.PropertyAttributeTypeNumber = typeprop;
            this.ReferenceNumber = irpattr;
        }

        public int PropertyAttributeTypeNumber { get; private set; }

        public int ReferenceNumber { get; private set; }
    }

    /// <summary>
    /// Base for attribute sets that take numeric attribute codes; each subclass decides which codes
    /// it stores.
    /// </summary>
    public abstract class ConceptPropertyAttributes
    {
        internal abstract void SetProperty(int typeattr, double value);
    }

    /// <summary>
    /// Holds selector references in insertion order; the list object is created once and only its
    /// contents can change.
    /// </summary>
    internal class ConceptPropertyList
    {
        public ConceptPropertyList()
        {
            // Table IPCSEL
            this.selectors = new List<ConceptPropertySelectorRef>();
        }

        internal List<ConceptPropertySelectorRef> selectors { get; private set; }
    }

    /// <summary>
    /// Holds the attribute references of one selector, starting empty.
    /// </summary>
    internal class ConceptPropertySelector
    {
        public ConceptPropertySelector()
        {
            // Table IPCINF
            this.attributes = new List<ConceptPropertyAttributeRef>();
        }

        internal List<ConceptPropertyAttributeRef> attributes { get; private set; }
    }

    /// <summary>
    /// Pairs a type number with a reference number, both fixed by the constructor.
    /// </summary>
    internal class ConceptPropertySelectorRef
    {
        public ConceptPropertySelectorRef(int typeprop, int irpattr)
        {
            // Table IPCSEL ( global IPCINF )
            this.PropertyAttributeTypeNumber = typeprop;
            this.ReferenceNumber = irpattr;
        }

        public int PropertyAttributeTypeNumber { get; private set; }

        public int ReferenceNumber { get; private set; }
    }

    public class HydrodynamicConceptPropertyAttributes : ConceptPropertyAttributes
    {
        public double DragCoefficientX { get; private set; }
        public double DragCoefficientY { get; private set; }
        public double DragCoefficientZ { get; private set; }
        public double FloodingCoefficient { get; private set; }
        public double InertiaCoefficientX { get; private set; }
        public double InertiaCoefficientY { get; private set; }
        public double InertiaCoefficientZ { get; private set; }

        /// <summary>
        /// Maps an attribute code to a coefficient; any code other than 1320, 1323 or 1326 leaves
        /// every property unchanged.
        /// </summary>
        internal override void SetProperty(int typeattr, double value)
        {
            switch (typeattr)
            {
                case 1320: // Filling percentage
                    this.FloodingCoefficient = value;
                    break;
                case 1323: // Inertia coefficient
                    if (typeattr < 2000) // Non-directional
                    {
                        // Chained assignment writes one value to Z, Y and X together.
                        this.InertiaCoefficientZ = this.InertiaCoefficientY = this.InertiaCoefficientX = value;
                    }
                    else // Directional
                        switch (typeattr % 10)
                        {
                            case 1:
                                this.InertiaCoefficientX = value;
                                break;
                            case 2:
                                this.InertiaCoefficientY = value;
                                break;
                            case 3:
                                this.InertiaCoefficientZ = value;
                                break;
                        }

                    break;
                case 1326: // Drag coefficient
                    if (typeattr < 2000) // Non-directional
                    {
                        this.DragCoefficientZ = this.DragCoefficientY = this.DragCoefficientX = value;
                    }
                    else // Directional
                        switch (typeattr % 10)
                        {
                            case 1:
                                this.DragCoefficientX = value;
                                break;
                            case 2:
                                this.DragCoefficientY = value;
                                break;
                            case 3:
                                this.DragCoefficientZ = value;
                                break;
                        }

                    break;
            }
        }
    }

    public partial class StructureConcept
    {
        /// <summary>
        /// Holds element numbers, not indices; GetElements converts them through the parent's
        /// element number map. Only Initialize fills this list.
        /// </summary>
        internal readonly IList<int> elements;

        private readonly int[] joints;
        /// <summary>
        /// Node numbers that Initialize collects for regions, section sets and deformable-node
        /// joints.
        /// </summary>
        internal readonly IList<int> nodes;
        /// <summary>
        /// Concept number of the parent, resolved on demand by GetParentConcept.
        /// </summary>
        private readonly int parentConcept;
        private readonly int[] parts;
        private int _ConceptNumber;
        private ConceptRole _ConceptRole;
        private ConceptType _ConceptType;
        private string _Name;
        private IEnumerable<ConceptPropertyAttributes> _PropertyAttributes;

        public StructureConcept(int conceptNumber, ConceptType type, ConceptRole role,
            int parentConcept, IEnumerable<int> parts, IEnumerable<int> joints)
        {
            // Concept table
            this.ConceptNumber = conceptNumber;
            this.ConceptType = type;
            this.ConceptRole = role;
            this.parentConcept = parentConcept;
            // ToArray copies the sequences, so later changes to the caller's collections do not
            // reach this concept; a null sequence throws here.
            this.parts = parts.ToArray();
            this.joints = joints.ToArray();
            this.elements = new List<int>();
            this.nodes = new List<int>();
        }

        public int ConceptNumber
        {
            get { return this._ConceptNumber; }
            private set
            {
                // Negative numbers are ignored and the previous value stays, which in the
                // constructor means 0.
                if (value >= 0) this._ConceptNumber = value;
            }
        }

        public ConceptRole ConceptRole
        {
            get { return this._ConceptRole; }
            private set { this._ConceptRole = value; }
        }

        public ConceptType ConceptType
        {
            get { return this._ConceptType; }
            private set { this._ConceptType = value; }
        }

        public string Name
        {
            get { return this._Name; }
            private set
            {
                this._Name = value;
            }
        }

        /// <summary>
        /// Turns the stored parent number into an index with conceptNumberMap, then reads that slot
        /// of parent.parts, so the parent map must contain this concept's parent number.
        /// </summary>
        public StructureConcept GetParentConcept(SuperElement parent)
        {
            return parent.parts[parent.conceptNumberMap[this.parentConcept]];
        }

        public IEnumerable<ConceptPropertyAttributes> PropertyAttributes
        {
            get { return this._PropertyAttributes; }
            private set { this._PropertyAttributes = value; }
        }

        /// <summary>
        /// Deferred query: each element number is mapped to an index and then to its Element only
        /// when the result is enumerated, so it reflects the list and the maps at that moment.
        /// </summary>
        public IEnumerable<Element> GetElements(SuperElement parent)
        {
            return
                from element in this.elements
                let index = parent.elementNumberMap[element]
                select parent.elements[index];
        }

        /// <summary>
        /// Same lookup as GetParts but over the joint numbers, which resolve into the same parts
        /// collection.
        /// </summary>
        public IEnumerable<StructureConcept> GetJoints(SuperElement parent)
        {
            return
                from joint in this.joints
                let index = parent.conceptNumberMap[joint]
                select parent.parts[index];
        }

        public IEnumerable<StructureConcept> GetParts(SuperElement parent)
        {
            return
                from part in this.parts
                let index = parent.conceptNumberMap[part]
                select parent.parts[index];
        }

        /// <summary>
        /// Fills Name, elements and nodes from loader tables keyed by this concept number. Each
        /// call appends to the lists, so running it twice duplicates entries.
        /// </summary>
        internal void Initialize(SuperElementLoader temporaryData)
        {
            switch (this.ConceptType)
            {
                case ConceptType.Area:
                    // IELCON table
                    foreach (int elementId in
                        from i in EnumerateElementIds(temporaryData, this.ConceptNumber)
                        where i >= 0
                        select i)
                        this.elements.Add(elementId);
                    break;
                case ConceptType.Region:
                    // The cast throws if the Name cell holds a non-string value; a null cell gives
                    // a null name.
                    this.Name = (string) temporaryData.tableManager.GetRow("SECTNAME", this.ConceptNumber)["Name"];
                    // Table IREGLST / IREGRT
                    foreach (int nodeId in
                        from rt in temporaryData.tableManager.GetCardRows("RT", this.ConceptNumber)
                        select (int) rt.FindField("nl1"))
                        this.nodes.Add(nodeId);
                    // Each PROTAPROP row adds its ielp field as an element number, with no
                    // filtering of negative values.
                    foreach (int elementId in
                        from protaprop in
                            temporaryData.tableManager.GetCardRows("PROTAPROP", this.ConceptNumber)
                        select (int) protaprop.FindField("ielp"))
                        this.elements.Add(elementId);
                    break;
                case ConceptType.SectionSet:
                    this.Name = (string) temporaryData.tableManager.GetRow("STRSNAME", this.ConceptNumber)["Name"];
                    // Table IREGLST / IREGRT
                    foreach (int nodeId in
                        from rt in temporaryData.tableManager.GetCardRows("IREGRT", this.ConceptNumber)
                        select (int) rt.FindField("nl1"))
                        this.nodes.Add(nodeId);
                    foreach (int elementId in
                        from protaprop in
                            temporaryData.tableManager.GetCardRows("PROTAPROP", this.ConceptNumber)
                        select (int) protaprop.FindField("ielp"))
                        this.elements.Add(elementId);
                    break;
                case ConceptType.Part:
                    // Table IPRTYP
                    if (this.ConceptRole == ConceptRole.Element) break;
                    if (this.ConceptRole == ConceptRole.Substructure)
                    {
                        // Table IPRTYP : substructure has no "keyname"
                        this.Name = null;
                    }
                    else
                    {
                        this.Name = (string) temporaryData.tableManager.GetRow("PARTNAME", this.ConceptNumber)["Name"];
                    }

                    break;
                case ConceptType.Joint:
                    // Table IJNTYP
                    // No name available
                    this.Name = null;
                    switch (this.ConceptRole)
                    {
                        case ConceptRole.DeformableElement:
                            // Only rows whose ituble field equals 1 contribute, and irelmt
                            // supplies the element number.
                            foreach (int elementId in
                                from i in
                                    temporaryData.tableManager.GetCardRows("IELMJOIN", this.ConceptNumber)
                                where (int) i.FindField("ituble") == 1
                                select (int) i.FindField("irelmt"))
                                this.elements.Add(elementId);
                            break;
                        case ConceptRole.DeformableNode:
                            // Applies the same ituble filter to INODJOIN rows and takes ireln as
                            // the node number.
                            foreach (int nodeId in
                                from i in
                                    temporaryData.tableManager.GetCardRows("INODJOIN", this.ConceptNumber)
                                where (int) i.FindField("ituble") == 1
                                select (int) i.FindField("ireln"))
                                this.nodes.Add(nodeId);
                            break;
                        // Other joint roles collect no elements or nodes.
                        default:
                            this.Name = null;
                            break;
                    }

                    break;
                // Concept types not listed collect nothing and get a null name.
                default:
                    this.Name = null;
                    break;
            }
        }
    }
}
