// The icon of a message box; used by IMessageBoxService and the views that show messages.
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
