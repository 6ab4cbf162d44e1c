/*
 * Value type that attaches a time instant and a result case ID to a single rule check result.
 */
using MELVENIX.Sesam.CodeCheck.Core.RuleModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public struct UlsRuleCheckResultWithTimeStamp
    {
        public RuleCheckResult Result { get; set; }

        public double Time { get; set; }

        public int ResultCaseId { get; set; }
    }
}
