namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    /// <summary>
    /// Chooses how a composite CriterionResult combines children: And needs all satisfied, Or needs
    /// any.
    /// </summary>
    public enum CriterionType
    {
        And,
        Or,
        // the kinds the plate checks (140) give: satisfied by their own utilization, except a set, which needs every child
        Capacity,
        UserDefined,
        Combining,
        CriteriaSet
    }
}
