/*
 * Message naming the validatable object whose validation errors changed; Source is set by the
 * constructor and stays writable.
 */
using GALDALOR.Commons.ModelCore;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public class ValidationErrorsChangedMessage {
        public ValidationErrorsChangedMessage (ValidatableObject source)
        {
            Source = source;
        }

        public ValidatableObject Source {
            get;
            set;
        }
    }
}
