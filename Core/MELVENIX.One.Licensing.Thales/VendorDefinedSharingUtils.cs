namespace MELVENIX.One.Licensing.Thales;

public static class VendorDefinedSharingUtils
{
    /// <summary>
    /// The sharing id of a licence seat: the host name and a second part (user name or process id),
    /// reduced to the characters Sentinel accepts.
    /// </summary>
    public static string GetVendorDefinedSharingId(string hostName, string sharingPart) =>
        $"{hostName}_{sharingPart}".ReplaceUnsupportedThalesCharacters("%");
}
