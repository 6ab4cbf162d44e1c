/*
 * Builds a tree of super-elements and their transforms from a SIF file's HIERARCH and HSUPTRAN
 * cards. Load returns null unless there is exactly one IDENT card and both other kinds are
 * present. Otherwise it links each HIERARCH card to its parent and returns the root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons.IO;

[Obsolete("Use ElementModel instead")]
public class SifHierarchy
{
    private Matrix3D inverseTransform;

    public SifHierarchy(int seltyp)
    {
        Children = new Collection<SifHierarchy>();
        SuperElementType = seltyp;
    }

    public Collection<SifHierarchy> Children { get; }

    public Matrix3D InverseTransform
    {
        get
        {
            // The inverse is computed on first use and cached, so setting Transform afterwards
            // does not change it.
            if (inverseTransform == null)
                inverseTransform = Transform.Inverse();
            return inverseTransform;
        }
    }

    public Matrix3D Transform { get; set; } = Matrix3D.Identity;

    public int SuperElementType { get; set; }

    public static SifHierarchy Load(SifFile file)
    {
        var cards = file.GetCards("IDENT");
        if (cards == null || cards.Count != 1)
            return null;

        var hierarch = file.GetCards("HIERARCH");

        if (hierarch == null)
            return null;

        var transforms = file.GetCards("HSUPTRAN");
        if (transforms == null)
            return null;

        var hiers = new Dictionary<int, SifHierarchy>();

        SifHierarchy master = null;
        foreach (var card in hierarch)
        {
            // Data[1] keys this node among the others, Data[2] is its super-element type, Data[5]
            // names an HSUPTRAN card by that card's Data[1], and Data[6] names the parent's
            // Data[1], with 0 for the root.
            var seltyp = (int)card[1];
            var superSeltyp = (int)card[2];
            var transformRef = (int)card[5];
            var parentSel = (int)card[6];

            // Find Transform Reference
            var transformCard = transforms.FirstOrDefault(card => (int)card.Data[1] == transformRef);

            var hier = new SifHierarchy(superSeltyp);
            hiers.Add(seltyp, hier);

            if (parentSel == 0)
            {
                // If several cards have parent 0, the last one becomes the result.
                master = hier;
            }
            else
            {
                // A parent must come before its children, or this lookup throws
                // KeyNotFoundException.
                var parent = hiers[parentSel];
                parent.Children.Add(hier);
            }

            // Without a matching HSUPTRAN card, the node keeps the identity transform.
            if (transformCard != null) hier.Transform = CreateTransform(transformCard);
        }

        return master;
    }

    public IEnumerable<int> GetUniqueChildSuperElements()
    {
        var unique = new HashSet<int>();
        // The result includes this node's own type as well as the type of every descendant.
        AddUniqueSuperElements(this, unique);
        return unique;
    }

    public override string ToString()
    {
        return SuperElementType.ToString(CultureInfo.InvariantCulture);
    }

    private static void AddUniqueSuperElements(SifHierarchy parent, HashSet<int> buffer)
    {
        if (!buffer.Contains(parent.SuperElementType))
            buffer.Add(parent.SuperElementType);

        foreach (var child in parent.Children)
            AddUniqueSuperElements(child, buffer);
    }

    private static Matrix3D CreateTransform(SifCard c)
    {
        // The sixteen values Data[2] to Data[17] fill the matrix in the order they were read.
        return new Matrix3D(
            c.Data[2], c.Data[3], c.Data[4], c.Data[5],
            c.Data[6], c.Data[7], c.Data[8], c.Data[9],
            c.Data[10], c.Data[11], c.Data[12], c.Data[13],
            c.Data[14], c.Data[15], c.Data[16], c.Data[17]);
    }
}
