// Stand-in for UniRx: Unit, Subject, ReactiveProperty, Subscribe, Merge and the time operators (Delay,
// DelayFrame, TimerFrame), which count seconds and frames on the engine's frame clock (Engine.Ticked), never on threads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static Unit Default => default(Unit);
    }

    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            foreach (var o in observers.ToArray()) o.OnError(error);
            observers.Clear();
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            foreach (var o in observers.ToArray()) o.OnCompleted();
            observers.Clear();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            // Subscribing after an OnError gets OnCompleted here; UniRx's Subject passes the
            // stored error to OnError instead.
            if (stopped) { observer.OnCompleted(); return Disposable.Empty; }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }
    }

    // A value whose changes are pushed; a new subscriber gets the current value first.
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly Subject<T> changed = new Subject<T>();
        T value;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changed.Subscribe(observer);
        }
    }

    static class Disposable
    {
        public static readonly IDisposable Empty = new Anonymous(null);
        public static IDisposable Create(Action dispose) => new Anonymous(dispose);

        sealed class Anonymous : IDisposable
        {
            Action dispose;
            public Anonymous(Action dispose) { this.dispose = dispose; }
            public void Dispose() { var d = dispose; dispose = null; d?.Invoke(); }
        }
    }

    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> next;
        readonly Action<Exception> error;
        readonly Action completed;
        public AnonymousObserver(Action<T> next, Action<Exception> error, Action completed)
        { this.next = next; this.error = error; this.completed = completed; }
        public void OnNext(T value) => next(value);
        public void OnError(Exception e) { if (error != null) error(e); else throw e; }
        public void OnCompleted() => completed?.Invoke();
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
            => source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
    }

    public static class DisposableExtensions
    {
        // Disposes the subscription when the component's GameObject is destroyed.
        public static T AddTo<T>(this T disposable, Component gameComponent) where T : IDisposable
        {
            if (gameComponent == null) { disposable.Dispose(); return disposable; }
            Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(gameComponent.gameObject).Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }

    public static class Observable
    {
        internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => new AnonymousObservable<T>(subscribe);

        // Emits 0 and completes after the given number of frames.
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) => Create<long>(o =>
            FrameClock.AfterFrames(dueTimeFrameCount, () => { o.OnNext(0L); o.OnCompleted(); }));

        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Create<T>(o =>
        {
            var all = new List<IObservable<T>> { first };
            all.AddRange(seconds);
            int left = all.Count;
            var subs = new List<IDisposable>();
            foreach (var s in all)
                subs.Add(s.Subscribe(new AnonymousObserver<T>(o.OnNext, o.OnError, () => { if (--left == 0) o.OnCompleted(); })));
            return Disposable.Create(() => subs.ForEach(d => d.Dispose()));
        });

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
            => Shift(source, next => FrameClock.AfterSeconds(dueTime.TotalSeconds, next));

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
            => Shift(source, next => FrameClock.AfterFrames(frameCount, next));

        // Each value and the completion are passed on later, as the clock decides; errors at once.
        static IObservable<T> Shift<T>(IObservable<T> source, Func<Action, IDisposable> later) => Create<T>(o =>
        {
            var pending = new List<IDisposable>();
            var sub = source.Subscribe(new AnonymousObserver<T>(
                v => pending.Add(later(() => o.OnNext(v))),
                o.OnError,
                () => pending.Add(later(o.OnCompleted))));
            return Disposable.Create(() => { sub.Dispose(); pending.ForEach(d => d.Dispose()); });
        });
    }

    // The timers of the operators above, on the engine's frame clock.
    static class FrameClock
    {
        sealed class Timer
        {
            public int born, dueFrame;
            public double seconds, elapsed;
            public Action action;
        }

        static readonly List<Timer> timers = new List<Timer>();
        static int lastFrame;

        // Time.frameCount going back means Engine.Load made a new world: the old world's timers go with it.
        static void CheckReload()
        {
            if (Time.frameCount < lastFrame) timers.Clear();
            lastFrame = Time.frameCount;
        }

        // From the next frame on, counting Time.deltaTime.
        public static IDisposable AfterSeconds(double seconds, Action action)
            => Add(new Timer { born = Time.frameCount, dueFrame = -1, seconds = seconds, action = action });

        // In the frame that is `frames` frames after this one.
        public static IDisposable AfterFrames(int frames, Action action)
            => Add(new Timer { born = Time.frameCount, dueFrame = Time.frameCount + Math.Max(frames, 1), action = action });

        static IDisposable Add(Timer t)
        {
            CheckReload();
            timers.Add(t);
            Engine.Ticked -= Tick; // exactly one subscription, even if the engine cleared its handlers on a reload
            Engine.Ticked += Tick;
            return Disposable.Create(() => timers.Remove(t));
        }

        static void Tick()
        {
            CheckReload();
            foreach (var t in timers.ToArray())
            {
                if (t.born == Time.frameCount || !timers.Contains(t)) continue;
                if (t.dueFrame >= 0 ? Time.frameCount < t.dueFrame : (t.elapsed += Time.deltaTime) + 1e-4 < t.seconds) continue;
                timers.Remove(t);
                try { t.action(); }
                catch (Exception e) { Engine.ExceptionCount++; Debug.LogException(e); }
            }
        }
    }
}

namespace UniRx.Triggers
{
    // The hidden component that reports its GameObject's destruction (the engine calls OnDestroy).
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        readonly Subject<Unit> onDestroy = new Subject<Unit>();
        bool destroyed;

        void OnDestroy()
        {
            destroyed = true;
            onDestroy.OnNext(Unit.Default);
            onDestroy.OnCompleted();
        }

        public IObservable<Unit> OnDestroyAsObservable() => Observable.Create<Unit>(o =>
        {
            if (!destroyed) return onDestroy.Subscribe(o);
            o.OnNext(Unit.Default);
            o.OnCompleted();
            return Disposable.Empty;
        });
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            return trigger.OnDestroyAsObservable();
        }
    }
}

namespace UniRx.Toolkit
{
    // A pool of components: rented instances are active, returned ones inactive and kept for the next Rent.
    public abstract class ObjectPool<T> where T : Component
    {
        readonly Queue<T> queue = new Queue<T>();

        protected abstract T CreateInstance();

        public T Rent()
        {
            var instance = queue.Count > 0 ? queue.Dequeue() : CreateInstance();
            instance.gameObject.SetActive(true);
            return instance;
        }

        /// <summary>
        /// No null check and no maximum pool size here: a null instance fails on gameObject,
        /// whereas UniRx's ObjectPool.Return throws ArgumentNullException and throws
        /// InvalidOperationException when MaxPoolCount is reached.
        /// </summary>
        public void Return(T instance)
        {
            instance.gameObject.SetActive(false);
            queue.Enqueue(instance);
        }

        // Fills the pool up to preloadCount, making `threshold` instances a frame; emits once when full.
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold) => Observable.Create<Unit>(o =>
        {
            IDisposable next = null;
            bool stopped = false;
            void Batch()
            {
                for (int i = 0; i < Math.Max(threshold, 1) && queue.Count < preloadCount; i++) Return(CreateInstance());
                if (queue.Count < preloadCount) { if (!stopped) next = FrameClock.AfterFrames(1, Batch); return; }
                o.OnNext(Unit.Default);
                o.OnCompleted();
            }
            Batch();
            return Disposable.Create(() => { stopped = true; next?.Dispose(); });
        });
    }
}
