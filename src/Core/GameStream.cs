using System;
using UniRx;

/// <summary>
/// The game's event bus. Publish hands an event to every EventsOfType&lt;T&gt;() subscriber whose T
/// the event is, in the order they subscribed.
/// </summary>
public class GameStream
{
    readonly Subject<object> events = new Subject<object>();

    public void Publish(object e)
    {
        events.OnNext(e);
    }

    public IObservable<T> EventsOfType<T>()
    {
        return events.Where(e => e is T).Select(e => (T)e);
    }
}
