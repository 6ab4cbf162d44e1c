namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Chooses how a composite CriterionResult combines children: And needs all satisfied, Or needs
    /// any.
    /// </summary>
    public enum CriterionType
    {
        And,
        Or
    }
}
