/*
 * Fills a VTF-X cross-section block from SESAM section geometries and exposes per-element arrays
 * for it. The constructor converts each non-null section of a handled geometry type, choosing a
 * profile converter by that type. It adds the result to the block and records which block index
 * each Geono received. The Mappings, Directions and Eccentricities properties rebuild fresh arrays
 * on every read from the shared CrossSections data, and Mappings resolves section ids through the
 * recorded map.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx.Elements.LineElements;

namespace MELVENIX.Sesam.Vtfx.Converters.SesamToVtfx;

internal class SectionWriter
{
    private readonly CrossSectionsBlock crossSectionsBlock;
    private readonly CrossSections crossSections;
    private readonly ElementBlock.ElementType type;
    /// <summary>
    /// Maps a geometry's Geono to its index in the block; it is filled only by the constructor and
    /// read by Mappings.
    /// </summary>
    private IDictionary<int, uint> sesamGeometryTypeToVtfxCrossSectionIndexInBlockMap = new Dictionary<int, uint>();

    public SectionWriter(CrossSectionsBlock crossSectionsBlock, CrossSections crossSections, ElementBlock.ElementType type)
    {
        this.crossSectionsBlock = crossSectionsBlock;
        this.crossSections = crossSections;
        // The map must be filled here, before Mappings is read; the element type assigned next is
        // not used while sections are added.
        this.AddCrossSectionsToBlock(crossSections.Sections.Values.Where(s => s != null));
        this.type = type;
    }

    public Vec3fArr Directions
    {
        get
        {
            // Writes one vector per transformation, in the order the dictionary yields its values.
            var directions = new Vec3fArr(crossSections.Transformations.Count);
            foreach (var direction in crossSections.Transformations.Values)
            {
                directions.Add(new Vec3f(direction.X, direction.Y, direction.Z));
            }

            return directions;
        }
    }

    public Vec3fArr Eccentricities
    {
        get
        {
            // Number of vectors written for each eccentricity entry: 3 for ElementBeam2N, and 2
            // for ElementBeam1N and for any other type.
            var eccentricityCount =
                this.type switch
                {
                    ElementBlock.ElementType.ElementBeam1N => 2,
                    ElementBlock.ElementType.ElementBeam2N => 3,
                    var _ => 2,
                };

            var eccentricities = new Vec3fArr(crossSections.Eccentricities.Count * eccentricityCount);
            foreach (var eccentricity in crossSections.Eccentricities)
            {
                // An entry that already holds exactly that many vectors is copied through.
                // Otherwise its first vector is repeated; for example, one vector (0, 0.1, 0) on
                // an ElementBeam2N becomes three equal vectors. An empty entry reaches First(),
                // which throws.
                if (eccentricityCount == eccentricity.Value.Count())
                {
                    if (this.type == ElementBlock.ElementType.ElementBeam2N)
                    {
                        // Special convert case for beam 3: eccentricity end i/j/m -> PlacementOffset1/Placementoffset3/Placementoffset2
                        var eccent = eccentricity.Value.ToArray();
                        eccentricities.Add(new Vec3f(eccent[0].X, eccent[0].Y, eccent[0].Z));
                        eccentricities.Add(new Vec3f(eccent[2].X, eccent[2].Y, eccent[2].Z));
                        eccentricities.Add(new Vec3f(eccent[1].X, eccent[1].Y, eccent[1].Z));
                    }
                    else
                    {
                        foreach (var eccent in eccentricity.Value)
                        {
                            eccentricities.Add(new Vec3f(eccent.X, eccent.Y, eccent.Z));
                        }
                    }
                }
                else
                {
                    var eccent = eccentricity.Value.First();
                    for (var eccentricityIndex = 0; eccentricityIndex < eccentricityCount; eccentricityIndex++)
                    {
                        eccentricities.Add(new Vec3f(eccent.X, eccent.Y, eccent.Z));
                    }
                }
            }

            return eccentricities;
        }
    }

    public IntArr Mappings
    {
        get
        {
            // Writes one entry per element; a section id with no block index, such as one whose
            // geometry type no converter handles, is written as -1.
            var mappings = new IntArr(crossSections.SectionsPerElements.Count);
            foreach (var sectionPerElement in crossSections.SectionsPerElements)
            {
                if (sesamGeometryTypeToVtfxCrossSectionIndexInBlockMap.TryGetValue(sectionPerElement.Value, out var value))
                {
                    mappings.Add((int)value);
                }
                else
                {
                    mappings.Add(-1);
                }
            }

            return mappings;
        }
    }

    private void AddCrossSectionsToBlock(IEnumerable<SectionGeometry> sections)
    {
        // Indexing starts from the block's current count, so indices stay correct when the block
        // already holds sections; with 3 existing sections, the first one added here gets index 3.
        var sectionIndex = this.crossSectionsBlock.crossSectionCount();
        foreach (var section in sections)
        {
            // The Giorh/Giorhr, Glsec/Glsecr and Gchan/Gchanr pairs each share one converter
            // class. A new converter is created for each section because each converter appends to
            // its own beam.
            switch (section)
            {
                case Gbox gbox:
                    this.AddCrossSection(new GboxBeamProfileConverter(), gbox);
                    break;
                case Giorh giorh:
                    this.AddCrossSection(new GiorhBeamProfileConverter(), giorh);
                    break;
                case Giorhr giorhr:
                    this.AddCrossSection(new GiorhBeamProfileConverter(), giorhr);
                    break;
                case Glsec glsec:
                    this.AddCrossSection(new GlsecBeamProfileConverter(), glsec);
                    break;
                case Glsecr glsecr:
                    this.AddCrossSection(new GlsecBeamProfileConverter(), glsecr);
                    break;
                case Gpipe gpipe:
                    this.AddCrossSection(new GpipeBeamProfileConverter(), gpipe);
                    break;
                case Gchan gchan:
                    this.AddCrossSection(new GchanBeamProfileConverter(), gchan);
                    break;
                case Gchanr gchanr:
                    this.AddCrossSection(new GchanBeamProfileConverter(), gchanr);
                    break;
                case Gbarm gbarm:
                    this.AddCrossSection(new GbarmBeamProfileConverter(), gbarm);
                    break;
                case Gusyi gusyi:
                    this.AddCrossSection(new GusyiBeamProfileConverter(), gusyi);
                    break;
                default:
                    continue;
            }
            // The index is assigned only when a case matched and a section was added to the block,
            // so an unhandled geometry type gets no index and later indices stay in step with the
            // block. A repeated Geono overwrites its earlier entry.
            sesamGeometryTypeToVtfxCrossSectionIndexInBlockMap[section.Geono] = sectionIndex++;
        }
    }

    private void AddCrossSection(IBeamProfileConverter converter, SectionGeometry section)
    {
        // The converter returns its beam with OffsetY, OffsetZ and the profile values, with names
        // and values in matching order, and the block receives type, names and values as one cross
        // section.
        var beamInfo = converter.ConvertBeamProfile(section);
        this.crossSectionsBlock.addCrossSection(beamInfo.CrossSectionType, beamInfo.ParameterNames, beamInfo.ParameterValues);
    }
}
