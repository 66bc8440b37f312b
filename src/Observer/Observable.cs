/*
 * A small publish-subscribe hub. Observers register per event id, and Notify calls every observer
 * registered for that id in registration order, passing the payload unchanged. GameController's
 * instance sits on a persistent object, so registrations made there outlast scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Observer
{
    public class Observable
    {
        public enum Events
        {
            IncoxicationUpdated,
            PlayerHealthUpdated,
            EnemyKilled,
            TotalEnemiesKilledCount,
			PlayerKilled,
			FirstBeverage,
			GameOver,
			Win
        }
        
        
        // mapping 'events' to observers
        private Dictionary<Events, List<IObserver>> events = new Dictionary<Events, List<IObserver>>();

        public void Notify(Events eventId, object data)
        {
	        var observersForEvent = GetObservableEvent(eventId);
	        // Events that nobody has registered for are dropped silently.
	        if (observersForEvent == null)
	        {
		        return;
	        }

	        Debug.Log("Notify (" + eventId + ") " + observersForEvent.Count + " observers");

	        foreach (IObserver observer in observersForEvent)
	        {
		        observer.OnEvent(eventId, data);
	        }
        }

        public void Register(IObserver observer, Events eventId)
        {
	        var observersForEvent = GetObservableEvent(eventId);
	        if (observersForEvent == null)
	        {
		        observersForEvent = new List<IObserver>();
		        events.Add(eventId, observersForEvent);
	        }

	        // Registering the same observer twice for one event has no effect, so it is notified
	        // once.
	        if (observersForEvent.Contains(observer))
	        {
		        return;
	        }

	        observersForEvent.Add(observer);
        }

        public void Unregister(IObserver observer, Events eventId)
        {
	        // Unregistering from an event that has no list, or unregistering an observer that is
	        // not in the list, does nothing.
	        var observersForEvent = GetObservableEvent(eventId);
	        if (observersForEvent == null)
	        {
		        return;
	        }
	        
	        observersForEvent.Remove(observer);
        }

        private List<IObserver> GetObservableEvent(Events eventId)
        {
	        if (events.ContainsKey(eventId) == false)
	        {
		        return null;
	        }

	        return events[eventId];
        }
    }
}
