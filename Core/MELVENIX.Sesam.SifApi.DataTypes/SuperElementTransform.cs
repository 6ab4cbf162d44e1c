using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// Stateless helpers for superelement coordinate and result transformation.
/// </summary>
public static class SuperElementTransform
{
    // ── Generic bulk read ────────────────────────────────────────────────────

    /// <summary>
    /// Reads all cards of type <paramref name="cardName"/> from a SIN file.
    /// <see cref="ISifDataReader.SetFirstTimeReadAll"/> is called before reading.
    /// Returns an empty list when the card is not present.
    /// </summary>
    private static IReadOnlyList<T> ReadAllCards<T>(
        ISifDataReader reader,
        string cardName,
        Func<double[], T> deserialize)
    {
        string trimmed = cardName.Trim();
        // The TOC is looked up with the trimmed name, but reading uses the padded 8-character
        // name, so both spellings must stay consistent.
        if (!reader.GetToc().TryGetValue(trimmed, out var toc) || toc.Count == 0)
        {
            return Array.Empty<T>();
        }

        // Must precede ReadAll, as the summary requires the flag before reading.
        reader.SetFirstTimeReadAll(cardName);
        // The TOC entry count sets how many records are requested.
        var raw = reader.ReadAll(cardName, toc.Count, out _);

        var results = new List<T>(raw.Count);
        foreach (var item in raw)
        {
            results.Add(deserialize(item.Data));
        }

        return results;
    }

    // ── Coordinate math ──────────────────────────────────────────────────────

    /// <summary>
    /// Inverts a column-major 4×4 affine transformation whose 3×3 rotation block
    /// is orthonormal: the rotation is transposed and the translation becomes
    /// the negated, back-rotated offset.
    /// </summary>
    public static double[] InvertAffineColumnMajor4x4(double[] t)
    {
        if (t is null)
            throw new ArgumentNullException(nameof(t));
        if (t.Length < 16)
            throw new ArgumentException($"Transformation array must have at least 16 elements, got {t.Length}.", nameof(t));

        double px = t[12], py = t[13], pz = t[14];
        // Valid only for orthonormal rotation. A scaled or sheared block gives a wrong inverse.
        // Example: rotation identity and offset (1,2,3) invert to offset (-1,-2,-3).
        return new double[]
        {
            t[0], t[4], t[8], 0,
            t[1], t[5], t[9], 0,
            t[2], t[6], t[10], 0,
            -(t[0] * px + t[1] * py + t[2] * pz),
            -(t[4] * px + t[5] * py + t[6] * pz),
            -(t[8] * px + t[9] * py + t[10] * pz),
            1
        };
    }

    /// <summary>
    /// Applies a column-major 4×4 transformation (rotation and translation) to a point.
    /// </summary>
    public static (double X, double Y, double Z) TransformPoint(double[] t, double x, double y, double z)
    {
        if (t is null)
            throw new ArgumentNullException(nameof(t));
        if (t.Length < 16)
            throw new ArgumentException($"Transformation array must have at least 16 elements, got {t.Length}.", nameof(t));

        // Example: identity rotation with t[12..14]=(10,0,0) maps (1,2,3) to (11,2,3).
        return (
            t[0] * x + t[4] * y + t[8] * z + t[12],
            t[1] * x + t[5] * y + t[9] * z + t[13],
            t[2] * x + t[6] * y + t[10] * z + t[14]);
    }

    /// <summary>
    /// Applies only the rotation part of a column-major 4×4 transformation to a vector.
    /// </summary>
    public static (double X, double Y, double Z) TransformVector(double[] t, double x, double y, double z)
    {
        if (t is null)
            throw new ArgumentNullException(nameof(t));
        if (t.Length < 16)
            throw new ArgumentException($"Transformation array must have at least 16 elements, got {t.Length}.", nameof(t));

        // Translation is ignored, which suits directions such as forces or displacements, not
        // positions.
        return (
            t[0] * x + t[4] * y + t[8] * z,
            t[1] * x + t[5] * y + t[9] * z,
            t[2] * x + t[6] * y + t[10] * z);
    }

