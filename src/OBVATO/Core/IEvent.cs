namespace OBVATO.Core
{
    /// <summary>
    /// An event published on the EventBus; subscribers receive the events of the type they
    /// subscribed to.
    /// </summary>
    public interface IEvent
    {
    }
}
