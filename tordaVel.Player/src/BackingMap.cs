/*
 * A keyed collection of key–value pairs that indexes each pair by its own key, so a duplicate key
 * is rejected on add.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace tordaVel.Player
{
    internal class BackingMap<TKey,TValue> : KeyedCollection<TKey, KeyValuePair<TKey,TValue>>
    {
        protected override TKey GetKeyForItem(KeyValuePair<TKey, TValue> item)
        {
            return item.Key;
        }
    }
}
