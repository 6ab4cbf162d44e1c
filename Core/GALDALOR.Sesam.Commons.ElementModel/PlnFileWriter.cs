/*
 * Writes a section model as line-based text through the underlying StreamWriter. WritePln writes
 * the header, then one block per patch via WritePatchBlock, which writes one block per section via
 * WriteSectionBlock. Each count line comes before the items it counts.
 */
using System.IO;
using System.Linq;
using System.Globalization;
namespace GALDALOR.Sesam.Commons.ElementModel
{
    public class PlnFileWriter : StreamWriter
    {
        /// <summary>
        /// Output is buffered by StreamWriter, so the caller must flush or dispose before the
        /// stream holds the text.
        /// </summary>
        public PlnFileWriter(Stream stream) : base(stream)
        { }

        public void WritePln(SectionModel sectionModel)
        {
            this.WriteLine(sectionModel.Name);
            var patchCount = sectionModel.SectionPatches.Count;
            this.WriteLine(patchCount);
            // Orientations are written as their integer enum values on one space-separated line,
            // in patch order.
            var orientations = sectionModel.SectionPatches.Select(s => (int) s.Orientation);
            var patchOrientationString = string.Join(@" ",orientations);
            this.WriteLine(patchOrientationString);
            this.WriteLine(sectionModel.IsSymmetric ? 1 : 0);
            // ApX and FpX share one line with invariant formatting, so the decimal separator is
            // always a dot.
            this.Write(string.Format(CultureInfo.InvariantCulture,"{0} ",  sectionModel.ApX));
            this.WriteLine(string.Format(CultureInfo.InvariantCulture,"{0}",  sectionModel.FpX));

            foreach (var patch in sectionModel.SectionPatches)
            {
                WritePatchBlock(patch);
            }
        }

        private void WritePatchBlock (SectionPatch patch)
        {
            this.WriteLine(patch.Name);
            var sectionCount = patch.Sections.Count;
            this.WriteLine(sectionCount);
            foreach (var section in patch.Sections)
            {
                WriteSectionBlock(section);
            }
        }

        private void WriteSectionBlock(Section section)
        {
            var pointCount = section.Points.Count;
            this.WriteLine(pointCount);
            foreach (var point in section.Points)
            {
                // Coordinates are rounded to three decimals and separated by four spaces, e.g.
                // 1.23456 becomes "1.235".
                this.Write(string.Format(CultureInfo.InvariantCulture,"{0:0.000}    ", point.X));
                this.Write(string.Format(CultureInfo.InvariantCulture,"{0:0.000}    ", point.Y));
                this.WriteLine(string.Format(CultureInfo.InvariantCulture,"{0:0.000}", point.Z));
            }
        }
    }
}
