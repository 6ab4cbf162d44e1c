/*
 * Extension methods turn a superelement's nodal displacement, element stress and element force
 * results into the assembly's axes, using the 3x3 rotation taken from the hierarchy node's
 * composed transformation. Each public entry point first requires a matching RDRESREF result case.
 * That case's Icompl flag decides whether records are read as complex. The entry point then reads
 * the superelement's result records and rebuilds each one with rotated values. Displacements may
 * first pass through node-local systems given by BNDOF and BNTRCOS records from the model reader.
 * Stresses and forces first go through each result point's own transformation and then the
 * superelement rotation.
 */
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement;

public static class SuperElementResultTransformations
{
    /// <summary>
    /// Returns the displacement records of result case ires for superelement ihref, optionally for
    /// one node only, each rebuilt by TransformNodalDisplacement. It throws KeyNotFoundException
    /// when no RDRESREF has that ires, and returns an empty list when no record matches.
    /// </summary>
    public static IReadOnlyList<Rvnoddis> GetGlobalNodalDisplacements(
        this ISuperElementAssemblyReader assembly,
        int ihref,
        int ires,
        int? nodeId = null)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        Rdresref resultCase = GetRequiredResultCase(assembly, ihref, ires);
        ISifDataReader resultReader = assembly.GetResultReader(ihref);
        ISuperElementDataReader modelReader = assembly.GetReader(ihref);

        // Every RVNODDIS record is read and then filtered in memory by case and node. The complex
        // flag from the result case is passed to each record's constructor.
        List<Rvnoddis> nodalResults = ReadNodalDisplacements(resultReader, resultCase.Icompl != 0)
            .Where(result => result.Ires == ires && (!nodeId.HasValue || result.Iinod == nodeId.Value))
            .ToList();
        if (nodalResults.Count == 0)
        {
            return [];
        }

        // The rotation and the BNDOF/BNTRCOS lookups are built only after the early return, so
        // model records are not read when no result matches.
        double[] superelementRotation = GetSuperelementRotation(assembly.Hierarchy.GetNode(ihref).ComposedTransformation.T);
        // ToDictionary throws ArgumentException if two BNDOF records share a node number or two
        // BNTRCOS records share a transformation number.
        Dictionary<int, Bndof> bndofByNode = SuperElementTransform
            .ReadBndof(modelReader)
            .ToDictionary(record => record.Nodeno);
        Dictionary<int, Bntrcos> bntrcosByNumber = SuperElementTransform
            .ReadBntrcos(modelReader)
            .ToDictionary(record => record.Transno);

        List<Rvnoddis> transformedResults = new(nodalResults.Count);
        foreach (Rvnoddis nodalResult in nodalResults)
        {
            transformedResults.Add(TransformNodalDisplacement(nodalResult, superelementRotation, bndofByNode, bntrcosByNumber));
        }

