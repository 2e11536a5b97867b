/*
 * Dictionary that raises CollectionChanged and PropertyChanged when entries are added, replaced,
 * removed or cleared, so WPF bindings can follow it. The hiding Add, Remove, Clear and indexers
 * call the base operation and then report the change. Event positions come from _mChangedIndex,
 * which GetItem sets by walking the enumeration order until it meets the key. Entries can also be
 * read and written by their place in that order through the int indexer. Members are hidden with
 * new rather than overridden, so calls through a Dictionary or IDictionary reference reach the
 * base directly and raise no events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MainUi.GuiCommon
{
    [Serializable]
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region  构造器

        public ObservableDictionary()
        {
        }

        /// <summary>
        /// Initializes a new instance of ObservableDictionary with a specific capacity.
        /// </summary>
        /// <param name="capacity">The capacity.</param>
        public ObservableDictionary(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of ObservableDictionary.
        /// </summary>
        /// <param name="source">The source dictionary.</param>
        public ObservableDictionary(Dictionary<TKey, TValue> source)
        {
            // Copies each entry through the hiding Add; no handler can be attached yet during
            // construction, so these additions notify nobody.
            foreach (KeyValuePair<TKey, TValue> item in source)
            {
                this.Add(item.Key, item.Value);
            }
        }
        #endregion

        /// <summary>
        /// Enumeration position of the key last searched by GetItem, or Count when it was not
        /// found; Add, Remove and SetValue read it right after calling GetItem, so it only holds
        /// for that moment.
        /// </summary>
        private int _mChangedIndex;

        #region 公有方法+

        #region 事件
        /// <summary>
        /// Collection changed event.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region 索引器

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="key">Key</param>
        public new TValue this[TKey key]
        {
            // Unlike the base indexer, reading a missing key gives default(TValue) instead of
            // throwing, and writing a missing key adds it.
            get { return GetValue(key); }
            set { this.SetValue(key, value); }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">the index</param>
        public TValue this[int index]
        {
            // When TKey is int, overload resolution prefers this non-generic indexer, so dict[1]
            // works by position, not by key.
            get { return GetValueByIndex(index); }
            set { this.SetValueByIndex(index, value); }
        }
        #endregion

        #region 方法


        /// <summary>
        /// Raises the CollectionChange event if needed.
        /// </summary>
        /// <param name="e">Event arguments that will be used for the event.</param>
        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Raises a PropertyChangeEvent if needed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changes.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IDictionary 与 ICollection的实现

        /// <summary>
        /// 实现字典的Add()方法。
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value.</param>
        public new void Add(TKey key, TValue value)
        {
            base.Add(key, value);
            // GetItem runs after base.Add so it finds the new pair and leaves its position in
            // _mChangedIndex; e.g. if the new key is enumerated third, index 2 is reported.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, GetItem(key), this._mChangedIndex));
            OnPropertyChanged("Keys");
            OnPropertyChanged("Values");
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Implements the IDictionary.Clear()方法。
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            // Clear sends a single Reset, which lists no removed items.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            OnPropertyChanged("Keys");
            OnPropertyChanged("Values");
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Clone
        /// </summary>
        public ObservableDictionary<TKey, TValue> Clone()
        {
            // The copy is sized to Count and filled through Add; it starts with no event
            // subscribers of its own.
            var newList = new ObservableDictionary<TKey, TValue>(this.Count);
            foreach (var item in this)
            {
                newList.Add(item.Key, item.Value);
            }
            return newList;
        }

        /// <summary>
        /// Implements the IDictionary.Remove方法。
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>是否删除</returns>
        public new bool Remove(TKey key)
        {
            // The pair and its position are captured before base.Remove, because afterwards
            // GetItem can no longer find the key; for an absent key nothing is raised and false is
            // returned.
            var item = GetItem(key);
            if (base.Remove(key))
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, this._mChangedIndex));
                OnPropertyChanged("Keys");
                OnPropertyChanged("Values");
                OnPropertyChanged("Count");
                return true;
            }
            return false;
        }

        /// <summary>
        /// 返回字典中条目的数量。此属性的直接访问。
        /// </summary>
        public new int Count
        {
            get { return base.Count; }
        }

        /// <summary>
        /// 返回Keys集合。字典，直接访问此属性。
        /// </summary>
        public new Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get { return base.Keys; }
        }

        /// <summary>
        /// Implements the IDictionary.Values property.
        /// </summary>
        public new Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return base.Values; }
        }

        #endregion

        #endregion

        #region 私有方法

        /// <summary>
        /// 以index取值
        /// </summary>
        private TValue GetValueByIndex(int index)
        {
            // Counts up to index and then fetches that element with ElementAt, so each lookup is a
            // linear scan; a negative index or one of Count or more falls through to
            // default(TValue).
            for (var i = 0; i < Count; i++)
            {
                if (i == index)
                {
                    return this.ElementAt(i).Value;
                }
            }
            return default(TValue);
        }

        /// <summary>
        /// 根据Index设置对应的value
        /// </summary>
        private void SetValueByIndex(int index, TValue value)
        {
            try
            {
                // An index past the end yields a default pair, so SetValue gets default(TKey): for
                // a reference key the ArgumentNullException from ContainsKey is swallowed below,
                // while for an int key the entry for key 0 is set or added.
                var item = this.ElementAtOrDefault(index);
                SetValue(item.Key, value);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// 取值。
        /// </summary>
        private TValue GetValue(TKey key)
        {
            if (base.ContainsKey(key))
            {
                return base[key];
            }
            return default(TValue);
        }

        /// <summary>
        /// 设置值。
        /// </summary>
        private void SetValue(TKey key, TValue value)
        {
            // Writing an absent key becomes an Add, so it sends an Add notification and Keys and
            // Count updates rather than a Replace.
            if (!base.ContainsKey(key))
            {
                this.Add(key, value);
                return;
            }

            var oldItem = GetItem(key);
            // The position is saved before the second GetItem call overwrites _mChangedIndex; both
            // calls find the key at the same place.
            var oldindex = this._mChangedIndex;
            base[key] = value;
            var newItem = GetItem(key);
            // Only Values and Item[] are reported, because a replace leaves the key set and Count
            // unchanged.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItem, oldItem, oldindex));
            OnPropertyChanged("Values");
            OnPropertyChanged("Item[]");
        }

        /// <summary>
        /// 获取键值对
        /// </summary>
        private KeyValuePair<TKey, TValue> GetItem(TKey key)
        {
            // Resets the shared counter and then advances it once per non-matching key; when no
            // key matches it ends at Count and a default pair is returned.
            this._mChangedIndex = 0;
            foreach (var item in this)
            {
                var temp = item.Key;
                if (temp.Equals(key))
                {
                    return item;
                }
                this._mChangedIndex++;
            }
            return default(KeyValuePair<TKey, TValue>);
        }

        /// <summary>
        /// 根据key 取 位置
        /// </summary>
        private int GetIndexByKey(TKey key)
        {
            // Same scan as GetItem but leaves _mChangedIndex untouched; returns -1 when the key is
            // absent.
            var index = 0;
            foreach (var item in this)
            {
                if (item.Key.Equals(key))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        #endregion
    }
}
