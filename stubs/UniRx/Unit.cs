// Stand-in for UniRx's Unit: the value of an event that carries no data.
using System;

namespace UniRx
{
    [Serializable]
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }
}
