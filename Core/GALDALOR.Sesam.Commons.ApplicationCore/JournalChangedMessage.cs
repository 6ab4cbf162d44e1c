namespace GALDALOR.Sesam.Commons.ApplicationCore;

/// <summary>
/// An <see cref="IEvent" /> notifying subscribers that an <see cref="IJournalService" />'s journal has changed.
/// </summary>
public class JournalChangedMessage
{
}
