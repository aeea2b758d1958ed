/// <summary>
/// Receives the events sent through a CDralaviaEventDispatcher.
/// </summary>
public interface IDralaviaEventListener
{
    void OnDralaviaEvent(object aSource, int aEventId, object aEventData);
}
