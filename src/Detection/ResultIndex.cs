/*
 * Indexes result records in two levels: the outer map is keyed by the unordered pair of the two
 * elements' link-instance ids, and each value is a ResultDictionary keyed by the elements' own
 * ids. Lookups, adds and removals first build the instance pair, fetch the inner dictionary
 * through InternalGetItems and then pass the same ElemWraps or record to it. An inner dictionary
 * is created only on Add, and when both instance ids are equal it is switched to unordered element
 * keys before any record goes in. Whole instance groups can be listed or dropped by a single
 * instance id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    public class ResultIndex
    {
        // key 为用于记录数据关系的两个实体 Id 组合成的 UnorderedIdPair
        // value 为所有关联的记录数据
        private readonly IDictionary<UnorderedIdPair, ResultDictionary> dict;
        
        /// <summary>
        /// Returns null when the pair is absent and addIfNotExists is false; callers treat null as
        /// nothing stored. On creation a pair such as (5, 5), both elements from one instance, gets
        /// RequireUnorderedIdPair set before the dictionary is stored, while (5, 7) keeps plain
        /// IdPair keys.
        /// </summary>
        private ResultDictionary InternalGetItems(UnorderedIdPair instanceUnorderedIdPair, bool addIfNotExists)
        {
            instanceUnorderedIdPair.AssertNotNull("instanceUnorderedIdPair");

            ResultDictionary result;
            if (!dict.TryGetValue(instanceUnorderedIdPair, out result))
            {
                if (addIfNotExists)
                {
                    result = new ResultDictionary();
                    if (instanceUnorderedIdPair.First == instanceUnorderedIdPair.Second)
                    {
                        result.RequireUnorderedIdPair = true;
                    }

                    dict[instanceUnorderedIdPair] = result;
                }
            }
            return result;
        }

        private ResultDictionary InternalGetRecords(IResultRecord resultRecord, bool addIfNotExists)
        {
            var instanceUnorderedIdPair = CreateInstanceUnorderedIdPair(resultRecord);
            return InternalGetItems(instanceUnorderedIdPair, addIfNotExists);
        }

        /// <summary>
        /// The inner dictionary builds the element key with its own flag, so callers need not know
        /// which pair type it expects.
        /// </summary>
        public bool ContainsKey(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            elemWrap1.AssertNotNull("elemWrap1");
            elemWrap2.AssertNotNull("elemWrap2");

            var instanceUnorderedIdPair = CreateInstanceUnorderedIdPair(elemWrap1, elemWrap2);
            var records = InternalGetItems(instanceUnorderedIdPair, false);
            if (records == null)
            {
                return false;
            }

            return records.ContainsKey(elemWrap1, elemWrap2);
        }

        public bool ContainsKey(IResultRecord record)
        {
            record.AssertNotNull("record");
            var records = InternalGetRecords(record, false);
            if (records == null)
            {
                return false;
            }
            return records.ContainsKey(record);
        }

        public bool TryGetValue(ElemWrap elemWrap1, ElemWrap elemWrap2, out IResultRecord resultRecord)
        {
            elemWrap1.AssertNotNull("elemWrap1");
            elemWrap2.AssertNotNull("elemWrap2");

            var instanceUnorderedIdPair = CreateInstanceUnorderedIdPair(elemWrap1, elemWrap2);
            var records = InternalGetItems(instanceUnorderedIdPair, false);
            if (records == null)
            {
                resultRecord = null;
                return false;
            }
            return records.TryGetValue(elemWrap1, elemWrap2, out resultRecord);
        }

        /// <summary>
        /// Creates the inner dictionary on first use; a second record for the same element pair
        /// throws ArgumentException from the inner Add.
        /// </summary>
        public void Add(IResultRecord record)
        {
            record.AssertNotNull("record");
            var records = InternalGetRecords(record, true);
            records.Add(record);
        }

        private IList<UnorderedIdPair> GetInstanceRelatedUnorderedIdPairs(int instanceId)
        {
            // A key matches when either side equals the id, so (5, 7) is found for both 5 and 7;
            // ToList copies the keys so RemoveInstanceRelatedRecords can remove entries while
            // looping without changing the collection being enumerated.
            return dict.Keys.Where(x => x.First == instanceId || x.Second == instanceId).ToList();
        }

        public IList<IResultRecord> GetInstanceRelatedRecords(int instanceId)
        {
            IList<UnorderedIdPair> keys = GetInstanceRelatedUnorderedIdPairs(instanceId);
            var result = new List<IResultRecord>();
            foreach (var key in keys)
            {
                if (dict.TryGetValue(key, out var resultDict))
                {
                    // Records from every group touching the instance are concatenated in key
                    // enumeration order.
                    result.AddRange(resultDict.Values);
                }
            }
            return result;
        }

        public void RemoveInstanceRelatedRecords(int instanceId)
        {
            var item = GetInstanceRelatedUnorderedIdPairs(instanceId);
            
            // Drops whole inner dictionaries, so every record with an element in that instance
            // goes at once.
            item.ForEach(RemoveByInstanceUnorderedIdPair);
        }

        public bool Remove(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull("resultRecord");
            var records = InternalGetRecords(resultRecord, false);
            if (records == null)
            {
                return false;
            }
            
            // Removing the last record leaves an empty inner dictionary in place; it still matches
            // in GetInstanceRelatedUnorderedIdPairs but contributes no records.
            return records.Remove(resultRecord);
        }

        public void Clear()
        {
            dict.Clear();
        }

        /// <summary>
        /// Uses LinkInstanceIdValue of both wraps, so all records between elements of the same two
        /// instances share one inner dictionary.
        /// </summary>
        private UnorderedIdPair CreateInstanceUnorderedIdPair(ElemWrap a, ElemWrap b)
        {
            return UnorderedIdPair.Create(a.LinkInstanceIdValue, b.LinkInstanceIdValue);
        }

        private UnorderedIdPair CreateInstanceUnorderedIdPair(IResultRecord a)
        {
            return CreateInstanceUnorderedIdPair(a.ElemWrap1, a.ElemWrap2);
        }

        public ResultIndex()
        {
            dict = new Dictionary<UnorderedIdPair, ResultDictionary>();
        }

        private void RemoveByInstanceUnorderedIdPair(UnorderedIdPair instanceUnorderedIdPair)
        {
            dict.Remove(instanceUnorderedIdPair);
        }
    }
}
