/*
 * Contract for receiving Observable events, given the event id and an untyped payload.
 */
namespace Observer
{
    public interface IObserver
    {
        void OnEvent(Observable.Events eventId, object data);
    }
}
