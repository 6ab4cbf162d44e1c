/*
 * Resolves cross-section geometry, orientation vectors and eccentricity offsets for a set of
 * elements of one type, reading cards through the injected SIF reader. ReadSectionsForElements
 * first reads each element's GELREF1 card, then reads each distinct geometry, transformation and
 * eccentricity number once and maps the results back onto element ids. Number 0 for a
 * transformation or eccentricity gives a zero vector without reading a card. A geometry with no
 * matching supported card gets a null section.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx;

/// <summary>
/// Represents a section reader for reading model data.
/// </summary>
/// <param name="modelReader">The SIF data reader for reading model information.</param>
internal class SectionReader(ISifDataReader modelReader, ILogger logger = null, bool isSifData = false)
{
    private readonly ISifDataReader modelReader = modelReader;
    /// <summary>
    /// Falls back to a NullLogger so warnings can be written without null checks.
    /// </summary>
    private readonly ILogger logger = logger ?? new NullLogger<SectionReader>();
    private readonly bool isSifData = isSifData;

    public CrossSections ReadSectionsForElements(IReadOnlyCollection<int> elementIds, int type)
    {
        var elementsReferences = GetElementsReferences(elementIds, type);
        // Each distinct geometry number is read once; for example, elements 5, 6 and 7 with
        // geometries 2, 2 and 3 read sections 2 and 3 only.
        var crossSections = elementsReferences.Select(e => e.Value.GeometryNo).Distinct().Select(GetSection).ToArray();

        var transformations = GetElementsTransformations(elementsReferences);
        var eccentricities = GetEccentricitiesForElements(elementsReferences);

        return new CrossSections
        {
            Sections = crossSections.ToDictionary(s => s.GeometryNo, s => s.Geometry),
            SectionsPerElements = elementsReferences.ToDictionary(e => e.Key, e => e.Value.GeometryNo),
            Transformations = transformations,
            Eccentricities = eccentricities,
        };
    }

    /// <summary>
    /// Only the first GELREF1 record per id is used, and First throws if an element has none. The
    /// node count derived from type lets Gelref1 parse the record. Only the first geometry and
    /// transformation numbers are kept, but every eccentricity number is. Duplicate ids make
    /// ToDictionary throw.
    /// </summary>
    private IDictionary<int, ElementReferences> GetElementsReferences(IEnumerable<int> elementIds, int type) => elementIds
                        .Select(id => modelReader.ReadData("GELREF1 ", id)
                        .Select(re => new Gelref1(id, Gelmnt1.GetNumberOfNodes(type), re.Data, isSifData))
                        .Select(ref1 => new { Properties = new ElementReferences(ref1.Geono.First(), ref1.Transno.First(), ref1.Eccno), Id = id })
                         .First()).ToDictionary(ref1 => ref1.Id, ref1 => ref1.Properties);

    private IDictionary<int, IEnumerable<Vec>> GetEccentricitiesForElements(IDictionary<int, ElementReferences> elementsReferences)
    {
        // Flattening and deduplicating means each GECCEN card is read only once, however many
        // elements share it.
        var allEccentricities = elementsReferences.SelectMany(er => er.Value.EccentricitiesReferences).Distinct();
        var uniqueEcc = GetEccentricity(allEccentricities);
        // Each element's vectors keep the order of its reference array; for example, [0, 4] gives
        // a zero vector, then the GECCEN 4 offset. Select is lazy, so lookups into uniqueEcc run
        // when the caller enumerates.
        return elementsReferences.ToDictionary(el => el.Key, el => el.Value.EccentricitiesReferences.Select(er => uniqueEcc[er]));
    }

    private Dictionary<int, Vec> GetEccentricity(IEnumerable<int> eccNos)
    {
        return eccNos.ToDictionary(eccNo => eccNo, eccNo =>
        {
            if (eccNo == 0) return new Vec(0f, 0f, 0f);

            var eccentricity = modelReader.ReadData("GECCEN  ", eccNo).Select(ec => new Geccen(ec.Data, isSifData)).First();
            return new Vec((float)eccentricity.Ex, (float)eccentricity.Ey, (float)eccentricity.Ez);
        });
    }

    private IDictionary<int, Vec> GetElementsTransformations(IDictionary<int, ElementReferences> elementsReferences)
    {
        var uniqueTransNumbers = elementsReferences.Select(er => er.Value.TransformationNo).Distinct();
        var uniqueTran = uniqueTransNumbers.ToDictionary(tranNo => tranNo, tranNo =>
        {
            // Transformation number 0 has no GUNIVEC card, so a zero vector is used instead of
            // reading one.
            if (tranNo == 0) return new Vec(0f, 0f, 0f);

            var tran = modelReader.ReadData("GUNIVEC ", tranNo).Select(ec => new Gunivec(ec.Data, isSifData)).First();
            return new Vec((float)tran.UniX, (float)tran.UniY, (float)tran.UniZ);
        });

        return elementsReferences.ToDictionary(el => el.Key, el => uniqueTran[el.Value.TransformationNo]);
    }

    private ElementGeometryData GetSection(int geoNo)
    {
        SectionGeometry? section = null;

        // Card types are tried in this order, and the first one holding a record for geoNo wins;
        // later types are not queried.
        foreach (var (cardName, type) in new[]
        {
                ("GBOX    ", typeof(Gbox)),
                ("GIORH   ", typeof(Giorh)),
                ("GIORHR  ", typeof(Giorhr)),
                ("GLSEC   ", typeof(Glsec)),
                ("GLSECR  ", typeof(Glsecr)),
                ("GPIPE   ", typeof(Gpipe)),
                ("GCHAN   ", typeof(Gchan)),
                ("GCHANR  ", typeof(Gchanr)),
                ("GBARM   ", typeof(Gbarm)),
                ("GUSYI   ", typeof(Gusyi))
        })
        {
            section = modelReader.ReadData(cardName, geoNo)
                       .Select(s =>
                       {
                           // If the created object is not a SectionGeometry, null is returned and
                           // the search moves on to the next card type.
                           if (Activator.CreateInstance(type) is not SectionGeometry instance) return null;
                           instance.Initialize(s.Data);
                           return instance;
                       })
                       .FirstOrDefault();
            if (section is not null) break;
        }

        if (section is not null)
            return new ElementGeometryData(geoNo, section);

        // These card types are recognised but not converted; the first one found is logged and the
        // geometry stays null.
        string[] unsupportedCards = { "GTONP   ", "GDOBO   " };
        foreach (var unsupportedCard in unsupportedCards)
        {
            if (modelReader.ReadData(unsupportedCard, geoNo).FirstOrDefault() is not null)
            {
                logger.LogWarning("Not supported section type: {card}", unsupportedCard);
                break;
            }
        }

        return new ElementGeometryData(geoNo, null);
    }

    private record ElementGeometryData(int GeometryNo, SectionGeometry? Geometry);

    /// <summary>
    /// EccentricitiesReferences holds all eccentricity numbers from GELREF1, including zeros.
    /// </summary>
    private record ElementReferences(int GeometryNo, int TransformationNo, int[] EccentricitiesReferences);
}
