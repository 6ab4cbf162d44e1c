namespace MELVENIX.Sesam.Commons.IO.Hydro.WamitFiles;

/// <summary>
/// Reads the panel header and returns the parsed count.
/// </summary>
public interface IWamitFileHeaderParser
{
    /// <summary>
    /// Expects header with the format
    /// PanelNum
    /// PanelTot1 PanelTot2 PanelTot3 PanelTot4 PanelTot5
    /// </summary>
    int ParseHeader(StreamReader reader);
}
