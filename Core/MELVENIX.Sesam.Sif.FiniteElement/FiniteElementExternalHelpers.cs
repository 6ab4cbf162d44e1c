using System;
using System.Collections.Generic;
using System.Globalization;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This static class contains methods for reading finite element results
/// </summary>
/// <remarks>In all cases the returned SIF data are in the raw double[] input data format to the card constructor.</remarks>
public static class FiniteElementExternalHelpers
{
    /// <summary>
    /// Passed as a key slot to mean that slot does not narrow the card search; every third key slot
    /// in this file gets this value.
    /// </summary>
    private const long KeyNotUsed = -1;

    /// <summary>
    /// This method provides nodal displacements for a given list of graph nodes and a given result case
    /// </summary>
    /// <param name="ires">required result case</param>
    /// <param name="elementNodes">List of SESAM topology graph nodes</param>
    /// <param name="sifDataReader">Sif data reader from SESAM output sif file</param>
    /// <returns>List of node result data with data displacement</returns>
    /// <exception cref="System.ApplicationException">Raised in case of errors in Sif data</exception>
    public static List<INodeDisplacement> GetNodalDisplacements(int ires, List<Point> elementNodes, ISifDataReader sifDataReader)
    {
        // Points that are not nodes are skipped, so the returned list can be shorter than
        // elementNodes and an empty input gives an empty list.
        var nodeDisplacementDataList = new List<INodeDisplacement>();
        foreach (var item in elementNodes)
        {
            if (item.Type == Point.PointType.Node)
            {
                // The key is result case, node id and zero; exactly one matching card is required
                // per node.
                var nnfCards = sifDataReader.ReadData("RVNODDIS", [ires, item.Id, 0]);
                if (nnfCards.Count == 1)
                {
                    var displacementData = new Rvnoddis(false, nnfCards[0].Data);
                    var nodeDisplacement = NodeResultFactory.CreateDisplacement(SifIndexFactory.Create(ires, item.Id),
                        displacementData.Real);
                    nodeDisplacementDataList.Add(nodeDisplacement);
                }
                else
                {
                    // Zero or several matching cards stop the whole call, so a single bad node
                    // discards displacements already collected for the others.
                    throw new ApplicationException("FiniteElementHelpers.GetNodalDisplacements - " +
                                                   $"Ambiguous or No Rvnoddis for result case = {ires.ToString(CultureInfo.InvariantCulture)}, node number = {item.Id.ToString(CultureInfo.InvariantCulture)}");
                }
            }
        }
        return nodeDisplacementDataList;
    }