    // ── I/O ──────────────────────────────────────────────────────

    /// <summary>
    /// Reads all GCOORD node coordinate cards from an SIN or SIF reader.
    /// </summary>
    /// <param name="reader">
    /// Any <see cref="ISifDataReader"/> that exposes GCOORD (e.g. <c>GetResultReader()</c>
    /// or a superelement <c>GetSinDataAccess()</c>).
    /// </param>
    public static IReadOnlyList<Gcoord> ReadCoordinates(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        // The trailing spaces pad the name to the 8-character card field.
        return ReadAllCards(reader, "GCOORD  ",
            data => new Gcoord(data, false));
    }

    /// <summary>
    /// Reads all BNBCD boundary condition cards from an SIN or SIF reader.
    /// </summary>
    public static IReadOnlyList<Bnbcd> ReadBoundaryConditions(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "BNBCD   ",
            data => new Bnbcd(data, false));
    }

    /// <summary>
    /// Reads all BNDOF supernode card sections from an SIN or SIF reader.
    /// </summary>
    public static IReadOnlyList<Bndof> ReadBndof(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "BNDOF   ",
            data =>
            {
                var card = new Bndof();
                card.Initialize(data);
                return card;
            });
    }

    /// <summary>
    /// Reads all BNTRCOS local coordinate system cards from an SIN or SIF reader.
    /// </summary>
    public static IReadOnlyList<Bntrcos> ReadBntrcos(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "BNTRCOS ",
            data =>
            {
                var card = new Bntrcos();
                card.Initialize(data);
                return card;
            });
    }

    // ── Transform ────────────────────────────────────────────────────────────

    /// <summary>
    /// Transforms all nodes in <paramref name="coordinates"/> using the
    /// <see cref="SuperElementNode.ComposedTransformation"/>.
    /// Returns a list of (Nodeno, TransformedX, TransformedY, TransformedZ) in
    /// the parent's outer coordinate system.
    /// </summary>
    public static IReadOnlyList<(int Nodeno, double X, double Y, double Z)> TransformAllNodes(
        IReadOnlyList<Gcoord> coordinates,
        double[] composedTransformation)
    {
        if (coordinates is null)
            throw new ArgumentNullException(nameof(coordinates));
        if (composedTransformation is null)
            throw new ArgumentNullException(nameof(composedTransformation));

        var result = new List<(int, double, double, double)>(coordinates.Count);
        foreach (var c in coordinates)
        {
            // Each node keeps its Nodeno, and output order matches input order.
            var (tx, ty, tz) = TransformPoint(composedTransformation, c.Xcoord, c.Ycoord, c.Zcoord);
            result.Add((c.Nodeno, tx, ty, tz));
        }
        return result;
    }

    // ── Boundary condition interpretation ────────────────────────────────────

    /// <summary>
    /// Filters <paramref name="boundaryConditions"/> to retained entries
    /// (<see cref="Bnbcd.IsRetained"/>), returning the Nodeno of each.
    /// </summary>
    public static IReadOnlyList<int> GetSupernodesFromBnbcd(
        IReadOnlyList<Bnbcd> boundaryConditions)
    {
        if (boundaryConditions is null)
            throw new ArgumentNullException(nameof(boundaryConditions));

        var result = new List<int>();
        foreach (var b in boundaryConditions)
        {
            if (b.IsRetained)
                result.Add(b.Nodeno);
        }
        return result;
    }

    // ── Geometry data ──────────────────────────────────────────────

    /// <summary>
    /// Reads all GELMNT2 element cards.
    /// The card type name has trailing spaces to match the 8-char format in the file.
    /// </summary>
    public static IReadOnlyList<Gelmnt2> ReadGelmnt2(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "GELMNT2 ",
            data =>
            {
                var card = new Gelmnt2();
                card.Initialize(data);
                return card;
            });
    }

    // ── Result data ────────────────────────────────────────────────

    /// <summary>
    /// Reads all result case reference records (<c>RDRESREF</c>).
    /// <see cref="ISifDataReader.SetFirstTimeReadAll(string)"/> is applied automatically.
    /// </summary>
    public static IReadOnlyList<Rdresref> ReadResultCases(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "RDRESREF",
            data =>
            {
                var card = new Rdresref();
                card.Initialize(data);
                return card;
            });
    }

    /// <summary>
    /// Reads all combined stress result records (<c>RVSTRESS</c>).
    /// </summary>
    public static IReadOnlyList<Rvstress> ReadStressResults(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "RVSTRESS",
            data => new Rvstress(data));
    }

    /// <summary>
    /// Reads all element force result records (<c>RVFORCES</c>).
    /// </summary>
    public static IReadOnlyList<Rvforces> ReadForceResults(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "RVFORCES",
            data => new Rvforces(data));
    }

    /// <summary>
    /// Reads all nodal displacement result records (<c>RVNODDIS</c>).
    /// </summary>
    public static IReadOnlyList<Rvnoddis> ReadNodalDisplacements(ISifDataReader reader)
    {
        if (reader is null)
            throw new ArgumentNullException(nameof(reader));

        return ReadAllCards(reader, "RVNODDIS",
            data =>
            {
                var card = new Rvnoddis();
                card.Initialize(data);
                return card;
            });
    }

    // ── Result filtering ───────────────────────────────────────────

    /// <summary>
    /// Filters <paramref name="resultCases"/> to entries with <see cref="Rdresref.Ires"/> equal to
    /// the specified <paramref name="ires"/>.
    /// </summary>
    public static IReadOnlyList<Rdresref> FilterResultCases(
        IReadOnlyList<Rdresref> resultCases,
        int ires)
    {
        if (resultCases is null)
            throw new ArgumentNullException(nameof(resultCases));

        // Materialises a new list, so later changes to the source do not affect the result.
        return resultCases.Where(c => c.Ires == ires).ToList();
    }

    /// <summary>
    /// Filters stress results to entries with <see cref="Rvstress.Ires"/> equal to
    /// <paramref name="ires"/> and optionally <see cref="Rvstress.Iielno"/> equal
    /// to <paramref name="elementId"/> when specified.
    /// </summary>
    public static IReadOnlyList<Rvstress> FilterStressResults(
        IReadOnlyList<Rvstress> stresses,
        int ires,
        int? elementId = null)
    {
        if (stresses is null)
            throw new ArgumentNullException(nameof(stresses));

        return stresses.Where(s =>
            s.Ires == ires &&
            (!elementId.HasValue || s.Iielno == elementId.Value))
            .ToList();
    }

    /// <summary>
    /// Filters element force results by <see cref="Rvforces.Ires"/> and optionally
    /// <see cref="Rvforces.Iielno"/>.
    /// </summary>
    public static IReadOnlyList<Rvforces> FilterForceResults(
        IReadOnlyList<Rvforces> forces,
        int ires,
        int? elementId = null)
    {
        if (forces is null)
            throw new ArgumentNullException(nameof(forces));

        return forces.Where(f =>
            f.Ires == ires &&
            (!elementId.HasValue || f.Iielno == elementId.Value))
            .ToList();
    }

    /// <summary>
    /// Filters nodal displacement results by <see cref="Rvnoddis.Ires"/> and optionally
    /// <see cref="Rvnoddis.Iinod"/>.
    /// </summary>
    public static IReadOnlyList<Rvnoddis> FilterNodalDisplacements(
        IReadOnlyList<Rvnoddis> displacements,
        int ires,
        int? nodeId = null)
    {
        if (displacements is null)
            throw new ArgumentNullException(nameof(displacements));

        return displacements.Where(d =>
            d.Ires == ires &&
            (!nodeId.HasValue || d.Iinod == nodeId.Value))
            .ToList();
    }
}
