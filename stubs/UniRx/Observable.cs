// Stand-in for UniRx: Observable factories and the operators the game chains, timed on the engine's frames.
using System;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Create<T>(o =>
        {
            var all = new CompositeDisposable();
            // Only values are forwarded and completion of the sources is dropped, so the merged
            // stream never completes, unlike UniRx, which completes once all sources have.
            foreach (var s in sources) all.Add(s.Subscribe(o.OnNext));
            return all;
        });

        public static IObservable<long> EveryUpdate() => Create<long>(o => { long frame = 0; return FrameLoop.Register(() => o.OnNext(frame++)); });

        public static IObservable<long> Interval(TimeSpan period) => Create<long>(o =>
        {
            long count = 0;
            double span = Math.Max(period.TotalSeconds, 1e-6), next = FrameLoop.Now + span;
            return FrameLoop.Register(() => { while (FrameLoop.Now + 1e-6 >= next) { next += span; o.OnNext(count++); } });
        });
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new AnonymousObserver<T>(onNext));

        public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext) =>
            source.Subscribe(x => onNext(x, state));

        public static IDisposable SubscribeWithState2<T, TState1, TState2>(this IObservable<T> source, TState1 state1, TState2 state2, Action<T, TState1, TState2> onNext) =>
            source.Subscribe(x => onNext(x, state1, state2));

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Observable.Create<T>(o =>
            source.Subscribe(new AnonymousObserver<T>(x => { if (predicate(x)) o.OnNext(x); }, o.OnCompleted)));

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Observable.Create<TResult>(o =>
            source.Subscribe(new AnonymousObserver<T>(x => o.OnNext(selector(x)), o.OnCompleted)));

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => source.Select(_ => Unit.Default);

        public static IObservable<T> Merge<T>(this IObservable<T> source, params IObservable<T>[] others) => Observable.Merge(others.Prepend(source).ToArray());

        /// <summary>
        /// The scheduler is ignored and subscription happens at once, where UniRx defers it to the
        /// scheduler.
        /// </summary>
        public static IObservable<T> SubscribeOn<T>(this IObservable<T> source, IScheduler scheduler) => source;

        // Passes the first count values, then completes and drops the upstream subscription.
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Observable.Create<T>(o =>
        {
            int left = count;
            IDisposable upstream = null;
            upstream = source.Subscribe(new AnonymousObserver<T>(x =>
            {
                if (left <= 0) return;
                o.OnNext(x);
                if (--left == 0) { o.OnCompleted(); upstream?.Dispose(); }
            }, o.OnCompleted));
            // A count of zero or less only disposes the upstream and sends no completion of its
            // own, whereas UniRx returns an empty sequence for zero that completes at once.
            if (left <= 0) upstream.Dispose();
            return upstream;
        });

        // Emits the latest value once the source has been quiet for dueTime of simulated time.
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => Observable.Create<T>(o =>
        {
            T latest = default;
            double due = 0;
            FrameLoop.Entry timer = null;
            // Completion is passed on at once without first emitting a pending value, unlike
            // UniRx, which emits that value before completing.
            var upstream = source.Subscribe(new AnonymousObserver<T>(x =>
            {
                latest = x;
                due = FrameLoop.Now + dueTime.TotalSeconds;
                if (timer != null && !timer.dead) return;
                timer = FrameLoop.Register(() =>
                {
                    if (FrameLoop.Now + 1e-6 < due) return;
                    timer.Dispose();
                    var v = latest; latest = default;
                    o.OnNext(v);
                });
            }, o.OnCompleted));
            return new Disposable(() => { upstream.Dispose(); timer?.Dispose(); });
        });

        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable { container.Add(disposable); return disposable; }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            GetOrAdd<ObservableDestroyTrigger>(component).disposables.Add(disposable);
            return disposable;
        }

        internal static T GetOrAdd<T>(Component c) where T : Component, new()
        {
            var t = c.gameObject.GetComponent<T>();
            return t != null ? t : c.gameObject.AddComponent<T>();
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable disposables = new CompositeDisposable();
        void OnDestroy() => disposables.Dispose();
    }
}
