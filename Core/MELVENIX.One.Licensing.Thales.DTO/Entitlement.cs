/*
 * Mirror the entitlement body: a customer and the product keys, each with its product and version
 * identifiers, feature names, active flag and optional expiry; the wrapper classes follow the JSON
 * nesting and stay null when a level is absent.
 */
namespace MELVENIX.One.Licensing.Thales.DTO;

// Bodies of the entitlement-management REST API (EMSLicenseApi), read with the web JSON defaults (camelCase).

public class EntitlementData
{
    public Entitlement? Entitlement { get; set; }
}

public class Entitlement
{
    public Customer? Customer { get; set; }
    public ProductKeys? ProductKeys { get; set; }
}

public class Customer
{
    public string Name { get; set; } = "";
    public Guid Identifier { get; set; }
}

public class ProductKeys
{
    public ProductKey[]? ProductKey { get; set; }
}

public class ProductKey
{
    public Guid PkId { get; set; }
    public bool Active { get; set; }
    public string ProductId { get; set; } = "";
    public string ProductName { get; set; } = "";
    public string ProductVersionId { get; set; } = "";
    public ProductFeature[]? Features { get; set; }
    public DateTime? Expires { get; set; }
}

public class ProductFeature
{
    public string Name { get; set; } = "";
}
