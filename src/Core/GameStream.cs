using System;
using System.Collections.Generic;

/// <summary>
/// The game's event bus. Publish hands an event to every EventsOfType&lt;T&gt;() subscriber whose T
/// the event is; subscribers are called in the order they subscribed, from a snapshot.
/// </summary>
public class GameStream
{
    List<Subscription> subscriptions = new List<Subscription>();

    public void Publish(object e)
    {
        foreach (var s in subscriptions)
        {
            if (!s.disposed)
            {
                s.onNext(e);
            }
        }
    }

    public IObservable<T> EventsOfType<T>()
    {
        return new Events<T>(this);
    }

    class Subscription : IDisposable
    {
        public Action<object> onNext;
        public bool disposed;
        public GameStream stream;

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            var list = new List<Subscription>(stream.subscriptions);
            list.Remove(this);
            stream.subscriptions = list;
        }
    }

    class Events<T> : IObservable<T>
    {
        readonly GameStream stream;

        public Events(GameStream stream) { this.stream = stream; }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var s = new Subscription { stream = stream, onNext = e => { if (e is T t) observer.OnNext(t); } };
            stream.subscriptions = new List<Subscription>(stream.subscriptions) { s };
            return s;
        }
    }
}
