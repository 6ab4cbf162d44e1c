/*
 * Writes a SectionModel as nested text blocks: a side header per patch path, a patch block per
 * patch, and a *SECTION block per section with FRAME, ORIENT and one X Y Z line per point.
 * WritePln closes the stream at the end, so one writer serves one model.
 */
using System;
using System.IO;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class PlnFileWriter : StreamWriter
    {
        public PlnFileWriter(string path)
            : base(path)
        {
        }

        public void WritePln(SectionModel sectionModel)
        {
            // A null model returns before Close, so the file stays open and empty.
            if (sectionModel == null)
                return;
            
            foreach (var path in sectionModel.SectionPatchPaths)
            {
                // Any side other than Port is written as STARBOARD.
                this.WriteLine(
                    "*" + (path.Side == PatchSideType.Port ? "PORTSIDE" : "STARBOARD"));

                foreach (var patch in path.SectionPatches)
                {
                    this.WritePatchBlock(patch);
                }
            }
            
            this.Close();
        }

        private void WritePatchBlock(SectionPatch patch)
        {
            // A PatchType value with no enum name makes GetName return null and ToUpper throw.
            this.WriteLine($"  *{Enum.GetName(typeof(PatchType), patch.PatchType).ToUpper()}");

            foreach (var section in patch.Sections)
            {
                this.WriteSectionBlock(section);
            }
            
            this.WriteLine("  *END_SEC");
        }

        private void WriteSectionBlock(Section section)
        {
            this.WriteLine("    *SECTION");
            // Invariant culture keeps '.' as the decimal mark. The format gives ten decimals and a
            // signed exponent of at least two digits, so 1.5 prints as 1.5000000000E+00.
            this.WriteLine(FormattableString.Invariant($"      FRAME    {section.Location:0.0000000000E+00}"));
            this.WriteLine(FormattableString.Invariant($"      ORIENT   {section.Location:0.0000000000E+00}"));
            
            foreach (var point in section.Points)
            {
                this.WriteLine(
                    FormattableString.Invariant($"  {point.X:0.0000000000E+00}   {point.Y:0.0000000000E+00}  {point.Z:0.0000000000E+00}"));
            }
            this.WriteLine("    *END_SECT");
        }
    }
}
