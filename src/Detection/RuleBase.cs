/*
 * Holds a named detection rule: a list of rule records that each pair two kinds, plus insulation
 * and piping-criterion settings. It answers lookups, matching and filter building over those
 * records. Records are found by their kind pair in either order, and Add and Insert refuse a
 * second record for a pair that is already present. RefreshChildrenParent copies Name into the
 * criterion and into every record, and it runs again after binary deserialization through
 * OnDeserialization. Static helpers group records that share a kind pair or overlap by category,
 * and GetUniqueRecords uses the overlap groups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using Common.Collections;

namespace Detection
{
    [Serializable]
    [XmlInclude(typeof(CrossRule))]
    [XmlInclude(typeof(OpeningRule))]
    [XmlInclude(typeof(CollisionRule))]
    [XmlInclude(typeof(ParallelRule))]
    public abstract partial class RuleBase : GalaSoft.MvvmLight.ObservableObject, IRule, IXmlSerialize, ISerializable, IDeserializationCallback
    {
        /// <summary>
        /// Backing field for Name. It is written through the MvvmLight Set call, so a changed value
        /// raises PropertyChanged.
        /// </summary>
        private String _name;

        public abstract IRule Clone(Boolean cloneId);

        #region Ctor

        /// <summary>
        /// Gives each new rule a fresh UniqueId and millimetre display units. RuleType is not set
        /// here.
        /// </summary>
        [DebuggerNonUserCode]
        protected RuleBase(String name)
        {
            UniqueId = Guid.NewGuid();
            UnitType = DisplayUnitType.DUT_MILLIMETERS;
            Name = name;
        }

        /// <summary>
        /// With cloneId true the copy keeps the source UniqueId, and so it Equals the source;
        /// otherwise it gets a new one. Each record is cloned with the same cloneId flag, and the
        /// piping criterion is cloned only when present. FilePath and IsSystem are not copied.
        /// </summary>
        [DebuggerNonUserCode]
        protected RuleBase(RuleBase other, Boolean cloneId)
        {
            Name = other.Name;
            UniqueId = cloneId ? other.UniqueId : Guid.NewGuid();
            RuleType = other.RuleType;
            Insulation = other.Insulation;
            UnitType = other.UnitType;
            PipingCriterion = other.PipingCriterion?.Clone() as PipingCriterion;
            foreach (var record in other.Records)
            {
                var newRecord = record.Clone(cloneId);
                Records.Add(newRecord);
            }
        }

        #endregion

        #region Properties

        [XmlIgnore]
        public String FilePath { get; set; }

        [XmlIgnore]
        public String Name
        {
            get => _name;
            set => Set(() => Name, ref _name, value);
        }

        [XmlIgnore]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// Selects which record type IsRecordTypeMatch accepts and which one CreateEmptyRecord
        /// builds; only derived types can set it.
        /// </summary>
        [XmlIgnore]
        public DetectType RuleType { get; protected set; }

        [XmlIgnore]
        public Boolean IsSystem { get; set; }

        public Boolean Insulation { get; set; }

        [XmlIgnore]
        public DisplayUnitType UnitType { get; set; }

        public PipingCriterion PipingCriterion { get; set; }

        /// <summary>
        /// The XmlSerializer writes only Insulation, PipingCriterion and Records, because every
        /// other public property here is marked XmlIgnore.
        /// </summary>
        [XmlArray("Records")]
        [XmlArrayItem("RuleRecord", typeof(CrossRuleRecord))]
        [XmlArrayItem("RuleRecord", typeof(OpeningRuleRecord))]
        [XmlArrayItem("RuleRecord", typeof(CollisionRuleRecord))]
        [XmlArrayItem("RuleRecord", typeof(ParallelRuleRecord))]
        public List<IRuleRecord> Records { get; } = new List<IRuleRecord>();

        #endregion

        #region Methods

        #region IRule

        /// <summary>
        /// Concatenates each record's granule records in record order; a rule with no records gives
        /// an empty list.
        /// </summary>
        [DebuggerNonUserCode]
        public IList<IRuleRecord> GetGranuleRecords()
        {
            var granuleRecords = new List<IRuleRecord>();
            foreach (var record in Records)
            {
                var granules = record.GetGranuleRecords();
                granuleRecords.AddRange(granules);
            }

            return granuleRecords;
        }

        /// <summary>
        /// Returns the index of the first record whose two kinds equal the given pair in either
        /// order, or -1 if none does. For example, a record holding (A, B) is found by IndexOf(B,
        /// A). Exists, FindRecord, Add, Insert and Remove all rest on this match.
        /// </summary>
        [DebuggerStepThrough]
        public Int32 IndexOf(IKind kind1, IKind kind2)
        {
            var index = -1;
            for (var i = 0; i < Records.Count(); i++)
            {
                var record = Records[i];
                if (record.Kind1.Equals(kind1) && record.Kind2.Equals(kind2) ||
                    record.Kind1.Equals(kind2) && record.Kind2.Equals(kind1))
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        [DebuggerNonUserCode]
        public Boolean Exists(IKind kind1, IKind kind2)
        {
            var recordExist = FindRecord(kind1, kind2);
            return recordExist != null;
        }

        [DebuggerNonUserCode]
        public IRuleRecord FindRecord(IKind kind1, IKind kind2)
        {
            var index = IndexOf(kind1, kind2);
            if (index == -1)
            {
                return null;
            }

            return Records[index];
        }

        [DebuggerNonUserCode]
        public IRuleRecord FindRecord(Guid uniqueId)
        {
            var existRecord = Records.FirstOrDefault(t => t.UniqueId == uniqueId);
            return existRecord;
        }

        /// <summary>
        /// Compares the exact runtime type with the one tied to RuleType, so a subclass of the
        /// expected record type would not match. A RuleType that is not listed throws.
        /// </summary>
        [DebuggerStepThrough]
        public Boolean IsRecordTypeMatch(IRuleRecord record)
        {
            record.AssertNotNull(nameof(record));

            switch (RuleType)
            {
                case DetectType.Collision:
                    return record.GetType() == typeof(CollisionRuleRecord);
                case DetectType.Cross:
                    return record.GetType() == typeof(CrossRuleRecord);
                case DetectType.Parallel:
                    return record.GetType() == typeof(ParallelRuleRecord);
                case DetectType.Opening:
                    return record.GetType() == typeof(OpeningRuleRecord);
                default:
                    throw ExceptionHelper.EnumValueNotFound(typeof(DetectType), nameof(DetectType));
            }
        }

        /// <summary>
        /// Builds a blank record of the type that matches RuleType, without adding it to Records.
        /// </summary>
        [DebuggerNonUserCode]
        public IRuleRecord CreateEmptyRecord()
        {
            switch (RuleType)
            {
                case DetectType.Collision:
                    return CollisionRuleRecord.CreateEmptyRecord();
                case DetectType.Cross:
                    return CrossRuleRecord.CreateEmptyRecord();
                case DetectType.Parallel:
                    return ParallelRuleRecord.CreateEmptyRecord();
                case DetectType.Opening:
                    return OpeningRuleRecord.CreateEmptyRecord();
                default:
                    throw ExceptionHelper.EnumValueNotFound(typeof(DetectType), nameof(DetectType));
            }
        }

        /// <summary>
        /// Returns false for a record whose kind pair already exists in either order, and does not
        /// replace the stored record. An accepted record takes this rule's Name as its RuleName
        /// before it is appended.
        /// </summary>
        [DebuggerNonUserCode]
        public virtual Boolean Add(IRuleRecord record)
        {
            record.AssertNotNull(nameof(record));
            if (Exists(record.Kind1, record.Kind2))
            {
                return false;
            }

            record.RuleName = Name;
            Records.Add(record);
            return true;
        }

        /// <summary>
        /// Uses the same duplicate check as Add, but a null record returns false instead of being
        /// asserted. The index goes straight to List.Insert, which throws when it is below 0 or
        /// above Count.
        /// </summary>
        [DebuggerNonUserCode]
        public virtual Boolean Insert(Int32 index, IRuleRecord record)
        {
            if (record == null)
            {
                return false;
            }

            if (Exists(record.Kind1, record.Kind2))
            {
                return false;
            }

            record.RuleName = Name;
            Records.Insert(index, record);
            return true;
        }

        /// <summary>
        /// Removes whichever stored record has the same kind pair, which need not be the instance
        /// passed in.
        /// </summary>
        [DebuggerNonUserCode]
        public virtual Boolean Remove(IRuleRecord record)
        {
            if (record == null)
            {
                return false;
            }

            var index = IndexOf(record.Kind1, record.Kind2);
            if (index < 0)
            {
                return false;
            }

            Records.RemoveAt(index);
            return true;
        }

        [DebuggerNonUserCode]
        public SelectionFilter CreateSelectionFilter()
        {
            var filter = new SelectionFilter();
            foreach (var record in Records)
            {
                filter.AddKind(record.Kind1, true);
                filter.AddKind(record.Kind2, true);
            }

            return filter;
        }

        /// <summary>
        /// Returns null when no record supplies a category, so callers must handle a missing
        /// filter. Otherwise the Revit multicategory filter passes elements of any collected
        /// category.
        /// </summary>
        [DebuggerNonUserCode]
        public ElementFilter CreateElementFilter()
        {
            var categories = GetCategories();
            if (categories.IsEmpty())
            {
                return null;
            }

            var filter = new ElementMulticategoryFilter(categories);
            return filter;
        }

        /// <summary>
        /// Returns true as soon as one record matches; a rule with no records matches nothing.
        /// </summary>
        public Boolean IsMatchKinds(ElemWrap elem)
        {
            elem.AssertNotNull(nameof(elem));

            foreach (var record in Records)
            {
                if (record.IsMatchKinds(elem))
                {
                    return true;
                }
            }

            return false;
        }

        [DebuggerStepThrough]
        public Boolean IsMatchKinds(Element elem)
        {
            elem.AssertNotNull(nameof(elem));

            return IsMatchKinds((ElemWrap)elem);
        }

        /// <summary>
        /// Revit's GetElement gives null for an id that is not in doc, and that null then meets the
        /// AssertNotNull check in the Element overload.
        /// </summary>
        [DebuggerStepThrough]
        public Boolean IsMatchKinds(ElementId elemId, Document doc)
        {
            elemId.AssertNotNull(nameof(elemId));
            doc.AssertNotNull(nameof(doc));

            var ele = doc.GetElement(elemId);
            return IsMatchKinds(ele);
        }

        #endregion

        #region Misc

        /// <summary>
        /// Rules are equal only when they have the same runtime type and share a UniqueId; Name,
        /// records and settings are ignored.
        /// </summary>
        [DebuggerNonUserCode]
        public override Boolean Equals(Object other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            return UniqueId == (other as RuleBase).UniqueId;
        }

        /// <summary>
        /// Hashes the UniqueId alone to stay consistent with Equals. Because UniqueId is settable,
        /// changing it while the rule sits in a hash set or dictionary strands the rule under its
        /// old hash.
        /// </summary>
        [DebuggerNonUserCode]
        public override Int32 GetHashCode()
        {
            return UniqueId.GetHashCode();
        }

        #endregion

        #region Misc

        /// <summary>
        /// Call this after Name changes. Add and Insert stamp the name only at insertion time, and
        /// the Name setter does not reach records that are already stored.
        /// </summary>
        public void RefreshChildrenParent()
        {
            if (PipingCriterion != null)
            {
                // 过滤条件中的规则引用
                PipingCriterion.RuleName = Name;
            }
            Records.ForEach(t => t.RuleName = Name);
        }

        [DebuggerNonUserCode]
        public IList<IList<IRuleRecord>> GetIdenticalRecords()
        {
            IList<IList<IRuleRecord>> identicalRecords = new List<IList<IRuleRecord>>();
            GetIdenticalRecords(Records, identicalRecords);
            return identicalRecords;
        }

        /// <summary>
        /// Clears the output, then groups the records by an UnorderedPair of their two kinds and
        /// reports only groups that hold two or more. Records that fail IsValid are left out, so
        /// they never appear in a group.
        /// </summary>
        [DebuggerStepThrough]
        public static void GetIdenticalRecords(
            IList<IRuleRecord> records,
            IList<IList<IRuleRecord>> identicalRecords)
        {
            records.AssertNotNull(nameof(records));
            identicalRecords.AssertNotNull(nameof(identicalRecords));

            identicalRecords.Clear();
            // The false argument stops the PowerCollections MultiDictionary from storing the same
            // record twice under one key.
            var tempRecords = new Wintellect.PowerCollections.MultiDictionary<UnorderedPair<IKind>, IRuleRecord>(false);
            foreach (var record in records)
            {
                UnorderedPair<IKind> pair;
                String errorMsg;
                if (record.IsValid(out errorMsg))
                {
                    pair = new UnorderedPair<IKind>(record.Kind1, record.Kind2);
                    tempRecords.Add(pair, record);
                }
            }

            foreach (var item in tempRecords)
            {
                if (item.Value.Count < 2)
                {
                    continue;
                }

                identicalRecords.Add(item.Value.ToList());
            }
        }

        [DebuggerNonUserCode]
        public IList<IList<IRuleRecord>> GetCategoryOverlappedRecords()
        {
            IList<IList<IRuleRecord>> overlappedList = new List<IList<IRuleRecord>>();
            GetCategoryOverlappedRecords(Records, overlappedList);
            return overlappedList;
        }

        /// <summary>
        /// Compares every valid record with each later valid one. Two records overlap when their
        /// category sets intersect side for side or crosswise. Each group starts with the earlier
        /// record, followed by every later record it overlaps, so one record can sit in several
        /// groups. With A overlapping B and C, and B overlapping C, the output is [A, B, C] and [B,
        /// C]. Fewer than two records give an empty output.
        /// </summary>
        [DebuggerStepThrough]
        public static void GetCategoryOverlappedRecords(
            IList<IRuleRecord> records,
            IList<IList<IRuleRecord>> overlappedList)
        {
            records.AssertNotNull(nameof(records));
            overlappedList.AssertNotNull(nameof(overlappedList));
            overlappedList.Clear();

            var length = records.Count;
            for (var i = 0; i < length - 1; i++)
            {
                var record = records[i];
                ISet<BuiltInCategory> k1C, k2C;
                IList<IRuleRecord> overlappedRecords = null;

                String errorMsg;
                if (!record.IsValid(out errorMsg))
                {
                    continue;
                }

                k1C = record.Kind1.Categories;
                k2C = record.Kind2.Categories;
                for (var j = i + 1; j < length; j++)
                {
                    var cmpRecord = records[j];
                    if (!cmpRecord.IsValid(out errorMsg))
                    {
                        continue;
                    }

                    var cmpK1 = cmpRecord.Kind1.Categories;
                    var cmpK2 = cmpRecord.Kind2.Categories;
                    if (k1C.Overlaps(cmpK1) && k2C.Overlaps(cmpK2) || // 1-1 2-2
                        k1C.Overlaps(cmpK2) && k2C.Overlaps(cmpK1)) // 1-2 2-1
                    {
                        if (overlappedRecords == null)
                        {
                            overlappedRecords = new List<IRuleRecord> { record };
                        }

                        overlappedRecords.Add(cmpRecord);
                    }
                }

                if (overlappedRecords != null)
                {
                    overlappedList.Add(overlappedRecords);
                }
            }
        }

        /// <summary>
        /// When nothing overlaps, returns the live Records list rather than a copy. Otherwise every
        /// record after the first in any overlap group is dropped by UniqueId. In the example [A,
        /// B, C] and [B, C], B and C are removed, which leaves A.
        /// </summary>
        [DebuggerNonUserCode]
        public IList<IRuleRecord> GetUniqueRecords()
        {
            var identicalRecords = GetCategoryOverlappedRecords();
            if (identicalRecords.IsEmpty())
            {
                return Records;
            }

            var fineGrainedIds = new HashSet<Guid>();
            foreach (var item in identicalRecords)
            {
                var itemCount = item.Count;
                if (itemCount >= 2)
                {
                    for (var i = 1; i < itemCount; i++)
                    {
                        fineGrainedIds.Add(item[i].UniqueId);
                    }
                }
            }

            var coarseGrainedRecords = Records
                .Where(t => !fineGrainedIds.Contains(t.UniqueId))
                .ToList();
            return coarseGrainedRecords;
        }

        /// <summary>
        /// Merges every record's leaf kinds into one set, so a kind used by several records appears
        /// once under its own equality.
        /// </summary>
        [DebuggerNonUserCode]
        public ISet<IKind> GetLeafKinds()
        {
            var kinds = new HashSet<IKind>();
            foreach (var record in Records)
            {
                kinds.AddRange(record.GetLeafKinds());
            }

            return kinds;
        }

        /// <summary>
        /// Unions the categories of every record. The set is empty when there are no records, which
        /// makes CreateElementFilter return null.
        /// </summary>
        [DebuggerNonUserCode]
        public ISet<BuiltInCategory> GetCategories()
        {
            var categories = new HashSet<BuiltInCategory>();
            foreach (var record in Records)
            {
                categories.UnionWith(record.GetCategories());
            }

            return categories;
        }

        /// <summary>
        /// Runs once the formatter has finished the whole object graph, and stamps Name into the
        /// criterion and the records again.
        /// </summary>
        [DebuggerStepThrough]
        public void OnDeserialization(Object sender)
        {
            RefreshChildrenParent();
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Writes only Insulation, PipingCriterion and Records. Name, UniqueId, RuleType, UnitType,
        /// FilePath and IsSystem are not stored by this method.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Insulation), Insulation);
            info.AddValue(nameof(PipingCriterion), PipingCriterion);
            info.AddValue(nameof(Records), Records);
        }

        #endregion

        #region Deserialization

        /// <summary>
        /// Reads back the three values that GetObjectData writes, then assigns a fresh UniqueId and
        /// millimetre units. A rule restored this way therefore does not Equal the rule that was
        /// written.
        /// </summary>
        [DebuggerNonUserCode]
        protected RuleBase(SerializationInfo info, StreamingContext context)
        {
            UniqueId = Guid.NewGuid();
            UnitType = DisplayUnitType.DUT_MILLIMETERS;
            Insulation = info.GetBoolean(nameof(Insulation));
            PipingCriterion = (PipingCriterion)info.GetValue(nameof(PipingCriterion), typeof(PipingCriterion));
            Records = (List<IRuleRecord>)info.GetValue(nameof(Records), typeof(List<IRuleRecord>));
        }

        #endregion

        #endregion
    }
}