        return transformedResults;
    }

    /// <summary>
    /// Follows the displacement flow, except that the superelement rotation is computed before any
    /// results are read. Each element's complete stress set comes from ReadCompleteStressResults.
    /// </summary>
    public static IReadOnlyList<Rvstress> GetGlobalStressResults(
        this ISuperElementAssemblyReader assembly,
        int ihref,
        int ires,
        int? elementId = null)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        Rdresref resultCase = GetRequiredResultCase(assembly, ihref, ires);
        ISifDataReader resultReader = assembly.GetResultReader(ihref);
        double[] superelementRotation = GetSuperelementRotation(assembly.Hierarchy.GetNode(ihref).ComposedTransformation.T);

        IReadOnlyList<Rvstress> rdstressResults = ReadCompleteStressResults(resultReader, ires, resultCase.Icompl != 0, elementId);
        if (rdstressResults.Count == 0)
        {
            return [];
        }

        List<Rvstress> transformedResults = new(rdstressResults.Count);
        foreach (Rvstress stressResult in rdstressResults)
        {
            transformedResults.Add(TransformStressResult(stressResult, superelementRotation));
        }

        return transformedResults;
    }

    /// <summary>Reads global superelement forces for the specified result case/step and optional element.</summary>
    public static IReadOnlyList<Rvforces> GetGlobalForceResults(
        this ISuperElementAssemblyReader assembly,
        int ihref,
        int ires,
        int? elementId = null)
    {
        if (assembly == null)
        {
            throw new ArgumentNullException(nameof(assembly));
        }

        Rdresref resultCase = GetRequiredResultCase(assembly, ihref, ires);
        ISifDataReader resultReader = assembly.GetResultReader(ihref);
        double[] superelementRotation = GetSuperelementRotation(assembly.Hierarchy.GetNode(ihref).ComposedTransformation.T);

        // With elementId set, exactly one complete result is returned for that element, without
        // first checking that the element has records for ires.
        IReadOnlyList<Rvforces> rdforcesResults = ReadCompleteForceResults(resultReader, ires, resultCase.Icompl != 0, elementId);
        if (rdforcesResults.Count == 0)
        {
            return [];
        }

        List<Rvforces> transformedResults = new(rdforcesResults.Count);
        foreach (Rvforces forceResult in rdforcesResults)
        {
            transformedResults.Add(TransformForceResult(forceResult, superelementRotation));
        }

        return transformedResults;
    }

    /// <summary>
    /// Returns an empty list when the table of contents lacks RVNODDIS or lists none. Otherwise it
    /// reads as many records as the table of contents counts, with no filtering by case or node.
    /// </summary>
    private static IReadOnlyList<Rvnoddis> ReadNodalDisplacements(ISifDataReader reader, bool complex)
    {
        var toc = reader.GetToc();
        if (!toc.TryGetValue("RVNODDIS".Trim(), out ITableOfContents<int> tableOfContent) || tableOfContent.Count == 0)
        {
            return [];
        }

        // The reader is primed with SetFirstTimeReadAll for the card before ReadAll, the same
        // order ReadCompleteResults uses.
        reader.SetFirstTimeReadAll("RVNODDIS");
        List<ISifData> sifData = reader.ReadAll("RVNODDIS", tableOfContent.Count, out _);
        List<Rvnoddis> results = new(sifData.Count);
        foreach (ISifData item in sifData)
        {
            results.Add(new Rvnoddis(complex, item.Data));
        }

        return results;
    }

    private static IReadOnlyList<Rvstress> ReadCompleteStressResults(
        ISifDataReader resultReader,
        int ires,
        bool complex,
        int? elementId)
    {
        return ReadCompleteResults<Rvstress>(
            resultReader,
            ires,
            complex,
            elementId,
            "RVSTRESS",
            FiniteElementExternalHelpers.GetFiniteElementStressesComplete,
            data =>
            {
                // A full Rvstress is built from each raw record only to read its case and element
                // numbers for the candidate search.
                Rvstress values = new(data);
                return (values.Ires, values.Iielno);
            });
    }

    private static IReadOnlyList<Rvforces> ReadCompleteForceResults(
        ISifDataReader resultReader,
        int ires,
        bool complex,
        int? elementId)
    {
        return ReadCompleteResults<Rvforces>(
            resultReader,
            ires,
            complex,
            elementId,
            "RVFORCES",
            FiniteElementExternalHelpers.GetFiniteElementForcesComplete,
            data =>
            {
                Rvforces values = new(data);
                return (values.Ires, values.Iielno);
            });
    }

    /// <summary>
    /// Shared search for stress and force results. The raw cards only serve to find which elements
    /// have records for ires. getComplete then builds each element's full result, called with
    /// element, ires, complex flag and reader in that order. An element with several records for
    /// the case yields a single result because Distinct collapses repeated element numbers.
    /// </summary>
    private static IReadOnlyList<T> ReadCompleteResults<T>(
        ISifDataReader resultReader,
        int ires,
        bool complex,
        int? elementId,
        string cardName,
        Func<int, int, bool, ISifDataReader, T> getComplete,
        Func<double[], (int Ires, int Iielno)> extractKeys)
    {
        // A given element skips the card scan entirely and yields a one-item list.
        if (elementId.HasValue)
        {
            return [getComplete(elementId.Value, ires, complex, resultReader)];
        }

        var toc = resultReader.GetToc();
        // A missing card, or one with no entries in the table of contents, gives an empty list.
        if (!toc.TryGetValue(cardName.Trim(), out ITableOfContents<int> toce) || toce.Count == 0)
        {
            return [];
        }

        resultReader.SetFirstTimeReadAll(cardName);
        List<int> candidateElements = resultReader.ReadAll(cardName, toce.Count, out _)
            .Select(data => extractKeys(data.Data))
            .Where(keys => keys.Ires == ires)
            .Select(keys => keys.Iielno)
            .Distinct()
            .ToList();

        List<T> results = new(candidateElements.Count);
        foreach (int candidate in candidateElements)
        {
            results.Add(getComplete(candidate, ires, complex, resultReader));
        }

        return results;
    }

    /// <summary>
    /// Looks the case up among the result cases for ihref, and the first RDRESREF with the same
    /// Ires wins if several match. Numbers in the error message are formatted with the invariant
    /// culture.
    /// </summary>
    private static Rdresref GetRequiredResultCase(ISuperElementAssemblyReader assembly, int ihref, int ires)
    {
        return SuperElementResultQueries.GetResultCases(assembly, ihref)
            .FirstOrDefault(resultCase => resultCase.Ires == ires)
            ?? throw new KeyNotFoundException(
                $"No RDRESREF record with IRES={ires.ToString(CultureInfo.InvariantCulture)} exists for IHREF={ihref.ToString(CultureInfo.InvariantCulture)}.");
    }

    /// <summary>
    /// Translations and rotations both use the superelement rotation alone unless the record's
    /// Itrans is 1. In that case the node's BNDOF gives separate node-local systems for
    /// translations and rotations, each composed as superelement rotation times node-local
    /// transform. A node with Itrans 1 but no BNDOF record throws KeyNotFoundException.
    /// </summary>
    private static Rvnoddis TransformNodalDisplacement(
        Rvnoddis source,
        double[] superelementRotation,
        IReadOnlyDictionary<int, Bndof> bndofByNode,
        IReadOnlyDictionary<int, Bntrcos> bntrcosByNumber)
    {
        double[] displacementTransform = superelementRotation;
        double[] rotationTransform = superelementRotation;

        if (source.Itrans == 1)
        {
            if (!bndofByNode.TryGetValue(source.Iinod, out Bndof? nodeOfSelfLink))
            {
                throw new KeyNotFoundException($"BNDOF not found for transformed node {source.Iinod.ToString(CultureInfo.InvariantCulture)}.");
            }

            double[] nodeLocalDisplacementTransform = GetNodeLocalToSuperelementTransform(
                bntrcosByNumber,
                nodeOfSelfLink.TransDis,
                source.Iinod,
                "translations");
            // Because the product is superelement rotation times node-local transform, a value
            // vector goes through the node-local system first and the superelement rotation
            // second.
            displacementTransform = MatVecOps.MatrixMultiply(
                3,
                superelementRotation,
                nodeLocalDisplacementTransform);

            double[] nodeLocalRotationTransform = GetNodeLocalToSuperelementTransform(
                bntrcosByNumber,
                nodeOfSelfLink.TransRot,
                source.Iinod,
                "rotations");
            rotationTransform = MatVecOps.MatrixMultiply(
                3,
                superelementRotation,
                nodeLocalRotationTransform);
        }

        // The output starts from the array GetLfData returns, and the transformed values overwrite
        // their slots in it. Imaginary values are written only when the record is complex and
        // actually has them.
        double[] transformedData = source.GetLfData();
        transformedData[4] = 0;
        WriteTransformedNodalValues(
            transformedData,
            source.Real,
            source.Icompl,
            displacementTransform,
            rotationTransform,
            isImaginary: false);
        if (source.Icompl != 0 && source.Imag != null)
        {
            WriteTransformedNodalValues(
                transformedData,
                source.Imag,
                source.Icompl,
                displacementTransform,
                rotationTransform,
                isImaginary: true);
        }

        return new Rvnoddis(source.Icompl != 0, transformedData);
    }

    /// <summary>
    /// A transformation number of zero or less means no node-local system, so the identity is
    /// returned. Otherwise the stored BNTRCOS matrix is transposed to map node-local values into
    /// superelement axes. An unknown number throws KeyNotFoundException naming the node and whether
    /// translations or rotations asked for it.
    /// </summary>
    private static double[] GetNodeLocalToSuperelementTransform(
        IReadOnlyDictionary<int, Bntrcos> bntrcosByNumber,
        int transformationNumber,
        int nodeId,
        string componentKind)
    {
        if (transformationNumber <= 0)
        {
            return Identity3x3();
        }

        if (!bntrcosByNumber.TryGetValue(transformationNumber, out Bntrcos? coordinateSystem))
        {
            throw new KeyNotFoundException(
                $"BNTRCOS {transformationNumber.ToString(CultureInfo.InvariantCulture)} not found for node {nodeId.ToString(CultureInfo.InvariantCulture)} {componentKind}.");
        }

        return coordinateSystem.GetTransposedTransformation();
    }

    private static void WriteTransformedNodalValues(
        double[] data,
        double[] values,
        int icompl,
        double[] displacementTransform,
        double[] rotationTransform,
        bool isImaginary)
    {
        // Complex records interleave real and imaginary values, so the stride is 2 and the
        // imaginary part takes offset 1, with values starting at index 5. For example, the third
        // real value lands at data[7] in a real record and at data[9] in a complex one, and the
        // third imaginary value lands at data[10].
        int stride = icompl != 0 ? 2 : 1;
        int offset = isImaginary ? 1 : 0;
        // Working on a copy leaves the record's own value arrays unchanged. Values beyond the
        // sixth are written back as they are, and arrays shorter than three or six leave those
        // groups unrotated.
        double[] transformedValues = (double[])values.Clone();

        if (values.Length >= 3)
        {
            double[] transformedDisplacements = MatVecOps.MatrixVectorMultiply(3, displacementTransform, values, 0);
            transformedValues[0] = transformedDisplacements[0];
            transformedValues[1] = transformedDisplacements[1];
            transformedValues[2] = transformedDisplacements[2];
        }

        if (values.Length >= 6)
        {
            // Rotations are taken from the three values starting at index 3 and use their own
            // transform. It differs from the displacement transform only for nodes with Itrans 1.
            double[] transformedRotations = MatVecOps.MatrixVectorMultiply(3, rotationTransform, values, 3);
            transformedValues[3] = transformedRotations[0];
            transformedValues[4] = transformedRotations[1];
            transformedValues[5] = transformedRotations[2];
        }

        for (int i = 0; i < transformedValues.Length; i++)
        {
            data[5 + offset + (i * stride)] = transformedValues[i];
        }
    }

    /// <summary>
    /// Each result point, counted from source.Real, gets its own total rotation: the superelement
    /// rotation times that point's transformation from Rdpoints_. RdElementResults_ must be an
    /// Rdstress, or the casts throw InvalidCastException.
    /// </summary>
    private static Rvstress TransformStressResult(Rvstress source, double[] superelementRotation)
    {
        Rvstress transformed = new(
            source.Icompl != 0,
            source.GetLfData(),
            source.Rdpoints_,
            source.Rdielcor_,
            (Rdstress)source.RdElementResults_);
        Rdstress stressOptions = (Rdstress)source.RdElementResults_;

        for (int pointIndex = 0; pointIndex < source.Real.Count; pointIndex++)
        {
            double[] totalRotation = MatVecOps.MatrixMultiply(
                3,
                superelementRotation,
                source.Rdpoints_.GetTransformation(pointIndex));

            transformed.SetRealTransformed(
                pointIndex,
                TransformStressComponents(source.Real[pointIndex], stressOptions, totalRotation));

            if (source.Icompl != 0 && source.Imag != null)
            {
                transformed.SetImagTransformed(
                    pointIndex,
                    TransformStressComponents(source.Imag[pointIndex], stressOptions, totalRotation));
            }
        }

        // The working copy only collects transformed values. The returned record is rebuilt from
        // GetTransformedData with the source's points, element coordinates and stress options.
        return new Rvstress(
            source.Icompl != 0,
            transformed.GetTransformedData(),
            source.Rdpoints_,
            source.Rdielcor_,
            (Rdstress)source.RdElementResults_);
    }

    /// <summary>
    /// Force counterpart of TransformStressResult with the same per-point rotation, but components
    /// are rotated as force and moment vectors rather than as a tensor.
    /// </summary>
    private static Rvforces TransformForceResult(Rvforces source, double[] superelementRotation)
    {
        Rvforces transformed = new(
            source.Icompl != 0,
            source.GetLfData(),
            source.Rdpoints_,
            source.Rdielcor_,
            (Rdforces)source.RdElementResults_);
        Rdforces forceOptions = (Rdforces)source.RdElementResults_;

        for (int pointIndex = 0; pointIndex < source.Real.Count; pointIndex++)
        {
            double[] totalRotation = MatVecOps.MatrixMultiply(
                3,
                superelementRotation,
                source.Rdpoints_.GetTransformation(pointIndex));

            transformed.SetRealTransformed(
                pointIndex,
                TransformForceComponents(source.Real[pointIndex], forceOptions, totalRotation));

            if (source.Icompl != 0 && source.Imag != null)
            {
                transformed.SetImagTransformed(
                    pointIndex,
                    TransformForceComponents(source.Imag[pointIndex], forceOptions, totalRotation));
            }
        }

        return new Rvforces(
            source.Icompl != 0,
            transformed.GetTransformedData(),
            source.Rdpoints_,
            source.Rdielcor_,
            (Rdforces)source.RdElementResults_);
    }

    /// <summary>
    /// Rotates the listed stress components as a symmetric 3x3 tensor, with the total rotation
    /// applied on both sides. With a 90 degree rotation about z, SX=10, SY=0, TXY=5 become SX=0,
    /// SY=10, TXY=-5.
    /// </summary>
    private static double[] TransformStressComponents(double[] components, Rdstress rdstress, double[] totalRotation)
    {
        double[] sourceTensor = BuildStressTensor(components, rdstress);
        double[] transformedTensor = MatVecOps.MatrixMultiplyPrePostTrans(
            3,
            totalRotation,
            sourceTensor);
        return ExtractStressComponents(transformedTensor, rdstress);
    }

    /// <summary>
    /// Fills a symmetric tensor from whichever components Icomp lists, writing each shear into both
    /// mirror slots. Unlisted components stay zero, so a partial set such as plane stress is
    /// rotated as if the others were zero. Unknown codes are ignored.
    /// </summary>
    private static double[] BuildStressTensor(double[] components, Rdstress rdstress)
    {
        double[] tensor = new double[9];
        for (int i = 0; i < rdstress.Icomp.Length; i++)
        {
            double value = components[i];
            switch (rdstress.Icomp[i])
            {
                case RdstressCompRef.SX: tensor[0] = value; break;
                case RdstressCompRef.SY: tensor[4] = value; break;
                case RdstressCompRef.SZ: tensor[8] = value; break;
                case RdstressCompRef.TXY: tensor[3] = value; tensor[1] = value; break;
                case RdstressCompRef.TXZ: tensor[6] = value; tensor[2] = value; break;
                case RdstressCompRef.TYZ: tensor[7] = value; tensor[5] = value; break;
            }
        }

        return tensor;
    }

    /// <summary>
    /// Reads back only the components Icomp lists, in the same order, so the output has one entry
    /// per Icomp code. Shears come from the lower triangle, which matches the upper one after the
    /// symmetric transform. Codes with no tensor slot yield 0.
    /// </summary>
    private static double[] ExtractStressComponents(double[] tensor, Rdstress rdstress)
    {
        double[] components = new double[rdstress.Icomp.Length];
        for (int i = 0; i < rdstress.Icomp.Length; i++)
        {
            components[i] = rdstress.Icomp[i] switch
            {
                RdstressCompRef.SX => tensor[0],
                RdstressCompRef.SY => tensor[4],
                RdstressCompRef.SZ => tensor[8],
                RdstressCompRef.TXY => tensor[3],
                RdstressCompRef.TXZ => tensor[6],
                RdstressCompRef.TYZ => tensor[7],
                _ => 0
            };
        }

        return components;
    }

    /// <summary>
    /// Forces and moments are gathered into two 3-vectors, along with their positions in the
    /// record. Missing components count as zero in the rotation, and their rotated values are
    /// written nowhere, while components of other kinds keep their values. For example, with Icomp
    /// [FX, FY, MZ], the vector (FX, FY, 0) is rotated and only its first two results are stored.
    /// Likewise (0, 0, MZ) is rotated and only the z result is kept.
    /// </summary>
    private static double[] TransformForceComponents(double[] components, Rdforces rdforces, double[] totalRotation)
    {
        double[] transformed = (double[])components.Clone();
        double[] forces = new double[3];
        double[] moments = new double[3];
        int[] forceIndex = [-1, -1, -1];
        int[] momentIndex = [-1, -1, -1];

        // The loop stops at the shorter of Icomp and components, so a short components array
        // leaves later codes unread.
        for (int i = 0; i < rdforces.Icomp.Length && i < components.Length; i++)
        {
            switch (rdforces.Icomp[i])
            {
                case RdforcesCompRef.FX: forces[0] = components[i]; forceIndex[0] = i; break;
                case RdforcesCompRef.FY: forces[1] = components[i]; forceIndex[1] = i; break;
                case RdforcesCompRef.FZ: forces[2] = components[i]; forceIndex[2] = i; break;
                case RdforcesCompRef.MX: moments[0] = components[i]; momentIndex[0] = i; break;
                case RdforcesCompRef.MY: moments[1] = components[i]; momentIndex[1] = i; break;
                case RdforcesCompRef.MZ: moments[2] = components[i]; momentIndex[2] = i; break;
            }
        }

        ApplyVectorTransform(transformed, forces, forceIndex, totalRotation);
        ApplyVectorTransform(transformed, moments, momentIndex, totalRotation);
        return transformed;
    }

    private static void ApplyVectorTransform(
        double[] output,
        double[] values,
        int[] indices,
        double[] rotation)
    {
        // Nothing is rotated or written when the record holds none of the three components.
        if (indices[0] < 0 && indices[1] < 0 && indices[2] < 0)
        {
            return;
        }

        double[] transformed = MatVecOps.MatrixVectorMultiply(3, rotation, values, 0);
        for (int i = 0; i < 3; i++)
        {
            if (indices[i] >= 0)
            {
                output[indices[i]] = transformed[i];
            }
        }
    }

    /// <summary>
    /// A 4x4 matrix, or any array of 16 or more values, yields its upper-left 3x3 block, dropping
    /// the translation part, while a 3x3 matrix is copied. Indices 0, 1, 2, 4, 5, 6, 8, 9, 10 form
    /// that block in both row- and column-major storage. Any other length, such as 12, throws
    /// ArgumentException.
    /// </summary>
    private static double[] GetSuperelementRotation(double[] composedTransformation)
    {
        if (composedTransformation == null)
        {
            throw new ArgumentNullException(nameof(composedTransformation));
        }

        if (composedTransformation.Length >= 16)
        {
            return
            [
                composedTransformation[0], composedTransformation[1], composedTransformation[2],
                composedTransformation[4], composedTransformation[5], composedTransformation[6],
                composedTransformation[8], composedTransformation[9], composedTransformation[10]
            ];
        }

        if (composedTransformation.Length == 9)
        {
            return (double[])composedTransformation.Clone();
        }

        throw new ArgumentException(
            "Expected a 3x3 or 4x4 transformation matrix, got " +
            composedTransformation.Length.ToString(CultureInfo.InvariantCulture) + " values.",
            nameof(composedTransformation));
    }

    /// <summary>
    /// Used when a node has no node-local coordinate system.
    /// </summary>
    private static double[] Identity3x3() => [1, 0, 0, 0, 1, 0, 0, 0, 1];
}
