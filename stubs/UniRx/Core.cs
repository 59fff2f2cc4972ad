// Stand-in for UniRx: Unit, disposables, subjects, reactive containers and the frame clock they run on.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace UniRx
{
    public struct Unit { public static readonly Unit Default = new Unit(); }

    internal sealed class Disposable : IDisposable
    {
        Action action;
        public Disposable(Action action) { this.action = action; }
        public void Dispose() { var a = action; action = null; a?.Invoke(); }
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();
        bool disposed;
        /// <summary>
        /// A null item is stored here and only fails when the composite is cleared or disposed,
        /// whereas UniRx throws ArgumentNullException in Add.
        /// </summary>
        public void Add(IDisposable item) { if (disposed) item.Dispose(); else items.Add(item); }
        public void Clear() { var old = items.ToArray(); items.Clear(); foreach (var d in old) d.Dispose(); }
        public void Dispose() { disposed = true; Clear(); }
    }

    internal sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext; readonly Action onCompleted;
        bool stopped;
        public AnonymousObserver(Action<T> onNext, Action onCompleted = null) { this.onNext = onNext; this.onCompleted = onCompleted; }
        public void OnNext(T value) { if (!stopped) onNext(value); }
        public void OnError(Exception e) => throw e;
        public void OnCompleted() { if (!stopped) { stopped = true; onCompleted?.Invoke(); } }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> s) { subscribe = s; }
        public IDisposable Subscribe(IObserver<T> o) => subscribe(o);
    }

    // Calls observers from a snapshot, skipping any disposed meanwhile.
    public sealed class Subject<T> : IObservable<T>
    {
        sealed class Entry { public IObserver<T> observer; public bool dead; }
        List<Entry> entries = new List<Entry>();

        /// <summary>
        /// This Subject is not an IObserver and has no OnError, unlike UniRx's, so it cannot be
        /// handed to another observable's Subscribe as an observer.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            var e = new Entry { observer = observer };
            entries = new List<Entry>(entries) { e };
            return new Disposable(() => { e.dead = true; entries = entries.FindAll(x => x != e); });
        }

        public void OnNext(T value) { foreach (var e in entries) if (!e.dead) e.observer.OnNext(value); }
        /// <summary>
        /// Completion is not remembered: a later Subscribe gets no OnCompleted and a later OnNext
        /// still reaches it, whereas a completed UniRx Subject completes new subscribers at once
        /// and ignores further values.
        /// </summary>
        public void OnCompleted() { var old = entries; entries = new List<Entry>(); foreach (var e in old) if (!e.dead) e.observer.OnCompleted(); }
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;
        readonly Subject<T> changed = new Subject<T>();
        public ReactiveProperty() { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value { get => value; set { if (!EqualityComparer<T>.Default.Equals(this.value, value)) { this.value = value; changed.OnNext(value); } } }

        public IDisposable Subscribe(IObserver<T> observer) { observer.OnNext(value); return changed.Subscribe(observer); }
    }

    public class ReactiveCollection<T> : Collection<T>
    {
        readonly Subject<int> countChanged = new Subject<int>();
        public IObservable<int> ObserveCountChanged() => countChanged;
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); countChanged.OnNext(Count); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); countChanged.OnNext(Count); }
        protected override void ClearItems() { int n = Count; base.ClearItems(); if (n > 0) countChanged.OnNext(0); }
    }

    public class ReactiveDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        readonly Dictionary<TKey, TValue> inner = new Dictionary<TKey, TValue>();
        readonly Subject<int> countChanged = new Subject<int>();

        public int Count => inner.Count;
        public Dictionary<TKey, TValue>.ValueCollection Values => inner.Values;
        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
        public bool TryGetValue(TKey key, out TValue value) => inner.TryGetValue(key, out value);
        public TValue this[TKey key] { get => inner[key]; set { int n = Count; inner[key] = value; if (Count != n) countChanged.OnNext(Count); } }
        public void Add(TKey key, TValue value) { inner.Add(key, value); countChanged.OnNext(Count); }
        public void Clear() { int n = Count; inner.Clear(); if (n > 0) countChanged.OnNext(0); }
        public IObservable<int> ObserveCountChanged() => countChanged;
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => inner.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => inner.GetEnumerator();
    }

    public interface IScheduler { }

    public static class Scheduler
    {
        sealed class FrameScheduler : IScheduler { }
        public static readonly IScheduler MainThreadIgnoreTimeScale = new FrameScheduler();
    }

    // Per-frame callbacks and a clock summing frame dt, driven by the engine's frame loop.
    internal static class FrameLoop
    {
        internal sealed class Entry : IDisposable { public Action tick; public bool dead; public void Dispose() => dead = true; }
        static List<Entry> entries = new List<Entry>();
        static double now;
        static bool hooked;

        public static double Now { get { Hook(); return now; } }
        public static Entry Register(Action tick) { Hook(); var e = new Entry { tick = tick }; entries.Add(e); return e; }

        // Re-hooks after a reset.
        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.TweenUpdate -= Advance; Engine.TweenUpdate += Advance; Engine.RxUpdate -= Tick; Engine.RxUpdate += Tick; Engine.OnReset -= Reset; Engine.OnReset += Reset;
        }

        static void Advance(float dt) => now += dt;

        static void Tick() { foreach (var e in entries.ToArray()) if (!e.dead) e.tick(); entries.RemoveAll(e => e.dead); }

        static void Reset() { entries.ForEach(e => e.dead = true); entries = new List<Entry>(); now = 0; hooked = false; }
    }
}
