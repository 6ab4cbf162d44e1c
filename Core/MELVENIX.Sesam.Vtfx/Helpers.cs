/*
 * Extension helpers for reading SIF tables and for mapping model codes to VTFx enum values.
 * `ReadAllCards` pages through a whole table, `ReadData` and `ReadText` wrap the reader's array
 * overloads for a single call site, and the two mapping methods translate element type codes and
 * case types.
 */
using ElementType = Ceetron.CeetronEnvision.VTFx.ElementBlock.ElementType;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Vtfx;
using MELVENIX.Sesam.Vtfx.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Vtfx;

public static class Helpers
{
    public static List<ISifData> ReadAllCards(this ISifDataReader model, string name)
    {
        // Resets the table's read position, so each call returns the table from its start and not
        // from where an earlier read stopped.
        model.SetFirstTimeReadAll(name);
        List<ISifData> all = new List<ISifData>();
        List<ISifData> res;
        bool b;
        do
        {
            // Reads in batches of 10000 cards; each batch, including the one flagged as the end,
            // is appended before the flag is checked.
            res = model.ReadAll(name, 10000, out b);
            all.AddRange(res);
        } while (!b);
        return all;
    }
    /// <summary>Reads the cards of the named table at the given indices.</summary>
    public static List<ISifData> ReadData(this ISifDataReader model, string name, params long[] id) => model.ReadData(name, id);

    /// <summary>Reads the text of the named table at the given index.</summary>
    public static bool ReadText(this ISifDataReader model, string name, long id, out string text) => model.ReadText(name, [id], out text);

    /// <summary>
    /// Several source codes share one VTFx shape, e.g. codes 9, 24, 60 and 64 all become a
    /// four-node quad.
    /// </summary>
    public static ElementType GetVtfxElementType(this int elementType)
    {
        switch (elementType)
        {
            case 23:
                return ElementType.ET_LINE_3;
            case 10:
            case 15:
                return ElementType.ET_LINE;
            case 3:
            case 25:
            case 59:
            case 63:
                return ElementType.ET_TRI;
            case 9:
            case 24:
            case 60:
            case 64:
                return ElementType.ET_QUAD;
            case 8:
            case 28:
                return ElementType.ET_QUAD_8;
            case 6:
            case 26:
                return ElementType.ET_TRI_6;
            case 21:
                return ElementType.ET_BRICK;
            case 20:
                return ElementType.ET_BRICK_20;
            case 30:
                return ElementType.ET_PENTA_15;
            case 31:
                return ElementType.ET_TET_10;
            case 32:
                return ElementType.ET_PENTA;
            case 33:
                return ElementType.ET_TET;
            // Codes not listed give `ET_NOT_DEFINED` instead of an exception, so the caller must
            // handle that value.
            default:
                return ElementType.ET_NOT_DEFINED;
        }
    }

    internal static Ceetron.CeetronEnvision.VTFx.StateInfoBlock.ReferenceValueType GetReferenceValueType(this CaseType type)
    {
        switch (type)
        {
            case CaseType.Other:
            case CaseType.MeshOnly:
                return Ceetron.CeetronEnvision.VTFx.StateInfoBlock.ReferenceValueType.VALUE_ORDINAL_BASED;
            default:
                // Both `Other` and `MeshOnly` are accepted above, even though the message names
                // only `Other`; any other case type throws.
                throw new System.Exception("Only CaseType.Other is supported.");
        }
    }
}
