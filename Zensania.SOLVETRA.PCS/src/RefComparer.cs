using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Zensania.SOLVETRA.PCS
{
    /// <summary>
    /// Compares by reference, so items that are equal by value stay distinct keys.
    /// </summary>
    internal sealed class RefComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y) => ReferenceEquals(x, y);

        public int GetHashCode(T obj) => RuntimeHelpers.GetHashCode(obj);
    }
}
