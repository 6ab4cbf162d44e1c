namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// A product of the licence configuration file (element Product of LicenceManagerConfiguration&lt;product&gt;.xml):
/// the licence features it needs and the keys it was activated with.
/// </summary>
public class Product
{
    public int Index { get; set; }
    public string Name { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public string IconPath { get; set; } = "";
    public string[] FeatureNames { get; set; } = [];
    public bool Disabled { get; set; }
    public bool CanDisable { get; set; }
    public bool IsExtension { get; set; }
    public string DependentProducts { get; set; } = "";
    public string AssociatedEntitlementId { get; set; } = "";
    public string AssociatedProductKey { get; set; } = "";
    public List<string> IncludedWithTheseKeys { get; set; } = [];
}
