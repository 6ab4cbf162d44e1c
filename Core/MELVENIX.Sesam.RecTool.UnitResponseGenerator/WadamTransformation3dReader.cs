using MELVENIX.Sesam.RecTool.Sif;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Reads the global model's transformation from the BODY card of the Wadam input file (see <see cref="WadamInputFileWriter"/>).
    /// </summary>
    public class WadamTransformation3dReader(string wadamFilePath)
    {
        /// <summary>Null when the file has no BODY card with the six values.</summary>
        public Transformation3D? ReadTransformation3D()
        {
            var body = WadamInputFileWriter.Values(WadamInputFileWriter.ReadCards(wadamFilePath), "BODY");
            if (body == null || body.Length < 6) return null;
            return new Transformation3D { xm = body[0], ym = body[1], zm = body[2], phi = body[3], theta = body[4], psi = body[5] };
        }
    }
}
