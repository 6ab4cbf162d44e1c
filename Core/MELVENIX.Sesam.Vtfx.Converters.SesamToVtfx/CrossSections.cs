using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx;

/// <summary>The beam sections of some elements: sections by geometry number, and per element its geometry number, direction and end offsets.</summary>
internal class CrossSections
{
    public IDictionary<int, SectionGeometry> Sections { get; init; }

    public IDictionary<int, int> SectionsPerElements { get; init; }

    public IDictionary<int, Vec> Transformations { get; init; }

    public IDictionary<int, IEnumerable<Vec>> Eccentricities { get; init; }
}
