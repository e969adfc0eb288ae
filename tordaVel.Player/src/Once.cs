/*
 * Caches the first result of each delegate so that later calls with an equal delegate reuse it,
 * with one shared lock around every lookup and run.
 */
using System;
using System.Collections.Generic;

namespace tordaVel.Player
{
    public static class Once<TValue>
    {
        public static TValue Get(Func<TValue> func)
        {
            lock (locker)
            {
                TValue value;
                if (!values.TryGetValue(func, out value))
                {
                    // If this throws, nothing is stored, so the next call runs it again.
                    value = func();
                    values.Add(func, value);
                }
                return value;
            }
        }
        static readonly object locker = new object();
        static readonly Dictionary<Func<TValue>, TValue> values = new Dictionary<Func<TValue>, TValue>();
    }
}
