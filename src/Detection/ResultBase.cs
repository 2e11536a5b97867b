/*
 * Keeps the set of detection records for one document and rule, plus a lookup index keyed by the
 * pair of wrapped elements, and raises events as records are added, removed or cleared. Add
 * inserts a record into the set first, then stamps it with this result and a running sequence
 * number, indexes it and raises RecordAdded. Remove drops the record from set and index, raises
 * RecordRemoved, and raises ResultCleared once the set is empty. Records exposes the set itself,
 * so changing it directly bypasses the index and the events. Equality and hashing rest only on the
 * Guid created at construction or restored from serialized data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞检测结果。维护结果记录集合，提供结果记录生命周期托管，例如记录增删通知、清空通知等。
    /// </summary>
    public abstract class ResultBase : XmlSerializeBase, IResult, IXmlSerialize, ISerializable
    {


        #region fields

        /// <summary>
        /// 结果记录集合。
        /// </summary>
        private readonly HashSet<IResultRecord> _records;

        /// <summary>
        /// id + wrap 查找表 。
        /// </summary>
        private readonly ResultIndex _index;

        /// <summary>
        /// 记录序号种子。
        /// </summary>
        private int _indexSeed;

        /// <summary>
        /// 构造函数中生成，一旦生成后该指永不改变。
        /// </summary>
        private readonly Guid _Id;

        /// <summary>
        /// 碰撞统计结果类型
        /// </summary>
        private DetectType _detectType;

        /// <summary>
        /// 碰撞统计使用规则
        /// </summary>
        private readonly DetectInfo _detectInfo;

        /// <summary>
        /// 碰撞检测使用的视图 Unique Id 。如果存在，则表示结果是在视图内执行的检测。引用的视图可能并不存在。
        /// </summary>
        private string _viewUniqueId;

        /// <summary>
        /// 碰撞检测使用的选择集 名称 。如果存在，则表示结果是在选择集内执行的检测。引用的选择集可能不存在。
        /// </summary>
        private string _selectionFilterName;

        private DetectRange _detectRange;


        private readonly Guid _docGuid;
        #endregion

        #region ctor

        protected ResultBase(Document doc,IRule rule)
        {
            _records = new HashSet<IResultRecord>();
            _index = new ResultIndex();
            _viewUniqueId = string.Empty;

            // Arguments are checked before the guid lookup; a document without a guid throws
            // DocumentHasNoGuidException.
            doc.AssertNotNullAndValid("doc");
            rule.AssertNotNull("rule");

            if (!DocInfoManager.TryGetGuid(doc, out var docGuid))
            {
                throw new DocumentHasNoGuidException("文档没有 Guid");
            }
            _docGuid = docGuid;
            // A fresh id per instance, so two results built over the same document and rule are
            // still unequal.
            _Id = Guid.NewGuid();
            // DetectInfo receives a back reference to this result and takes only the rule's name.
            _detectInfo = new DetectInfo(this);
            _detectInfo.RuleName = rule.Name;
        }

        #endregion

        public Guid UniqueId => _Id;

        public DetectType DetectType { get => _detectType; protected set => _detectType = value; }

        public DetectInfo DetectInfo => _detectInfo;

        public string ViewUniqueId { get => _viewUniqueId; set => _viewUniqueId = value; }

        public string SelectionFilterName { get => _selectionFilterName; set => _selectionFilterName = value; }

        public DetectRange DetectRange { get => _detectRange; set => _detectRange = value; }

        public ICollection<IResultRecord> Records => _records;

        public int Count => _records.Count;

        #region 方法

        public bool IsEmpty()
        {
            return _records.IsEmpty();
        }

        /// <summary>
        /// 判断是否已经存在存在记录。
        /// </summary>
        /// <returns></returns>
        public bool Exists(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            // Answers from the index, so only records added through Add are found.
            return _index.ContainsKey(elemWrap1, elemWrap2);
        }

        /// <summary>
        /// 判断是否已经存在存在记录。
        /// </summary>
        /// <returns></returns>
        public bool Exists(IResultRecord record)
        {
            return _index.ContainsKey(record);
        }

        /// <summary>
        /// 添加新的记录。
        /// </summary>
        public virtual void Add(IResultRecord record)
        {
            // A duplicate, judged by the record's own equality, throws before the seed, index or
            // owner are touched.
            bool isAdded = _records.Add(record);

            if (!isAdded)
            {
                throw new InvalidOperationException("结果已经存在。");
            }


            record.Result = this;
            // Pre-increment gives 1, 2, 3 for the first three adds. Numbers are not reused after
            // Remove: add A, B and C, remove B, add D, and D gets 4. Only Clear resets the seed.
            record.Index = ++_indexSeed;

            _index.Add(record);

            RecordAdded?.Invoke(this, new RecordAddedEventArgs(record));
        }

        /// <summary>
        /// 添加一组记录。
        /// </summary>
        public virtual void AddRange(ICollection<IResultRecord> records)
        {
            if (records == null)
            {
                return;
            }

            foreach (var item in records)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// 查询指定的结果记录。
        /// </summary>
        public IResultRecord GetRecord(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            IResultRecord value;
            // TryGetValue leaves null for an unknown pair, so GetRecord returns null.
            _index.TryGetValue(elemWrap1, elemWrap2, out value);

            return value;
        }

        /// <summary>
        /// 删除指定的记录。
        /// </summary>
        public bool Remove(IResultRecord record)
        {
            bool result = _records.Remove(record);

            if (!result)
            {
                return false;
            }

            _index.Remove(record);

            RecordRemoved?.Invoke(this, new RecordRemovedEventArgs(record));

            // Removing the last record one at a time also raises ResultCleared, after
            // RecordRemoved.
            if (this.IsEmpty())
            {
                ResultCleared?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// 删除指定的记录。
        /// </summary>
        public bool Remove(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            var record = GetRecord(elemWrap1, elemWrap2);
            // Short-circuits to false without raising any event when the pair has no record.
            return record != null && Remove(record);
        }

        /// <summary>
        /// 删除指定构件相关的记录。
        /// </summary>
        public IList<IResultRecord> RemoveHostRelated(ElementId id)
        {
            // Matches on IsHostRelatedWith and takes a list copy first, since Remove changes
            // _records during the loop.
            IEnumerable<IResultRecord> removes = _records.Where(record => record.IsHostRelatedWith(id)).ToList();

            var results = new List<IResultRecord>();

            // 避免集合修改
            foreach (var item in removes)
            {
                if (this.Remove(item))
                {
                    results.Add(item);
                }
            }

            return results;
        }

        /// <summary>
        /// 删除指定构件相关的记录。
        /// </summary>
        public IList<IResultRecord> RemoveHostRelated(ElemWrap elemWrap)
        {
            return RemoveHostRelated(elemWrap.Id);
        }

        /// <summary>
        /// 删除指定构件相关的记录。
        /// </summary>
        public IList<IResultRecord> RemoveHostRelated(ICollection<ElementId> ids)
        {
            var results = new List<IResultRecord>();

            foreach (var item in ids)
            {
                // A record related to several ids is removed on the first pass only, so the
                // returned list holds it once.
                var ret = RemoveHostRelated(item);

                results.AddRange(ret);
            }

            return results;
        }

        /// <summary>
        /// 删除指定构件相关的记录。
        /// </summary>
        public IList<IResultRecord> RemoveHostRelated(ICollection<ElemWrap> elemWraps)
        {
            var results = new List<IResultRecord>();

            foreach (var item in elemWraps)
            {
                var ret = RemoveHostRelated(item);

                results.AddRange(ret);
            }

            return results;
        }

        /// <summary>
        /// 清空结果集。
        /// </summary>
        public void Clear()
        {
            // ResultCleared fires even when the set was already empty, and the seed is reset only
            // after the handlers return.
            _index.Clear();
            _records.Clear();

            ResultCleared?.Invoke(this, EventArgs.Empty);
            _indexSeed = 0;
        }

        public ISet<ElemWrap> GetAllElements()
        {
            // A set, so an element shared by several records appears once, as judged by ElemWrap
            // equality.
            ISet<ElemWrap> elems = new HashSet<ElemWrap>();

            foreach (var record in Records)
            {
                elems.Add(record.ElemWrap1);
                elems.Add(record.ElemWrap2);
            }

            return elems;
        }
        #endregion

        /// <summary>
        /// 所属文档。
        /// </summary>
        public Guid DocGuid => _docGuid;




        public event EventHandler<RecordAddedEventArgs> RecordAdded;


        public event EventHandler<RecordRemovedEventArgs> RecordRemoved;

        /// <summary>
        /// 结果中所有记录被清空。该事件用于通知显示关联清理操作。
        /// </summary>
        public event EventHandler<EventArgs> ResultCleared;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            // The cast cannot fail here because the runtime types were checked equal just above.
            return UniqueId == (obj as ResultBase).UniqueId;
        }

        public override int GetHashCode()
        {
            return UniqueId.GetHashCode();
        }

        #region 序列化

        /// <summary>
        /// Explicit interface member that forwards to this object's FilePath.
        /// </summary>
        string IXmlSerialize.FilePath
        {
            get
            {
                return this.FilePath;
            }

            set
            {
                this.FilePath = value;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Writes only the id, the detect type and DetectInfo. Records and the view,
            // selection-filter and range settings are not written here.
            info.AddValue("UniqueId", UniqueId.ToString()??string.Empty);
            info.AddValue("ResultType", DetectType);
            info.AddValue("DetectInfo", DetectInfo);
        }

        protected ResultBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            _records = new HashSet<IResultRecord>();
            _index = new ResultIndex();
            _viewUniqueId = string.Empty;

            // Restores the stored id, so a deserialized result equals the original under Equals
            // and GetHashCode.
            _Id = Guid.Parse(info.GetString("UniqueId"));
            _detectType = (DetectType)info.GetInt32("ResultType");
            _detectInfo = (DetectInfo)info.GetValue("DetectInfo", typeof(DetectInfo));
        }
        #endregion



    }
}
