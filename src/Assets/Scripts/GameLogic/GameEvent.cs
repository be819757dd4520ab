/*
 * Type-keyed event bus: listeners register per GameEvent subclass, each wrapped in a casting
 * delegate, and Raise invokes the listeners registered for the event's runtime type.
 */
using System.Collections.Generic;

public class GameEvent
{
}

public class Events
{
	private static Events _instanceInternal = null;

	private delegate void EventDelegate (GameEvent e);
	private Dictionary<System.Type, EventDelegate> delegates = new Dictionary<System.Type, EventDelegate> ();
	/// <summary>
	/// Maps each caller's delegate to its wrapper, so RemoveListener unsubscribes that same wrapper
	/// instance and a repeated AddListener with the same delegate does nothing.
	/// </summary>
	private Dictionary<System.Delegate, EventDelegate> delegateLookup = new Dictionary<System.Delegate, EventDelegate>();

	public Events()
	{
	}

	public static Events Instance
	{
		get
		{
			if (_instanceInternal == null)
			{
				_instanceInternal = new Events();
			}
			return _instanceInternal;
		}
	}

	public delegate void EventDelegate<T> (T e) where T : GameEvent;
	
	public void AddListener<T> (EventDelegate<T> del) where T : GameEvent
	{
		if (delegateLookup.ContainsKey(del))
		{
			return;
		}
		EventDelegate d = (e) => del((T)e);
		delegateLookup[del] = d;
		
		EventDelegate ev;
		if (delegates.TryGetValue(typeof(T), out ev))
		{
			delegates[typeof(T)] = ev += d;
		}
		else
		{
			delegates[typeof(T)] = d;
		}
	}
	public void RemoveListener<T> (EventDelegate<T> del) where T : GameEvent
	{
		EventDelegate internalDel;
		if (delegateLookup.TryGetValue(del, out internalDel))
		{
			EventDelegate ev;
			if (delegates.TryGetValue(typeof(T), out ev))
			{
				ev -= internalDel;
				if (ev == null)
				{
					delegates.Remove(typeof(T));
				}
				else
				{
					delegates[typeof(T)] = ev;
				}
			}

			delegateLookup.Remove(del);
		}
	}
	
	public void Raise (GameEvent e)
	{
		EventDelegate del;
		// Lookup uses the exact runtime type, so listeners registered for a base event type are
		// not called for derived events.
		if (delegates.TryGetValue(e.GetType(), out del))
		{
			del(e);
		}
	}
}
