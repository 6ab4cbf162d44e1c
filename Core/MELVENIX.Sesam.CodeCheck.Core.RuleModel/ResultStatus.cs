/*
 * Severity of a check outcome, ordered Ok, Warning, Error.
 */
namespace MELVENIX.Sesam.CodeCheck.Core.RuleModel
{
    public enum ResultStatus
    {
        Ok,
        Warning,
        Error
    }
}