    /// <summary>
    /// This method provides sif-data for a given element and result case from the output sif file with results
    /// </summary>
    /// <remarks>
    /// Operates with Rvstress, Rdstress, Rdpoints and Rdielcor
    /// </remarks>
    /// <param name="elementNumber">The element number</param>
    /// <param name="resultCaseId">Result case number</param>
    /// <param name="sifDataReader">Sif data reader from SESAM output sif file</param>
    /// <returns>Input data to the Rdpoints and Rdielcor card constructor</returns>
    /// <exception cref="System.ApplicationException">Raised in case of errors in Sif data</exception>
    public static IElementStressResultSpecification GetFiniteElementResultSpecification(int elementNumber,
        int resultCaseId, ISifDataReader sifDataReader)
    {
        //  Get Rvstress, a stress result specification, for a given element and given result case (super element)
        var cardCollection = sifDataReader.ReadData("RVSTRESS", [resultCaseId, elementNumber, -1]);
        // Each card lookup in this method must match exactly one card; zero and several matches
        // raise the same exception.
        if (cardCollection.Count != 1)
        {
            throw new ApplicationException("FiniteElementExternalHelpers.GetFiniteElementResultSpecification - " +
                                           $"Ambiguous or No Rvstress for result case = {resultCaseId.ToString(CultureInfo.InvariantCulture)}, element number = {elementNumber.ToString(CultureInfo.InvariantCulture)}");
        }
        // Irpalt and Irstrs on this card are the keys used by the next two lookups, so it must be
        // parsed first.
        var rvstress = new Rvstress(cardCollection[0].Data);

        // Get Rdpoints and Rdstress, the result point definition and stress definition card for a given element and result case (super element)
        var irpalt = rvstress.Irpalt; var irstrs = rvstress.Irstrs;
        // The Rdpoints lookup is keyed by both Irpalt and the element number, while Rdstress and
        // Rdielcor are keyed only by their own reference.
        cardCollection = sifDataReader.ReadData("RDPOINTS", [irpalt, elementNumber, -1]);
        if (cardCollection.Count != 1)
        {
            throw new ApplicationException("FiniteElementExternalHelpers.GetFiniteElementResultSpecification - " +
                                           $"Ambiguous or No Rdpoints for result case = {resultCaseId.ToString(CultureInfo.InvariantCulture)}, element number = {elementNumber.ToString(CultureInfo.InvariantCulture)}");
        }
        var cardCollectionRdstress = sifDataReader.ReadData("RDSTRESS", [irstrs, -1, -1]);
        if (cardCollectionRdstress.Count != 1)
        {
            throw new ApplicationException("FiniteElementExternalHelpers.GetFiniteElementResultSpecification - " +
                                           $"Ambiguous or No Rdstress for result case = {resultCaseId.ToString(CultureInfo.InvariantCulture)}, element number = {elementNumber.ToString(CultureInfo.InvariantCulture)}");
        }

        // Icoref on Rdpoints is the key of the Rdielcor card, so Rdpoints must be parsed before
        // that lookup.
        var rdpoints = new Rdpoints(cardCollection[0].Data);

        // Get Rdielcor, the element type-dependent result point coordinates card for a given element and result case (super element)
        var icoref = rdpoints.Icoref;

        var cardCollectionRdielcor = sifDataReader.ReadData("RDIELCOR", [icoref, -1, -1]);
        if (cardCollectionRdielcor.Count != 1)
        {
            throw new ApplicationException("FiniteElementExternalHelpers.GetFiniteElementResultSpecification - " +
                                           $"Ambiguous or No Rdielcor for result case = {resultCaseId.ToString(CultureInfo.InvariantCulture)}, element number = {elementNumber.ToString(CultureInfo.InvariantCulture)}");
        }
        // The raw arrays are passed on rather than the parsed cards; the specification parses them
        // again itself.
        return FiniteElementResultSpecificationFactory.Create(cardCollection[0].Data, cardCollectionRdielcor[0].Data, cardCollectionRdstress[0].Data);
    }

    /// <summary>
    /// This method provides sif-data for a given element and result case from the output sif file with results
    /// </summary>
    /// <remarks>
    /// Operates with Rvstress, Rdstress, Rdpoints and Rdielcor
    /// </remarks>
    /// <param name="elementNumber">The element number</param>
    /// <param name="resultCaseId">Result case number</param>
    /// <param name="complex">The flag if the data in the SIF files are complex</param>
    /// <param name="sifDataReader">Sif data reader from SESAM output sif file</param>
    /// <returns>Input data to the Rvstress card constructor</returns>
    /// <exception cref="System.ApplicationException">Raised in case of errors in Sif data</exception>
    public static Rvstress GetFiniteElementStressesComplete(int elementNumber, int resultCaseId, bool complex,
        ISifDataReader sifDataReader)
    {
        //  Get Rvstress, a stress result specification, for a given element and given result case (super element)
        var rvStressCards = ReadSingleCard(
            sifDataReader,
            "RVSTRESS",
            resultCaseId,
            elementNumber,
            "Rvstress");
        // Irpalt and Irstrs from this card key the later lookups, so it is parsed before them.
        var rvStress = new Rvstress(rvStressCards[0].Data);

        // Result point and coordinate cards are shared with the forces path through this helper.
        var (rdPoints, rdIelcor) = ReadResultPointDefinition(
            sifDataReader,
            rvStress.Irpalt,
            elementNumber,
            resultCaseId);
        // Rdstress is found by Irstrs alone; passing resultCaseId and elementNumber keeps the
        // error message about the element rather than about the card key.
        var rdStressCards = ReadSingleCard(
            sifDataReader,
            "RDSTRESS",
            rvStress.Irstrs,
            KeyNotUsed,
            "Rdstress",
            resultCaseId,
            elementNumber);
        var rdStress = new Rdstress(rdStressCards[0].Data);

        // The first Rvstress only supplies lookup keys; this second one combines the raw values
        // with the definition cards and the complex flag.
        return new Rvstress(complex, rvStressCards[0].Data, rdPoints, rdIelcor, rdStress);
    }

