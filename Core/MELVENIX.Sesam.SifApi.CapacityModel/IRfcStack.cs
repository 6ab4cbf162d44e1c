using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Stack of turning points used by the rain-flow counters: peeks and pops at both ends.
    /// </summary>
    public interface IRfcStack<T> : IEnumerable<T>
    {
        void Peek(out T x1, out T x2, out T x3, out T x4);
        void PeekThree(out T x2, out T x3, out T x4);
        void PeekTwo(out T x3, out T x4);
        void PeekLast(out T x4);
        void PeekFirst(out T x4);
        void Pop();
        void PopFirst();
        void PopLast();
        void PopNextToLast();
        void Push(T entry);
        int Count();
        void Clear();
        List<T> ToList();
        IEnumerator<T> GetEnumerator();
    }
}
