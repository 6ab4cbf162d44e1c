/*
 * Property attribute carrying a command name, set at construction and settable afterwards.
 */
using System;

namespace OBBEBEX.Sigma.ConceptCore.DataAnnotations {
    [AttributeUsage(AttributeTargets.Property)]
    public class ClickableCommentAttribute : Attribute {
        public ClickableCommentAttribute(string commandName) {
            CommandName = commandName;
        }

        public string CommandName { get; set; }
    }
}
