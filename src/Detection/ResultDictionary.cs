/*
 * Stores result records under a key built from two element ids, which can be given as ints,
 * ElementIds, Elements, ElemWraps or a record's own two ElemWraps. Every such overload goes
 * through one of the private CreateIdPair builders. These build an UnorderedIdPair when
 * RequireUnorderedIdPair is set and a plain IdPair otherwise, so keys built on insert and on
 * lookup agree. Members that take an IdPair directly apply the same flag by throwing
 * ArgumentException for any key that is not an UnorderedIdPair. The flag is read on every call, so
 * it governs only keys built after it is set.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    public class ResultDictionary : IDictionary<IdPair, IResultRecord>
    {
        /// <summary>
        /// Backing store created in the constructor; every member reads or writes it, and the class
        /// keeps no other storage.
        /// </summary>
        private readonly IDictionary<IdPair, IResultRecord> dict;

        /// <summary>
        /// When true, keys built here are UnorderedIdPair and the indexer, Add, ContainsKey and
        /// TryGetValue overloads that take an IdPair reject any other key type; when false, keys
        /// come from IdPair.Create and IdPair keys are accepted as given.
        /// </summary>
        public bool RequireUnorderedIdPair { get; set; }

        /// <summary>
        /// This and the other explicit collection members pass straight to the backing dictionary
        /// without the key-type check.
        /// </summary>
        void ICollection<KeyValuePair<IdPair, IResultRecord>>.CopyTo(KeyValuePair<IdPair, IResultRecord>[] array, int index)
        {
            dict.CopyTo(array, index);
        }

        public int Count { get { return dict.Count; } }

        /// <summary>
        /// Never assigned after initialization, so IsReadOnly always reports false.
        /// </summary>
        private readonly bool isReadOnly = false;

        public bool IsReadOnly { get { return isReadOnly; } }

        public ICollection<IdPair> Keys { get { return dict.Keys; } }

        public ICollection<IResultRecord> Values { get { return dict.Values; } }

        bool ICollection<KeyValuePair<IdPair, IResultRecord>>.Contains(KeyValuePair<IdPair, IResultRecord> keyValuePair)
        {
            return dict.Contains(keyValuePair);
        }

        public bool ContainsKey(IdPair key)
        {
            // Rejects keys of the wrong pair type up front, so a plain IdPair is not looked up
            // among stored UnorderedIdPair keys.
            if (RequireUnorderedIdPair && !(key is UnorderedIdPair))
            {
                throw new System.ArgumentException("参数类型不正确。");
            }
            return dict.ContainsKey(key);
        }

        /// <summary>
        /// The key comes from the same flag-driven builder used on insert, so this overload needs
        /// no type check of its own; with the flag set, for example, (3, 9) is built as an
        /// UnorderedIdPair.
        /// </summary>
        public bool ContainsKey(int idValue1, int idValue2)
        {
            var key = CreateIdPair(idValue1, idValue2);
            return dict.ContainsKey(key);
        }

        public bool ContainsKey(Autodesk.Revit.DB.ElementId id1, Autodesk.Revit.DB.ElementId id2)
        {
            var key = CreateIdPair(id1, id2);
            return dict.ContainsKey(key);
        }

        /// <summary>
        /// Reads Id from both elements, so a null element throws NullReferenceException here rather
        /// than ArgumentException.
        /// </summary>
        public bool ContainsKey(Autodesk.Revit.DB.Element elem1, Autodesk.Revit.DB.Element elem2)
        {
            var key = CreateIdPair(elem1, elem2);
            return dict.ContainsKey(key);
        }

        public bool ContainsKey(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            var key = CreateIdPair(elemWrap1, elemWrap2);
            return dict.ContainsKey(key);
        }

        /// <summary>
        /// Keys on the record's ElemWrap1 and ElemWrap2 id values, the same key Add(IResultRecord)
        /// stores it under.
        /// </summary>
        public bool ContainsKey(IResultRecord resultRecord)
        {
            var key = CreateIdPair(resultRecord);
            return dict.ContainsKey(key);
        }
        
        public bool TryGetValue(IdPair key, out IResultRecord resultRecord)
        {
            if (RequireUnorderedIdPair && !(key is UnorderedIdPair))
            {
                throw new System.ArgumentException("参数类型不正确。");
            }
            return dict.TryGetValue(key, out resultRecord);
        }
       
        /// <summary>
        /// The getter throws KeyNotFoundException from the backing Dictionary for a missing key;
        /// the setter adds or overwrites, unlike Add, which throws on a duplicate.
        /// </summary>
        public IResultRecord this[IdPair key]
        {
            get
            {
                if (RequireUnorderedIdPair && !(key is UnorderedIdPair))
                {
                    throw new System.ArgumentException("参数类型不正确。");
                }
                return dict[key];
            }

            set
            {
                if (RequireUnorderedIdPair && !(key is UnorderedIdPair))
                {
                    throw new System.ArgumentException("参数类型不正确。");
                }
                dict[key] = value;
            }
        }

        /// <summary>
        /// Unlike the ContainsKey overloads, these route through the IdPair TryGetValue, so the
        /// type check also runs on the key CreateIdPair built.
        /// </summary>
        public bool TryGetValue(int idValue1, int idValue2, out IResultRecord resultRecord)
        {
            var key = CreateIdPair(idValue1, idValue2);
            return TryGetValue(key, out resultRecord);
        }

        public bool TryGetValue(Autodesk.Revit.DB.ElementId id1, Autodesk.Revit.DB.ElementId id2, out IResultRecord resultRecord)
        {
            var key = CreateIdPair(id1, id2);
            return TryGetValue(key, out resultRecord);
        }

        public bool TryGetValue(Autodesk.Revit.DB.Element elem1, Autodesk.Revit.DB.Element elem2, out IResultRecord resultRecord)
        {
            var key = CreateIdPair(elem1, elem2);
            return TryGetValue(key, out resultRecord);
        }

        public bool TryGetValue(ElemWrap elemWrap1, ElemWrap elemWrap2, out IResultRecord resultRecord)
        {
            var key = CreateIdPair(elemWrap1, elemWrap2);
            return TryGetValue(key, out resultRecord);
        }

        /// <summary>
        /// Routes through the public Add so the key-type check and the duplicate-key exception also
        /// apply to pairs added through the collection interface.
        /// </summary>
        void ICollection<KeyValuePair<IdPair, IResultRecord>>.Add(KeyValuePair<IdPair, IResultRecord> keyValuePair)
        {
            Add(keyValuePair.Key, keyValuePair.Value);
        }

        public void Add(IdPair key, IResultRecord record)
        {
            if (RequireUnorderedIdPair && !(key is UnorderedIdPair))
            {
                throw new System.ArgumentException("参数类型不正确。");
            }
            dict.Add(key, record);
        }

        /// <summary>
        /// Derives the key from the record itself; adding a second record with the same two ids
        /// throws ArgumentException from the backing Dictionary.
        /// </summary>
        public void Add(IResultRecord resultRecord)
        {
            var key = CreateIdPair(resultRecord.ElemWrap1, resultRecord.ElemWrap2);
            Add(key, resultRecord);
        }

        /// <summary>
        /// Removes only when both key and value match the stored entry, and skips the key-type
        /// check.
        /// </summary>
        bool ICollection<KeyValuePair<IdPair, IResultRecord>>.Remove(KeyValuePair<IdPair, IResultRecord> item)
        {
            return dict.Remove(item);
        }

        /// <summary>
        /// Explicitly implemented, so the public Remove overloads cast this to the interface to
        /// reach it; the key goes through AssertNotNull but not through the pair-type check.
        /// </summary>
        bool IDictionary<IdPair, IResultRecord>.Remove(IdPair key)
        {
            key.AssertNotNull("key");
            return dict.Remove(key);
        }

        public bool Remove(Autodesk.Revit.DB.ElementId id1, Autodesk.Revit.DB.ElementId id2)
        {
            var key = CreateIdPair(id1, id2);
            return ((IDictionary<IdPair, IResultRecord>)this).Remove(key);
        }

        public bool Remove(Autodesk.Revit.DB.Element elem1, Autodesk.Revit.DB.Element elem2)
        {
            var key = CreateIdPair(elem1, elem2);
            return ((IDictionary<IdPair, IResultRecord>)this).Remove(key);
        }

        public bool Remove(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            var key = CreateIdPair(elemWrap1, elemWrap2);
            return ((IDictionary<IdPair, IResultRecord>)this).Remove(key);
        }

        public bool Remove(IResultRecord resultRecord)
        {
            var key = CreateIdPair(resultRecord);
            return ((IDictionary<IdPair, IResultRecord>)this).Remove(key);
        }
        
        public void Clear()
        {
            dict.Clear();
        }

        public IEnumerator<KeyValuePair<IdPair, IResultRecord>> GetEnumerator()
        {
            return dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        

        /// <summary>
        /// Starts empty with RequireUnorderedIdPair false; ResultIndex sets the flag right after
        /// construction, before any record is added.
        /// </summary>
        public ResultDictionary()
        {
            dict = new Dictionary<IdPair, IResultRecord>();
        }
        
        /// <summary>
        /// Each builder passes its two ids in argument order; only the flag decides between
        /// UnorderedIdPair.Create and IdPair.Create, so any ordering behaviour comes from those
        /// types.
        /// </summary>
        private IdPair CreateIdPair(int a, int b)
        {
            return RequireUnorderedIdPair
                ? (IdPair)UnorderedIdPair.Create(a, b)
                : IdPair.Create(a, b);
        }

        private IdPair CreateIdPair(ElementId a, ElementId b)
        {
            return RequireUnorderedIdPair
                ? (IdPair)UnorderedIdPair.Create(a, b)
                : IdPair.Create(a, b);
        }

        private IdPair CreateIdPair(Element a, Element b)
        {
            return RequireUnorderedIdPair
                ? (IdPair)UnorderedIdPair.Create(a.Id, b.Id)
                : IdPair.Create(a.Id, b.Id);
        }


        /// <summary>
        /// ElemWrap keys use IdValue, not LinkInstanceIdValue; the link-instance ids are grouped
        /// one level up, in ResultIndex.
        /// </summary>
        private IdPair CreateIdPair(ElemWrap a, ElemWrap b)
        {
            return RequireUnorderedIdPair
                ? (IdPair)UnorderedIdPair.Create(a.IdValue, b.IdValue)
                : IdPair.Create(a.IdValue, b.IdValue);
        }

        private IdPair CreateIdPair(IResultRecord a)
        {
            return RequireUnorderedIdPair
                ? (IdPair)UnorderedIdPair.Create(a.ElemWrap1.IdValue, a.ElemWrap2.IdValue)
                : IdPair.Create(a.ElemWrap1.IdValue, a.ElemWrap2.IdValue);
        }
    }
}
