// Stand-in for UniRx's Subject<T>: OnNext passes a value to every current subscriber.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (IObserver<T> observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public void OnError(Exception error)
        {
            foreach (IObserver<T> observer in observers.ToArray())
            {
                observer.OnError(error);
            }
        }

        /// <summary>
        /// Unlike UniRx's Subject, this one does not stop here: later subscribers are still added
        /// and still get later OnNext values.
        /// </summary>
        public void OnCompleted()
        {
            foreach (IObserver<T> observer in observers.ToArray())
            {
                observer.OnCompleted();
            }
            observers.Clear();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }
    }

    internal sealed class Disposable : IDisposable
    {
        Action dispose;

        public Disposable(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            Action action = dispose;
            dispose = null;
            if (action != null)
            {
                action();
            }
        }
    }
}
