/*
 * Selects the beam elements of a FEM model whose geometry references any requested cross-section
 * type. It returns their element numbers or node ids in ascending order. Each public call reopens
 * the file through GetBeamsForCrossSections.
 */
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    internal class ElementsReader
    {
        /// <summary>
        /// Element types treated as beams; all other GELMNT1 elements are ignored.
        /// </summary>
        private static readonly int[] BeamTypes = [15, 23];
        private ElementsReaderContext context;
        public ElementsReader(ElementsReaderContext context)
        {
            this.context = context;
        }
        public int[] GetOrderedBeamIdsByCrossSectionTypes() => [.. GetBeamsForCrossSections().Select((el) => el.Elno).OrderBy(n => n)];

        /// <summary>
        /// Node ids are flattened without removing duplicates, so a node shared by two selected
        /// beams appears twice.
        /// </summary>
        public int[] GetOrderedBeamInternalNodesIdsByCrossSectionTypes() => [.. GetBeamsForCrossSections().SelectMany((e) => e.Nodin).OrderBy(n => n)];

        private IEnumerable<Gelmnt1> GetBeamsForCrossSections()
        {
            using var sifReader = SesamDataFactory.CreateReader(Path.GetTempPath(), context.FemFilePath);
            sifReader.CreateModel();

            var beams = sifReader.ReadAllCards("GELMNT1 ").Select(c => new Gelmnt1(c.Data, false)).Where(c => BeamTypes.Contains(c.Eltyp)).ToArray();
            // For each beam, the GELREF1 data under its element number is read, and the first
            // record whose Geono shares any value with the requested types is kept. Beams without
            // such a record drop out.
            var elmgeoBeams = beams.Select((b) => sifReader.ReadData("GELREF1 ", b.Elno).Select((c) => new Gelref1(b.Eltyp, Gelmnt1.GetNumberOfNodes(b.Eltyp), c.Data, false)).FirstOrDefault((c) => context.CrossSectionTypes.Intersect(c.Geono).Any())).Where((c) => c != null).Cast<Gelref1>().ToArray();
            // Joining on Elno returns the original GELMNT1 entries of the beams that passed.
            var selectedBeams = beams.Join(elmgeoBeams, (b) => b.Elno, (d) => d.Elno, (b, _) => b).ToArray();

            return selectedBeams;
        }

    }
}
