/*
 * Collects reference strings for code-check reports as nested static classes, one per checked
 * topic. Full section titles carry the document prefix. Equation and subsection entries are short
 * labels meant to be read with a section. Criteria and rules assign these strings to their
 * Reference properties, as the bracket check and bracket criteria do with
 * BracketCriteriaReference.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates
{
  /// <summary>
  /// This context class provides access to relevant RP-C201 references.
  /// e.g. for document reporting.
  /// </summary>
  public static class RPC201References
  {
    #region MELVENIX-RP-C201
    /// <summary>
    /// The three abort texts differ only in punctuation: B begins with ". " and C begins with a
    /// space and has no closing period, so the caller can pick the one that fits the end of its own
    /// message. Calling ToString with a culture on a string returns the same text.
    /// </summary>
    public static class Messages
    {
      public static string AbortsCurrentCapacityModel
        = $"*** Aborts current capacity model.".ToString(System.Globalization.CultureInfo.InvariantCulture);
      public static string AbortsCurrentCapacityModelB
        = $". *** Aborts current capacity model.".ToString(System.Globalization.CultureInfo.InvariantCulture);
      public static string AbortsCurrentCapacityModelC
        = $" *** Aborts current capacity model".ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
    /// <summary>
    /// Holds a single placeholder label, InvalidReference, rather than a document section.
    /// </summary>
    public static class NoStiffenerCriteriaReference
    {
      public const string InvalidReference
      = "InvalidReference";
    }
    /// <summary>
    /// This class and LaterallyLoadedPlateCriteriaReference below differ only in the plural and in
    /// their section text, and both define Formula31, so check which class a caller names before
    /// editing either one.
    /// </summary>
    public static class LaterallyLoadedPlatesCriteriaReference
    {
      public const string Section3
        = "MELVENIX-RP-C201, Section 3 Check for Laterally Loaded Plates";
      public const string Formula31
        = "Equation 3.1";
    }
    public static class LaterallyLoadedPlateCriteriaReference
    {
      public const string Section33
        = "MELVENIX-RP-C201, Section 3.3 Strength of laterally loaded plates.";
      public const string Formula31
        = "Equation 3.1";
    }
    /// <summary>
    /// CriterionClass holds a class name as text, and Description starts with ". " so it can be
    /// appended directly after another string.
    /// </summary>
    public static class SimpleSupportedStiffenerCriteriaReference
    {
      public const string CriterionClass
        = "SimpleSupportedStiffenerCheckCriterion";
      public const string Section610
        = "MELVENIX-RP-C201, Section 6.10 Buckling check of equivalent beam-column";
      public const string Description
        = ". Buckling check of equivalent beam-column, max usage factor as simple supported stiffener";
      public const string Section6101
        = "Section 6.10.1";
      public const string Formula663
        = "Equation 6.63";
      public const string Formula664
        = "Equation 6.64";
      public const string Formula665
        = "Equation 6.65";
      public const string Formula666
        = "Equation 6.66";
      public const string Formula667
        = "Equation 6.67";
      public const string Formula668
        = "Equation 6.68";
      public const string Formula669
        = "Equation 6.69";
    }

    /// <summary>
    /// Follows the same layout as the simply supported class above, with Section 6.10.2 and
    /// Equations 6.71 to 6.80.
    /// </summary>
    public static class ContinuousStiffenerCriteriaReference
    {
      public const string CriterionClass
        = "ContinuousStiffenerCheckCriterion";
      public const string Section610
        = "MELVENIX-RP-C201, Section 6.10 Buckling check of equivalent beam-column";
      public const string Description
        = ". Buckling check of equivalent beam-column, max usage factor as continuous stiffener";
      public const string Section6102
        = "Section 6.10.2";
      public const string Formula671
        = "Equation 6.71";
      public const string Formula672
        = "Equation 6.72";
      public const string Formula673
        = "Equation 6.73";
      public const string Formula674
        = "Equation 6.74";
      public const string Formula675
        = "Equation 6.75";
      public const string Formula676
        = "Equation 6.76";
      public const string Formula677
        = "Equation 6.77";
      public const string Formula678
        = "Equation 6.78";
      public const string Formula679
        = "Equation 6.79";
      public const string Formula680
        = "Equation 6.80";
      /// <summary>
      /// FormulaEuler cites two equations in one label, for a result that covers both.
      /// </summary>
      public const string FormulaEuler
        = "Equation 6.71 / 6.76";
    }
    public static class PlateResistanceBetweenStiffenersCriteriaReference
    {
      public const string Section610
        = "MELVENIX-RP-C201, Section 6.10 Buckling check of equivalent beam-column";
      public const string Section6103
        = "Section 6.10.3";
      public const string Formula683
        = "Equation 6.83";
      public const string Formula684
        = "Equation 6.84";
    }
    public static class StiffenerShearCheckCriteriaReference
    {
      public const string Section611
        = "MELVENIX-RP-C201, Section 6.11 Check for shear force from lateral load";
      public const string Formula686
        = "Equation 6.86";
    }
    /// <summary>
    /// BracketCheck uses Section82 as its rule reference, and each bracket criterion uses one of
    /// the three equation labels.
    /// </summary>
    public static class BracketCriteriaReference
    {
      public const string Section82 = "MELVENIX-RP-C201, Section 8.2 Buckling of brackets.";
      public const string Formula85 = "Equation 8.5";
      public const string Formula86 = "Equation 8.6";
      public const string Formula87 = "Equation 8.7";
    }
    #endregion

    #region girder criteria RPC201
    #region Girder skeys & Local skeys
    /// <summary>
    /// The girder section titles carry the document prefix, but the criterion entries are bare
    /// labels. SimplifiedGirderCheckSubCriterionClass1to3 points to Section 8.1 even though the
    /// other entries here cite Section 7.
    /// </summary>
    public static class GirderCheckCriteriaReference
    {
      public const string SimplifiedGirderCheckCriterion = "Section 7.1";
      public const string SimplifiedGirderCheckSubCriterion1 = "Equation 7.1";
      public const string SimplifiedGirderCheckSubCriterion2 = "Equation 7.2";
      public const string SimplifiedGirderCheckSubCriterion3 = "Equation 7.3";
      public const string SimplifiedGirderCheckSubCriterion4 = "Equation 7.4";
      public const string SimplifiedGirderCheckSubCriterion5 = "Equation 7.5";
      public const string SimplifiedGirderCheckSubCriterionTrippingBrackets = "Equation 7.63";
      public const string SimplifiedGirderCheckSubCriterionClass1to3 = "Section 8.1";
      public const string Section77 = "MELVENIX-RP-C201, Section 7.7 Girder beam-column buckling checks";
      public const string Section78 = "MELVENIX-RP-C201, Section 7.8 Girder forces.";
      public const string Section79 = "MELVENIX-RP-C201, Section 7.9 Resistance parameters for girders.";
      public const string Section710 = "MELVENIX-RP-C201, Section 7.10 Effective widths of girders";
      public const string Section711 = "MELVENIX-RP-C201, Section 7.11 Torsional buckling of girders";
      public const string Section772 = "Section 7.7.2 Beam column check of simply supported girder";
      public const string Section773 = "Section 7.7.3 Beam column check of continuous girder";
      public const string Formula79 = "Equation 7.9";
      public const string Formula710 = "Equation 7.10";
      public const string Formula712 = "Equation 7.12";
      public const string Formula713 = "Equation 7.13";
      public const string Formula715 = "Equation 7.15";
      public const string Formula716 = "Equation 7.16";
    }
    /// <summary>
    /// Labels for intermediate variables, not for criteria.
    /// </summary>
    public static class VariableReference
    {
      public const string AGsimp = "Equation 7.7";
      public const string Ilimit = "Equation 7.6";
    }
    #endregion

    #region Local skeys
    /// <summary>
    /// Section 8.1 and its subsections and equations.
    /// </summary>
    public static class StiffenerGirderCriteriaReference
    {
      public const string Section81 = "MELVENIX-RP-C201, Section 8.1 Local buckling of stiffeners and girders.";
      public const string Section811 = "Section 8.1.1";
      public const string Section812 = "Section 8.1.2";
      public const string Section813 = "Section 8.1.3";
      public const string Formula81 = "Equation 8.1";
      public const string Formula82 = "Equation 8.2";
      public const string Formula83 = "Equation 8.3";
      public const string Formula84 = "Equation 8.4";
    }
    #endregion
    #endregion
  }
}
