/*
 * Fingerprint bodies, each fingerprint known only by its friendly name: a single one, a list, and
 * a product key's search result pairing each fingerprint with its registered quantity; the nested
 * wrappers stay null when absent.
 */
namespace MELVENIX.One.Licensing.Thales.DTO;

// Fingerprint bodies of the entitlement-management REST API (EMSLicenseApi).

public class Fingerprint
{
    public string FriendlyName { get; set; } = "";
}

public class SingleFingerprintData
{
    public Fingerprint? Fingerprint { get; set; }
}

public class FingerprintData
{
    public Fingerprints? Fingerprints { get; set; }
}

public class Fingerprints
{
    public Fingerprint[]? Fingerprint { get; set; }
}

public class ProductKeyFingerPrintsSearch
{
    public ProductKeyFingerPrints? ProductKeyFingerPrints { get; set; }
}

public class ProductKeyFingerPrints
{
    public ProductKeyFingerPrint[]? ProductKeyFingerPrint { get; set; }
}

public class ProductKeyFingerPrint
{
    public Fingerprint? Fingerprint { get; set; }
    public int RegisteredQuantity { get; set; }
}
