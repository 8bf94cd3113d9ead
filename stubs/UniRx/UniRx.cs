// Stand-in for UniRx: Observable.Start runs its work on a worker thread (registered with the engine as
// in-flight work), ObserveOnMainThread and MainThreadDispatcher deliver through the frame loop (Engine.Post).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
    public struct Unit { }

    public static class Observable
    {
        public static IObservable<Unit> Start(Action action) => Start(() => { action(); return default(Unit); });

        public static IObservable<T> Start<T>(Func<T> function)
        {
            var subject = new AsyncSubject<T>();
            Engine.BeginAsync();
            Task.Run(() =>
            {
                try
                {
                    T value;
                    try { value = function(); }
                    catch (Exception e) { subject.Finish(default, e); return; }
                    subject.Finish(value, null);
                }
                finally { Engine.EndAsync(); }
            });
            return subject;
        }

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => new MainThreadObservable<T>(source);

        // Holds the one result of Start and replays it to late subscribers.
        sealed class AsyncSubject<T> : IObservable<T>
        {
            readonly List<IObserver<T>> observers = new List<IObserver<T>>();
            bool done;
            T value;
            Exception error;

            internal void Finish(T v, Exception e)
            {
                IObserver<T>[] now;
                lock (observers) { value = v; error = e; done = true; now = observers.ToArray(); observers.Clear(); }
                foreach (var o in now) Notify(o);
            }

            void Notify(IObserver<T> o)
            {
                if (error != null) o.OnError(error);
                else { o.OnNext(value); o.OnCompleted(); }
            }

            public IDisposable Subscribe(IObserver<T> observer)
            {
                lock (observers) { if (!done) { observers.Add(observer); return Disposable.Empty; } }
                Notify(observer);
                return Disposable.Empty;
            }
        }

        sealed class MainThreadObservable<T> : IObservable<T>
        {
            readonly IObservable<T> source;
            public MainThreadObservable(IObservable<T> source) { this.source = source; }
            public IDisposable Subscribe(IObserver<T> observer) => source.Subscribe(new Observer<T>(
                v => Engine.Post(() => observer.OnNext(v)),
                e => Engine.Post(() => observer.OnError(e)),
                () => Engine.Post(observer.OnCompleted)));
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
            => source.Subscribe(new Observer<T>(onNext, onError, () => { }));
    }

    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> next; readonly Action<Exception> error; readonly Action completed;
        public Observer(Action<T> next, Action<Exception> error, Action completed) { this.next = next; this.error = error; this.completed = completed; }
        public void OnNext(T value) => next(value);
        public void OnError(Exception e) => error(e);
        public void OnCompleted() => completed();
    }

    sealed class Disposable : IDisposable
    {
        public static readonly Disposable Empty = new Disposable();
        public void Dispose() { }
    }

    public static class MainThreadDispatcher
    {
        static int mainThread = -1;

        public static void Initialize() => mainThread = Thread.CurrentThread.ManagedThreadId;

        // Runs at once on the main thread; from any other thread, at the start of the next frame.
        public static void Send(Action<object> action, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThread) action(state);
            else Engine.Post(() => action(state));
        }
    }
}
