// Stand-in for UniRx's ReactiveProperty<T>: a value that tells its subscribers about each change.
// It is saved with BinaryFormatter inside the player data, so only the value is serialized.
using System;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T value;

        [NonSerialized]
        Subject<T> changed;

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                if (changed != null)
                {
                    changed.OnNext(value);
                }
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (changed == null)
            {
                changed = new Subject<T>();
            }
            IDisposable subscription = changed.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public override string ToString()
        {
            return value == null ? "null" : value.ToString();
        }
    }
}