    /// <summary>
    /// This method provides sif-data for a given element and result case from the output sif file with results
    /// </summary>
    /// <remarks>
    /// Operates with Rdforces, Rvforces, Rdpoints and Rdielcor
    /// </remarks>
    /// <param name="elementNumber">The element number</param>
    /// <param name="resultCaseId">Result case number</param>
    /// <param name="complex">The flag if the data in the SIF files are complex</param>
    /// <param name="sifDataReader">Sif data reader from SESAM output sif file</param>
    /// <returns>Input data to the Rdforces card constructor</returns>
    /// <exception cref="System.ApplicationException">Raised in case of errors in Sif data</exception>
    public static Rvforces GetFiniteElementForcesComplete(int elementNumber, int resultCaseId, bool complex,
        ISifDataReader sifDataReader)
    {
        //  Get Rvforces, a stress result specification, for a given element and given result case (super element)
        var rvForcesCards = ReadSingleCard(
            sifDataReader,
            "RVFORCES",
            resultCaseId,
            elementNumber,
            "Rvforces");
        // Irpalt and Irforc from this card key the later lookups.
        var rvForces = new Rvforces(rvForcesCards[0].Data);

        var (rdPoints, rdIelcor) = ReadResultPointDefinition(
            sifDataReader,
            rvForces.Irpalt,
            elementNumber,
            resultCaseId);
        var rdForcesCards = ReadSingleCard(
            sifDataReader,
            "RDFORCES",
            rvForces.Irforc,
            KeyNotUsed,
            "Rdforces",
            resultCaseId,
            elementNumber);
        // Unlike the other cards, Rdforces is built empty and then filled through Initialize.
        var rdForces = new Rdforces();
        rdForces.Initialize(rdForcesCards[0].Data);

        // The returned Rvforces combines the raw values with the definition cards and the complex
        // flag.
        return new Rvforces(complex, rvForcesCards[0].Data, rdPoints, rdIelcor, rdForces);
    }

    /// <summary>
    /// Reads Rdpoints for the element and then the Rdielcor it references. Order matters because
    /// Rdielcor's key comes from Rdpoints.Icoref.
    /// </summary>
    private static (Rdpoints rdpoints, Rdielcor rdielcor) ReadResultPointDefinition(
        ISifDataReader sifDataReader,
        int irpalt,
        int elementNumber,
        int resultCaseId)
    {
        var rdPointsCards = ReadSingleCard(
            sifDataReader,
            "RDPOINTS",
            irpalt,
            elementNumber,
            "Rdpoints",
            resultCaseId,
            elementNumber);
        var rdPoints = new Rdpoints(rdPointsCards[0].Data);
        var rdIelcorCards = ReadSingleCard(
            sifDataReader,
            "RDIELCOR",
            rdPoints.Icoref,
            KeyNotUsed,
            "Rdielcor",
            resultCaseId,
            elementNumber);
        var rdIelcor = new Rdielcor(rdIelcorCards[0].Data);

        return (rdPoints, rdIelcor);
    }

    /// <summary>
    /// Reads a card that must occur exactly once under the given keys and returns the one-element
    /// list, or throws. The optional ids only make the error message clearer.
    /// </summary>
    private static List<ISifData> ReadSingleCard(
        ISifDataReader reader,
        string cardName,
        long key1,
        long key2,
        string cardLabel,
        int? resultCaseId = null,
        int? elementNumber = null)
    {
        // The third key slot is always KeyNotUsed here.
        var cards = reader.ReadData(cardName, [key1, key2, KeyNotUsed]);
        if (cards.Count != 1)
        {
            // Without explicit ids the message falls back to the raw keys cast to int, which can
            // then be a card reference rather than a case or element number.
            var caseId = resultCaseId ?? (int)key1;
            var element = elementNumber ?? (int)key2;

            throw new ApplicationException(
                $"FiniteElementExternalHelpers - Ambiguous or No {cardLabel} for result case = {caseId.ToString(CultureInfo.InvariantCulture)}, element number = {element.ToString(CultureInfo.InvariantCulture)}");
        }

        return cards;
    }
}
