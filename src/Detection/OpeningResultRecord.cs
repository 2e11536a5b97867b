/*
 * Holds one detection record for an opening between two wrapped elements, storing the opening
 * element id, family and type names and opening data. OpeningElemWrap builds a wrapper for the
 * opening element on first read and caches it. Assigning a different OpeningId drops that cached
 * wrapper. GetActualOpening first looks the element up by id in the record's document. If that
 * fails, it falls back to the per-document opening cache, keyed by the record's two wrapped
 * elements. Serialization writes the names, the id as an integer and the opening data, and the
 * protected constructor reads them back in the same keys.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    [Serializable]
    public class OpeningResultRecord : ResultRecordBase, ISerializable
    {


        private ElementId _openingId;

        private OpeningElemWrap _openingElemWrap;

        private OpeningData _openingData;

        private string _familyName;

        private string _symbolName;


        /// <summary>
        /// Starts with the invalid id and empty opening data, so IsOpeningExists stays false until
        /// an id is assigned.
        /// </summary>
        public OpeningResultRecord(ElemWrap elem1, ElemWrap elem2) : base(elem1, elem2)
        {
            _openingId = ElementId.InvalidElementId;
            _openingData = new OpeningData();
        }


        /// <summary>
        /// 开洞 Id
        /// </summary>
        public ElementId OpeningId
        {
            get
            {
                return _openingId;
            }

            set
            {
                if (_openingId == value)
                {
                    return;
                }

                // A changed id clears the cached wrapper so the next OpeningElemWrap read rebuilds
                // it for the new element. Assigning the same id returns early and keeps the cache.
                _openingId = value;
                _openingElemWrap = null;
            }
        }

        public OpeningElemWrap OpeningElemWrap
        {
            get
            {
                // If GetDocument yields null, the wrapper is built around a null element. The rule
                // record is passed through an 'as' cast, so a rule record of another type arrives
                // as null. The back reference is weak, so the wrapper does not keep this record
                // alive.
                if (null == _openingElemWrap)
                {
                    var opening = GetDocument()
                        ?.GetElement(this.OpeningId);

                    _openingElemWrap = new OpeningElemWrap(
                        opening, GetRuleRecord() as OpeningRuleRecord, new System.WeakReference<OpeningResultRecord>(this));
                }

                return _openingElemWrap;

            }
        }

        public bool IsOpeningExists
        {
            get
            {
                // Only compares against InvalidElementId and does not check that the element is
                // still present in the document.
                return OpeningId != ElementId.InvalidElementId;
            }
        }

        /// <summary>
        /// 开洞数据
        /// </summary>
        public OpeningData OpeningData
        {
            get
            {
                return _openingData;
            }

            set
            {
                _openingData = value;
            }
        }

        /// <summary>
        /// 开洞族名称
        /// </summary>
        public string FamilyName
        {
            get
            {
                return _familyName;
            }

            set
            {
                _familyName = value;
            }
        }

        /// <summary>
        /// 开洞类型名称
        /// </summary>
        public string SymbolName
        {
            get
            {
                return _symbolName;
            }

            set
            {
                _symbolName = value;
            }
        }

        /// <summary>
        /// 获取实际的开洞实例。该方法可能返回 null。
        /// </summary>
        /// <returns></returns>
        public Element GetActualOpening()
        {
            if (this.IsOpeningExists && ElementIdUtils.IsValid(this.OpeningId))
            {
                Element opening = this.GetDocument().GetElement(this.OpeningId);
                if (opening != null)
                {
                    return opening;
                }
            }

            // Reached when the id is invalid or the element is no longer found. A document without
            // a guid throws, while a missing cache or an unmatched element pair returns null.
            var doc = this.GetDocument();
            if (!DocInfoManager.TryGetGuid(doc, out System.Guid docGuid))
            {
                throw new DocumentHasNoGuidException(doc);
            }
            var cache = OpeningManager.GetCache(docGuid);
            var body = cache?.FindByHostAndPipe(this.ElemWrap1, this.ElemWrap2);
            return body?.OpeningInstance;
        }

        #region 序列化

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("FamilyName", FamilyName);
            info.AddValue("SymbolName", SymbolName);
            // The id is stored as its integer value and rebuilt with new ElementId in the
            // deserializing constructor.
            info.AddValue("OpeningId", OpeningId.IntegerValue);
            info.AddValue("OpeningData", OpeningData);
        }

        protected OpeningResultRecord(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            _openingId = ElementId.InvalidElementId;
            _openingData = new OpeningData();

            FamilyName = info.GetString("FamilyName");
            SymbolName = info.GetString("SymbolName");
            this.OpeningId = new ElementId(info.GetInt32("OpeningId"));
            // Read through an 'as' cast, so a stored value of another type leaves OpeningData
            // null.
            this.OpeningData = info.GetValue("OpeningData", typeof(OpeningData)) as OpeningData;
        }

        #endregion
    }

}
