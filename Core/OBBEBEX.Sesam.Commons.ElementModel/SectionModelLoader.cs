/*
 * Reads a SectionModel through an IPLNReader and copies its patches, name, symmetry flag, ApX and
 * FpX onto this loader's own settable properties.
 */
using System.Collections.Generic;
using GALDALOR.Sesam.Commons.ElementModel;

namespace OBBEBEX.Sesam.Commons.ElementModel
{
    class SectionModelLoader
    {
        public SectionModel Model { get; set; }

        public SectionModelLoader()
        {
        }

        public void Load(IPLNReader reader)
        {
            var result = reader.ReadSectionModel();

            // Keeps the same list reference rather than a copy, so edits through either object
            // show in both.
            SectionPatches = result.SectionPatches;
            Name = result.Name;
            IsSymmetric = result.IsSymmetric;
            ApX = result.ApX;
            FpX = result.FpX;
        }

        public double ApX { get; set; }

        public double FpX { get; set; }

        public string Name { get; set; }

        public bool IsSymmetric { get; set; }

        public List<SectionPatch> SectionPatches { get; set; }
    }
}
