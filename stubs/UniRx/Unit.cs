// Stand-in for UniRx's Unit: the value of an event that carries no data.
using System;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other)
        {
            return true;
        }

        public override string ToString()
        {
            return "()";
        }
    }
}
