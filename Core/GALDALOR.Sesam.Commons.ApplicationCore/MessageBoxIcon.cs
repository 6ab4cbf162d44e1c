// Missing own type of this namespace, written from its callers (IMessageBoxService and the views
// that show messages): the icon of a message box.
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    public enum MessageBoxIcon
    {
        None = 0,
        Hand = 16,
        Stop = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64,
    }
}
