// Stand-in for UniRx's Observable.Timer/Interval and the Subscribe(Action) extension.
// Timers run on the engine's frames (Engine.Ticked) in engine time (Time.time), so they hold while paused.
using System;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new TimerObservable(dueTime, null);
        }

        public static IObservable<long> Interval(TimeSpan period)
        {
            return new TimerObservable(period, period);
        }

        sealed class TimerObservable : IObservable<long>
        {
            readonly TimeSpan dueTime;
            readonly TimeSpan? period;

            public TimerObservable(TimeSpan dueTime, TimeSpan? period)
            {
                this.dueTime = dueTime;
                this.period = period;
            }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                double due = Time.time + Math.Max(0, dueTime.TotalSeconds);
                long count = 0;
                Action tick = null;
                Disposable subscription = new Disposable(() => Engine.Ticked -= tick);
                tick = () =>
                {
                    if (Time.time + 1e-4 < due)
                    {
                        return;
                    }
                    if (period == null)
                    {
                        subscription.Dispose();
                        observer.OnNext(0);
                        observer.OnCompleted();
                        return;
                    }
                    due += Math.Max(0, period.Value.TotalSeconds);
                    observer.OnNext(count++);
                };
                Engine.Ticked += tick;
                return subscription;
            }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            ActionObserver<T> observer = new ActionObserver<T>(onNext);
            observer.Attach(source.Subscribe(observer));
            return observer;
        }

        sealed class ActionObserver<T> : IObserver<T>, IDisposable
        {
            Action<T> onNext;
            IDisposable subscription;
            bool disposed;

            public ActionObserver(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void Attach(IDisposable subscription)
            {
                this.subscription = subscription;
                if (disposed)
                {
                    subscription.Dispose();
                }
            }

            public void OnNext(T value)
            {
                if (!disposed)
                {
                    onNext(value);
                }
            }

            public void OnError(Exception error)
            {
                throw error;
            }

            public void OnCompleted()
            {
                Dispose();
            }

            public void Dispose()
            {
                disposed = true;
                if (subscription != null)
                {
                    subscription.Dispose();
                }
            }
        }
    }
}
