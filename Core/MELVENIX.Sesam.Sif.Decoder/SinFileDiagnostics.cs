namespace MELVENIX.Sesam.Sif.Decoder
{
    /// <summary>
    /// Result codes of CreateModel for SIN files: 0 when the model was built, 3 when the file has
    /// no valid SIN header or superelement section (as HeaderReader.GetSinHeader returns).
    /// </summary>
    public enum SinFileDiagnostics
    {
        Ok = 0,
        InvalidSinFile = 3
    }
}
