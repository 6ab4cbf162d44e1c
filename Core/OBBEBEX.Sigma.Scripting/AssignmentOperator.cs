/*
 * Wraps a parsed assignment-operator token as a script element and records which assignment kind
 * it stands for, which callers can read or replace.
 */
using com.calitha.goldparser;

namespace OBBEBEX.Sigma.Scripting
{
    public class AssignmentOperator : JavaScriptElement
    {
        private AssignmentType _assignmentType;

        public AssignmentOperator(Token token, AssignmentType type) : base(token)
        {
            _assignmentType = type;
        }
        
        public AssignmentType AssignmentType
        {
            get => _assignmentType;
            set => _assignmentType = value;
        }
    }
}
