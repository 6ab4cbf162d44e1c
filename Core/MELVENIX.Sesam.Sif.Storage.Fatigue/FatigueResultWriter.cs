/*
 * Writes fatigue check point data to a SIF stream. The constructor writes IDENT and creates the
 * PDFATPRP, PDSTRESS, PVFATDAM, TDPVFATD and PVSTRESS tables, and each Store method then packs a
 * flat double array and writes it. PVFATDAM records are built over several calls:
 * DefineFatigueCheckPoint keeps a NaN-filled template per check point, AddCheckPointResults fills
 * one sector/angle slot of a per-result-case copy, and FinalizeFatigueCheckPointResults writes
 * that copy once no NaN remains. Two dictionaries hold this pending state, so the calls must come
 * in that order.
 */
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public class FatigueResultWriter : IFatigueResultWriter
{
    private readonly ISifDataWriter _fileAdapter;

    /// <summary>
    /// Each flag is the negation of CoreDefinitions.IsLengthFirstDataType for its table and is
    /// passed with every Write of that table.
    /// </summary>
    private readonly bool _pdstressShiftRight = !CoreDefinitions.IsLengthFirstDataType("PDSTRESS");
    private readonly bool _pvfatdamShiftRight = !CoreDefinitions.IsLengthFirstDataType("PVFATDAM");
    private readonly bool _pvstressShiftRight = !CoreDefinitions.IsLengthFirstDataType("PVSTRESS");
    private readonly bool _pdfatprpShiftRight = !CoreDefinitions.IsLengthFirstDataType("PDFATPRP");

    // map element id -> definition
    private readonly SortedDictionary<int, List<double>> _checkPointDefinitions;

    // map (result case, element id) -> definition
    private readonly SortedDictionary<(int, int), List<double>> _unfinishedCheckPoints;

    /// <summary>
    /// WriteIdent runs before SetResultDimensions, so IDENT is written before any result table is
    /// created; nCheckPoints and nResultCases only size the tables.
    /// </summary>
    public FatigueResultWriter(Stream stream, int nCheckPoints, int nResultCases)
    {
        _fileAdapter = SifFileWriterAdapterFactory.Create(stream); // Create writer

        WriteIdent();
        SetResultDimensions(nCheckPoints, nResultCases);
        _checkPointDefinitions = [];
        _unfinishedCheckPoints = [];
    }

    /// <summary>
    /// Writes one PDFATPRP record at once: an 8-value header, then id and x, y, z per result point,
    /// 9 values per transformation, the WNL flag, and x, y, z per WNL point when the flag is set.
    /// </summary>
    public void StoreFatigueCheckPointProperties(int checkPointId, int checkPointType, int snCurveId,
        int stressStateType, List<(int, Point)> resultPointCoordinates, List<double[]> transformationsColumnOrder,
        bool wnlOption, List<Point> wnlAtResultPoints)
    {
        // For 2 result points, 1 transformation and wnlOption true, this gives 8 + 8 + 9 + 1 + 6 =
        // 32 values, and element 0 holds 32.
        var variables = 8 + resultPointCoordinates.Count * 4 + 9 * transformationsColumnOrder.Count + 1 +
                        (wnlOption ? 3 * resultPointCoordinates.Count : 0);
        var sifPdfatprpData = new double[variables];
        sifPdfatprpData[0] = variables;
        sifPdfatprpData[1] = checkPointId;
        sifPdfatprpData[2] = checkPointType;
        sifPdfatprpData[3] = 1;
        sifPdfatprpData[4] = resultPointCoordinates.Count;
        sifPdfatprpData[5] = transformationsColumnOrder.Count;
        sifPdfatprpData[6] = stressStateType;
        sifPdfatprpData[7] = snCurveId;
        var ix = 8;
        foreach (var (resultPointId, point) in resultPointCoordinates)
        {
            sifPdfatprpData[ix] = resultPointId;
            sifPdfatprpData[ix + 1] = point.X;
            sifPdfatprpData[ix + 2] = point.Y;
            sifPdfatprpData[ix + 3] = point.Z;
            ix += 4;
        }

        foreach (var cs in transformationsColumnOrder)
        {
            cs.CopyTo(sifPdfatprpData, ix);
            ix += 9;
        }

        sifPdfatprpData[ix] = wnlOption ? 1 : 0;
        ix++;
        // WNL space was reserved as 3 values per result point, so wnlAtResultPoints must hold one
        // point per result point; with wnlOption false it is not read.
        if (wnlOption)
            foreach (var wnl in wnlAtResultPoints)
            {
                wnl.Xyz.CopyTo(sifPdfatprpData, ix);
                ix += 3;
            }

        _fileAdapter.Write("PDFATPRP", sifPdfatprpData, _pdfatprpShiftRight);
    }

    /// <summary>
    /// Writes one PDSTRESS record: count, check point, stress state type, number of components,
    /// then the components themselves; 3 components give 4 + 3 = 7 values.
    /// </summary>
    public void StoreStressComponentDefinition(int checkPointId, int stressStateType, List<int> resultComponents)
    {
        var variables = 4 + resultComponents.Count;
        var pdstressData = new double[variables];
        pdstressData[0] = variables;
        pdstressData[1] = checkPointId;
        pdstressData[2] = stressStateType;
        pdstressData[3] = resultComponents.Count;

        for (var i = 0; i < resultComponents.Count; i++) pdstressData[4 + i] = resultComponents[i];

        _fileAdapter.Write("PDSTRESS", pdstressData, _pdstressShiftRight);
    }

    /// <summary>
    /// Writes a complete PVFATDAM record in one call. It defines a single sector from 0 to 0 with
    /// one angle, fills sector 0, angle 0 with angle 0, and finalizes, replacing any earlier
    /// definition for checkPointId. With 2 results the record holds 8 + 3 + 1 + 2 * 3 = 18 values.
    /// </summary>
    public void StoreFatigueCheckPointResults(int resultCase, int checkPointId, int sesamEntityNumber,
        int fatigueCheckPointSide, double timeSeriesLength, List<IResultPointDamageResult> results)
    {
        // define check point
        (double, double) limits = (0, 0);
        DefineFatigueCheckPoint(checkPointId, [limits], [1],
            sesamEntityNumber, fatigueCheckPointSide,
            results.Count, timeSeriesLength);
        // add results
        AddCheckPointResults(resultCase, checkPointId, 0, 0, 0, results);
        // finalize and write to file
        FinalizeFatigueCheckPointResults(resultCase, checkPointId);
    }

    /// <summary>
    /// The name goes to TDPVFATD only after PVFATDAM is written, so if finalizing throws, no name
    /// is written.
    /// </summary>
    public void StoreFatigueCheckPointResults(int resultCase, int checkPointId, string checkPointName,
        int sesamEntityNumber, int fatigueCheckPointSide, double timeSeriesLength,
        List<IResultPointDamageResult> results)
    {
        // store result
        StoreFatigueCheckPointResults(resultCase, checkPointId, sesamEntityNumber, fatigueCheckPointSide,
            timeSeriesLength, results);
        _fileAdapter.WriteText("TDPVFATD", checkPointId, [checkPointName]);
    }

    /// <summary>
    /// Builds a template filled with NaN placeholders. For each sector it holds 3 values, and for
    /// each angle 1 angle value plus 3 values per result point. Element 0 keeps the running count
    /// of values. For example, 1 sector with 2 angles and 3 points gives 8+3+2*(1+9) = 31. A
    /// duplicate checkPointId replaces the earlier definition.
    /// </summary>
    public void DefineFatigueCheckPoint(int checkPointId, List<(double, double)> sectorsFromToAngle,
        List<int> numberOfCandidateAnglesInSectors, int sesamEntityNumber, int fatigueCheckPointSide,
        int numberOfResultPoints, double timeSeriesLength)
    {
        // define check point data
        List<double> sectionData =
        [
            8, // preliminary number of variables
            double.NaN, // result case placeholder
            checkPointId,
            sesamEntityNumber,
            fatigueCheckPointSide,
            timeSeriesLength,
            numberOfResultPoints,
            sectorsFromToAngle.Count
        ];

        // numberOfCandidateAnglesInSectors needs an entry for each sector. The first value stored
        // per sector is its angle count, which AddCheckPointResults reads back to walk this
        // layout.
        for (var i = 0; i < sectorsFromToAngle.Count; i++)
        {
            sectionData.Add(numberOfCandidateAnglesInSectors[i]);
            sectionData.Add(sectorsFromToAngle[i].Item1);
            sectionData.Add(sectorsFromToAngle[i].Item2);
            sectionData[0] += 3;
            // add placeholders for angle and result values
            for (var j = 0; j < numberOfCandidateAnglesInSectors[i]; j++)
            {
                // NaN marks an unfilled slot, and FinalizeFatigueCheckPointResults refuses to
                // write while any remains.
                sectionData.Add(double.NaN);
                sectionData[0] += 1; // nAngles
                for (var k = 0; k < numberOfResultPoints; k++)
                {
                    sectionData.Add(double.NaN);
                    sectionData.Add(double.NaN);
                    sectionData.Add(double.NaN);
                    sectionData[0] += 3; // resultPointId + damage + nCycles
                }
            }
        }

        // add definition
        _checkPointDefinitions[checkPointId] = sectionData;
    }

    /// <summary>
    /// Unlike the results overload, this overload writes the name to TDPVFATD at once, before any
    /// results exist.
    /// </summary>
    public void DefineFatigueCheckPoint(int checkPointId, string checkPointName, List<(double, double)> sectorsFromToAngle,
        List<int> numberOfCandidateAnglesInSectors, int sesamEntityNumber, int fatigueCheckPointSide,
        int numberOfResultPoints, double timeSeriesLength)
    {
        DefineFatigueCheckPoint(checkPointId, sectorsFromToAngle, numberOfCandidateAnglesInSectors,
            sesamEntityNumber, fatigueCheckPointSide, numberOfResultPoints, timeSeriesLength);
        _fileAdapter.WriteText("TDPVFATD", checkPointId, [checkPointName]);
        // done
    }

    /// <summary>
    /// Fills one sector/angle slot for one result case. The first call for a (resultCase,
    /// checkPointId) pair copies the definition, so the template stays reusable for other result
    /// cases, and later calls update that copy. An undefined checkPointId is silently ignored.
    /// Indices that match no slot leave the data unchanged but still store the result case.
    /// </summary>
    public void AddCheckPointResults(int resultCase, int checkPointId, int sectorIndex, int angleIndex,
        double angle, List<IResultPointDamageResult> results)
    {
        if (!_unfinishedCheckPoints.TryGetValue((resultCase, checkPointId), out var sectionData))
        {
            if (!_checkPointDefinitions.TryGetValue(checkPointId, out sectionData))
                return;
            sectionData = new List<double>(sectionData);
        } // check points with results

        var nResultPoints = (int)sectionData[6];
        var nSectors = sectionData[7];
        var ix = 8;
        var iSector = 0;
        // The walk mirrors DefineFatigueCheckPoint: each sector reads its angle count at ix and
        // skips its 3 values, and each angle spans 1 + 3 * nResultPoints values. With sector 0
        // holding 2 angles and 3 points, sector 1's count sits at 8 + 3 + 2 * 10 = 31, and its
        // angle 0 slot sits at 34.
        for (var i = 0; i < nSectors; i++)
        {
            var nAngles = sectionData[ix];
            ix += 3;
            var iAngle = 0;
            for (var j = 0; j < nAngles; j++)
            {
                if (iSector == sectorIndex && iAngle == angleIndex)
                {
                    sectionData[ix++] = angle;
                    // Fewer results than nResultPoints leave NaN in the slot, which finalizing
                    // then rejects.
                    foreach (var damageResult in results)
                    {
                        sectionData[ix++] = damageResult.ResultPointNumber;
                        sectionData[ix++] = damageResult.Damage;
                        sectionData[ix++] = damageResult.NumberOfCycles;
                    }
                }
                else
                {
                    ix += 1 + nResultPoints * 3;
                }

                iAngle++;
            }

            iSector++;
        }

        // update result case
        sectionData[1] = resultCase;
        // The result case placeholder was just filled, and the record stays pending under this key
        // until it is finalized.
        _unfinishedCheckPoints[(resultCase, checkPointId)] = sectionData;
    }

    /// <summary>
    /// A pair with no pending record is a no-op. A record that still holds any NaN throws and stays
    /// pending, so its slots can still be filled and finalizing retried. Once written, the entry is
    /// removed.
    /// </summary>
    public void FinalizeFatigueCheckPointResults(int resultCase, int checkPointId)
    {
        if (_unfinishedCheckPoints.TryGetValue((resultCase, checkPointId), out var sectionData))
        {
            foreach (var value in sectionData)
                if (double.IsNaN(value))
                    throw new Exception(
                        "FatigueResultWriter.FinalizeFatigueCheckPointResults - The card data is not yet complete or invalid data has been added to it.");
            // all result points are specified
            _fileAdapter.Write("PVFATDAM", [.. sectionData], _pvfatdamShiftRight); // store completed check point
            _unfinishedCheckPoints.Remove((resultCase, checkPointId));
        }
    }

    public void StorePrincipalStressResults(int resultCase, int checkPointId, double time,
        List<IResultPointStressResult> results)
    {
        List<(int, double[])> stressResults = [];
        List<Point> directions = [];

        foreach (var result in results)
        {
            // Cloning gives Pvstress its own arrays, so later changes to a result's StressesReal
            // do not reach the record.
            stressResults.Add((result.ResultPointId, (double[])result.StressesReal.Clone()));
            // A direction equal to default(Point) counts as absent, so directions may have fewer
            // entries than stressResults.
            if (!result.PrincipalStressDirection.Equals(default(Point)))
                directions.Add(new Point(result.ResultPointId, result.PrincipalStressDirection.Xyz));
        }

        Pvstress pvstress = new(resultCase, checkPointId, time, stressResults, directions);

        _fileAdapter.Write("PVSTRESS", pvstress.GetSifDataArray(), _pvstressShiftRight);
    }

    public void Dispose()
    {
        _fileAdapter.Close();
    }

    #region Support methods

    private void WriteIdent()
    {
        long[] dtDims = [-1, -1, -1];
        _fileAdapter.CreateTab("IDENT   ", dtDims, 1);
        var idents = new double[3] { 1, 1, 3 };
        _fileAdapter.Write("IDENT   ", idents, !CoreDefinitions.IsLengthFirstDataType("IDENT   "));
    }

    /// <summary>
    /// Sizes each table before any record is written to it. PVFATDAM and PVSTRESS are keyed by
    /// result case then check point, so 10 check points and 4 result cases allow 40 records each.
    /// </summary>
    private void SetResultDimensions(int nHotSpots, int nResultCases)
    {
        // note that the hotspots are repeated in these dt
        _fileAdapter.CreateTab("PDFATPRP", [nHotSpots, -1, -1], nHotSpots);
        _fileAdapter.CreateTab("PDSTRESS", [nHotSpots, -1, -1], nHotSpots);
        _fileAdapter.CreateTab("PVFATDAM", [nResultCases, nHotSpots, -1], nHotSpots * nResultCases);
        _fileAdapter.CreateTab("TDPVFATD", [nHotSpots, -1, -1], nHotSpots);
        _fileAdapter.CreateTab("PVSTRESS", [nResultCases, nHotSpots, -1], nHotSpots * nResultCases);
        // done
    }

    #endregion
}
