/*
 * Reads result records from SIF data through ISifDataReader. It fetches result-case references via
 * the table of contents, combined-case definitions, result names and per-node displacements. The
 * case and record lookups return an empty sequence or a default value when nothing matches.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class SifResultsReader
{
    private readonly ISifDataReader sifDataReader;

    internal SifResultsReader(ISifDataReader sifDataReader)
    {
        this.sifDataReader = sifDataReader;
    }

    internal IEnumerable<Rdresref> GetAllResultCases()
    {
        var toc = sifDataReader.GetToc();
        // A missing RDRESREF entry and a zero count both mean there are no result cases, so
        // ReadAll is not called.
        if (!toc.TryGetValue("RDRESREF", out var resultCases))
        {
            return [];
        }

        if (resultCases.Count == 0)
        {
            return [];
        }

        var data = sifDataReader.ReadAll("RDRESREF", resultCases.Count, out var _);
        // Select is lazy: each enumeration by a caller builds new Rdresref objects, and
        // ResultsWriter enumerates the sequence more than once.
        var resultList = data.Select(p => new Rdresref(p.Data));
        return resultList;
    }

    internal Rdrescmb GetCombinedCase(int ires)
    {
        var result = sifDataReader.ReadData("RDRESCMB", ires).Select(p =>
        {
            var rdrescmb = new Rdrescmb();
            rdrescmb.Initialize(p.Data);
            return rdrescmb;
        }).FirstOrDefault();
        return result;
    }

    internal string GetResultName(int ires)
    {
        sifDataReader.ReadText("TDRESREF", ires, out var resultName);
        return resultName;
    }

    internal Rvnoddis? GetDisplacement(long ires, Gnode gnode, bool isComplexCase)
    {
        // Looked up by result case and node number; the first matching record is used, and no
        // match gives null.
        var displacements = sifDataReader.ReadData("RVNODDIS", ires, gnode.Nodeno)
            .Select(p => new Rvnoddis(isComplexCase, p.Data))
            .FirstOrDefault();
        return displacements;
    }
}
