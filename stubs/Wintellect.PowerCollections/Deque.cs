// Replacement for Wintellect.PowerCollections' Deque<T> (package not served here): a double-ended queue, called members only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    [Serializable]
    public class Deque<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public void AddToBack(T item)
        {
            items.Add(item);
        }

        public T RemoveFromBack()
        {
            if (items.Count == 0)
            {
                throw new InvalidOperationException("The deque is empty.");
            }
            var item = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return item;
        }

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
