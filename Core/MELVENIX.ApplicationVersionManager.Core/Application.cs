namespace MELVENIX.ApplicationVersionManager.Core
{
  using System;
  using System.ComponentModel.DataAnnotations;
  using System.Linq;

  using JetBrains.Annotations;

  /// <summary>
  /// A model defining an application version.
  /// </summary>
  public class Application : IComparable<Application>
  {
    /// <summary>
    /// This is the default version type.
    /// </summary>
    public const string DefaultVersionType = "D";

    /// <summary>
    /// This is the platform type for non-headless version.
    /// </summary>
    public readonly string[] AllowedVersionType = new string[] { "V", DefaultVersionType, string.Empty };

    /// <summary>
    /// Always holds one of "V", "D" or empty once set through ProductType.
    /// </summary>
    private string _productType;

    /// <summary>
    /// Initializes a new instance of the <see cref="Application" /> class.
    /// </summary>
    public Application()
    {
      // copied from version 1.0
      this.VersionNumber = "1.0";
      this.InstallDir = string.Empty;
      this.Name = string.Empty;
      this.ExeFilePath = string.Empty;
      this.UserManualPath = string.Empty;

      // platform is added in version 2.0
      this.Platform = "64";
      // Goes through the ProductType setter, so _productType is set to "D" here.
      this.ProductType = DefaultVersionType;

      // iconuri is added in version 2.2
      this.IconUri = string.Empty;

      // persistence type is added in version 2.1.
      this.PersistenceType = PersistenceType.Fixed;

      this.HelpFile = string.Empty;
      this.IsDefault = false;

      // This property is added in 3.0
      this.UserSpecifiedDefault = false;
      this.Category = string.Empty;
    }

    /// <summary>
    /// Gets or sets VersionNumber.
    /// </summary>
    [Required(ErrorMessage = "VersionNumber is required")]
    public string VersionNumber { get; set; }

    /// <summary>
    /// Gets or sets InstallDir.
    /// </summary>
    [CanBeNull]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1056:Uri properties should not be strings", Justification = "Reviewed.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:Properties should not return arrays", Justification = "Reviewed.")]
    public string InstallDir { get; set; }

    /// <summary>
    /// Gets or sets Name.
    /// </summary>
    [Required(ErrorMessage = "Application name is required")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets ExeFileName.
    /// </summary>
    [CanBeNull]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1056:Uri properties should not be strings", Justification = "Reviewed.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:Properties should not return arrays", Justification = "Reviewed.")]
    public string ExeFilePath { get; set; }

    /// <summary>
    /// Gets or sets UserManualPath.
    /// </summary>
    [CanBeNull]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1056:Uri properties should not be strings", Justification = "Reviewed.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:Properties should not return arrays", Justification = "Reviewed.")]
    public string UserManualPath { get; set; }

    /// <summary>
    /// Gets or sets Platform.
    /// </summary>
    [CanBeNull]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Reviewed.")]
    public string Platform { get; set; }

    /// <summary>
    /// Gets or sets Product type.
    /// </summary>
    [Required(ErrorMessage = "Product type is required")]
    public string ProductType
    {
      get => this._productType;

      set
      {
        // "0" and "1" map to "D" and "V". Any value outside AllowedVersionType, including null,
        // becomes "D"; for example, "X" is stored as "D".
        switch (value)
        {
          case "0":
            this._productType = DefaultVersionType;
            return;
          case "1":
            this._productType = "V";
            return;
        }

        this._productType = this.AllowedVersionType.Contains(value) ? value : DefaultVersionType;
      }
    }

    /// <summary>
    /// Gets or sets the application icon uri.
    /// </summary>
    public string IconUri { get; set; }

    /// <summary>
    /// Gets or sets the persistence type (fixed or temp).
    /// </summary>
    public PersistenceType PersistenceType { get; set; }

    /// <summary>
    /// Gets or sets the help file name.
    /// </summary>
    [CanBeNull]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1056:Uri properties should not be strings", Justification = "Reviewed.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:Properties should not return arrays", Justification = "Reviewed.")]
    public string HelpFile { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is set as the default application.
    /// </summary>
    public bool IsDefault { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is specified for default app by the user calling the API.
    /// </summary>
    public bool UserSpecifiedDefault { get; set; }

    /// <summary>
    /// Gets or sets app category like O &amp; G.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Reviewed.")]
    public string Category { get; set; }

    /// <summary>
    /// Validate the instance with its fields set.
    /// </summary>
    /// <returns>Return true if passed; otherwise, false.</returns>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed.")]
    public bool Validate()
    {
      if (string.IsNullOrWhiteSpace(this.Name))
      {
        return false;
      }

      if (string.IsNullOrWhiteSpace(this.VersionNumber))
      {
        return false;
      }

      return true;
    }

    /// <inheritdoc />
    public override bool Equals(object obj)
    {
      if (!(obj is Application anotherApplication))
      {
        return false;
      }

      // Equality follows CompareTo, so Name is matched case-insensitively, and GetHashCode hashes
      // it the same way.
      return this.CompareTo(anotherApplication) == 0;
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
      int hash = 23;

      hash = (hash * 37) + (this.Name ?? string.Empty).ToUpperInvariant().GetHashCode();
      hash = (hash * 37) + (this.VersionNumber ?? string.Empty).GetHashCode();
      hash = (hash * 37) + (this.Platform ?? string.Empty).GetHashCode();
      hash = (hash * 37) + (this.ProductType ?? string.Empty).GetHashCode();

      return hash;
    }

    /// <inheritdoc/>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", Justification = "Reviewed.")]
    public int CompareTo(Application other)
    {
      // Throws NullReferenceException if either Name is null.
      var refString = string.CompareOrdinal(this.Name.ToUpperInvariant(), other.Name.ToUpperInvariant());

      if (refString == 0)
      {
        // the "D" is "in front of" the "V" (alphabetically)
        var refProductCode = string.CompareOrdinal(this.ValidateProductType(this.ProductType), this.ValidateProductType(other.ProductType));
        if (refProductCode != 0)
        {
          return -refProductCode;
        }

        var refVersionNumber = VersionComparer.CompareVersion(this.VersionNumber, other.VersionNumber);

        if (refVersionNumber != 0)
        {
          // Negated so the highest version sorts first: the first element after Sort() is the
          // newest.
          return -refVersionNumber;
        }

        // Negated ordinal comparison, so among equal versions "64" comes before "32".
        return -string.CompareOrdinal(this.Platform, other.Platform);
      }

      return refString;
    }

    private string ValidateProductType(string productType)
    {
      if (string.IsNullOrWhiteSpace(productType))
      {
        // Null or whitespace is returned unchanged, not mapped to "D"; otherwise the value is
        // checked after trimming but returned untrimmed.
        return productType;
      }

      if (!this.AllowedVersionType.Contains(productType.Trim()))
      {
        return DefaultVersionType;
      }

      return productType;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", Justification = "Reviewed.")]
    public static int CompareOnVersion(Application app1, Application app2)
    {
      var refString = string.CompareOrdinal(app1.Name.ToUpperInvariant(), app2.Name.ToUpperInvariant());

      if (refString == 0)
      {
        var refVersionNumber = VersionComparer.CompareVersion(app1.VersionNumber, app2.VersionNumber);
        if (refVersionNumber != 0)
        {
          return -refVersionNumber;
        }

        return -string.CompareOrdinal(app1.Platform, app2.Platform);
      }

      return refString;
    }

    /// <summary>
    /// Tests if a targe product type can qualify for a product type.
    /// The requirement is that the target product type should contain the product type.
    /// Take for example: target product type is "D" (must be a non-headless version), the product type can be "D" or "VD".  </summary>
    /// <param name="targetType">
    /// Targe product type.
    /// </param>
    /// <param name="thisType">
    /// This product type.
    /// </param>
    /// <returns>
    /// Return true if this product type can qualify for the target product type, otherwise false.
    /// </returns>
    internal static bool IsProductTypeQualified(string targetType, string thisType)
    {
      // Substring test, case-insensitive: target "VD" accepts "V" and "D". Since every string
      // contains "", an empty thisType always qualifies.
      return targetType.ToLowerInvariant().Contains(thisType.ToLowerInvariant());
    }
  }
}
