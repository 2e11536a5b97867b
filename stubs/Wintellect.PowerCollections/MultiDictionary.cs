// Replacement for Wintellect.PowerCollections' MultiDictionary<TKey, TValue> (package not served here): a dictionary of keys to collections of values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    [Serializable]
    public class MultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
    {
        private readonly bool allowDuplicateValues;

        private readonly Dictionary<TKey, List<TValue>> items = new Dictionary<TKey, List<TValue>>();

        public MultiDictionary(bool allowDuplicateValues)
        {
            this.allowDuplicateValues = allowDuplicateValues;
        }

        public int Count => items.Count;

        public void Add(TKey key, TValue value)
        {
            if (!items.TryGetValue(key, out var values))
            {
                values = new List<TValue>();
                items.Add(key, values);
            }
            if (!allowDuplicateValues)
            {
                var index = values.FindIndex(v => EqualityComparer<TValue>.Default.Equals(v, value));
                if (index >= 0)
                {
                    values[index] = value;
                    return;
                }
            }
            values.Add(value);
        }

        public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator()
        {
            foreach (var item in items)
            {
                yield return new KeyValuePair<TKey, ICollection<TValue>>(item.Key, item.Value.AsReadOnly());
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
