/*
 * Event payloads naming a target: ChangeNotificationService publishes ObjectUpdateRequested when
 * the target is queued and ObjectUpdated after its handler runs.
 */
namespace GALDALOR.Commons.ModelCore;

public class ObjectUpdated
{
    public ObjectUpdated(IUpdatable target)
    {
        this.Target = target;
    }

    public IUpdatable Target { get; }
}

public class ObjectUpdateRequested
{
    public ObjectUpdateRequested(IUpdatable target)
    {
        this.Target = target;
    }

    public IUpdatable Target { get; }
}
