/*
 * Holds one detection finding that pairs two model elements, each possibly inside a linked
 * instance, and is the shared base for the concrete record types. The constructor captures element
 * ids and unique ids from two ElemWrap objects. Later, the wraps are rebuilt lazily from those
 * unique ids against the document returned by GetDocument. That document comes from the owning
 * result when it is still reachable, otherwise from the workspace document. The owning result is
 * held only weakly, and the rule record is looked up through it on first request and then kept.
 * Equality and hashing rest on a per-instance Guid that survives custom binary serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// Equality is by the generated UniqueId plus exact runtime type, not by the two elements, so
    /// two records built for the same element pair are distinct.
    /// </summary>
    [Serializable]
    public abstract class ResultRecordBase : IResultRecord, ISerializable
    {
        /// <summary>
        /// Generated once per constructed record and restored on deserialization; it alone drives
        /// Equals and GetHashCode.
        /// </summary>
        private readonly Guid uniqueId;
        
        /// <summary>
        /// Id of the link instance holding the first element, or InvalidElementId when that element
        /// lives in the host document; IsHostRelatedWith relies on this sentinel.
        /// </summary>
        private readonly ElementId linkInstanceId1;
        
        private readonly ElementId linkInstanceId2;
        
        private readonly ElementId id1;
        
        private readonly ElementId id2;
        
        /// <summary>
        /// Unique id of the first element's link instance, or an empty string when it is not
        /// linked; passed to ElemWrap.Create when the wrap is rebuilt.
        /// </summary>
        private readonly string linkInstanceUniqueId1;
        
        private readonly string linkInstanceUniqueId2;
        
        /// <summary>
        /// Optional display name; when null or empty the Name getter falls back to Index.
        /// </summary>
        private string name;
        
        private int index;
        
        private readonly string uniqueId1;
        
        private readonly string uniqueId2;
        
        private string remark;
        
        /// <summary>
        /// Cached wrap; null after deserialization, in which case ElemWrap1 rebuilds it from the
        /// stored unique ids on first access.
        /// </summary>
        private RevitCommon.ElemWrap elemWrap1;
        
        private RevitCommon.ElemWrap elemWrap2;
        
        private XYZ location;
        
        /// <summary>
        /// The reference never changes but callers may add to the list; its contents are not part
        /// of the serialized data.
        /// </summary>
        private readonly System.Collections.Generic.List<string> images;
        
        private CapturedImage capturedImage;
        
        /// <summary>
        /// Weak link to the owning result, so a record does not keep its result alive; it starts
        /// with no target, so Result returns null until set.
        /// </summary>
        private System.WeakReference<IResult> resultReference;
        
        /// <summary>
        /// Guid.Empty until assigned; GetRuleRecord uses it to find the matching entry in the
        /// result's rule.
        /// </summary>
        private Guid ruleRecordId;
        
        /// <summary>
        /// Holds the outcome of the rule record lookup done by GetRuleRecord.
        /// </summary>
        private Getter<IRuleRecord> ruleRecord;

        /// <summary>
        /// Both wraps must be non-null. Every readonly field first gets its not-linked default and
        /// is then overwritten from the wraps. A wrap without a link instance therefore leaves
        /// InvalidElementId and an empty string in the link fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected ResultRecordBase(ElemWrap elem1, ElemWrap elem2)
        {
            linkInstanceId1 = ElementId.InvalidElementId;
            
            linkInstanceId2 = ElementId.InvalidElementId;
            
            id1 = ElementId.InvalidElementId;
            
            id2 = ElementId.InvalidElementId;
            
            linkInstanceUniqueId1 = string.Empty;
            
            linkInstanceUniqueId2 = string.Empty;
            
            uniqueId1 = string.Empty;
            
            uniqueId2 = string.Empty;
            
            images = new System.Collections.Generic.List<string>();
            
            resultReference = new System.WeakReference<IResult>(null);
            
            ruleRecordId = Guid.Empty;
            
            elem1.AssertNotNull(nameof (elem1));
            
            elem2.AssertNotNull(nameof (elem2));
            
            // A fresh Guid per record, so records made for the same element pair still compare
            // unequal.
            uniqueId = Guid.NewGuid();
            
            elemWrap1 = elem1;
            
            elemWrap2 = elem2;
            
            // Reading through ElemWrap1 here returns the wrap just assigned above; ElemWrap.Create
            // is not called because the field is already set.
            linkInstanceId1 = ElemWrap1.LinkInstanceWrap?.Id ?? ElementId.InvalidElementId;
            
            linkInstanceId2 = ElemWrap2.LinkInstanceWrap?.Id ?? ElementId.InvalidElementId;
            
            id1 = ElemWrap1.Id;
            
            id2 = ElemWrap2.Id;
            
            linkInstanceUniqueId1 = ElemWrap1.LinkInstanceWrap?.UniqueId ?? string.Empty;
            
            linkInstanceUniqueId2 = ElemWrap2.LinkInstanceWrap?.UniqueId ?? string.Empty;
            
            uniqueId1 = ElemWrap1.UniqueId;
            
            uniqueId2 = ElemWrap2.UniqueId;
        }

        public Guid UniqueId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return uniqueId;
            }
        }

        public ElementId LinkInstanceId1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return linkInstanceId1;
            }
        }
        
        public ElementId LinkInstanceId2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return linkInstanceId2;
            }
        }
        
        public ElementId Id1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return id1;
            }
        }
        
        public ElementId Id2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return id2;
            }
        }

        public string LinkInstanceUniqueId1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return linkInstanceUniqueId1;
            }
        }
        
        public string LinkInstanceUniqueId2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return linkInstanceUniqueId2;
            }
        }
        
        public string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Example: with no name set and Index 7, Name returns "7".
                if (StringExt.IsNullOrEmpty(name))
                {
                    return Index.ToString();
                }
                
                return name;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                name = value;
            }
        }
        
        public int Index
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return index;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                index = value;
            }
        }

        public string UniqueId1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return uniqueId1;
            }
        }
        
        public string UniqueId2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return uniqueId2;
            }
        }
        
        public string Remark
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return remark;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                remark = value;
            }
        }
        
        public ElemWrap ElemWrap1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Rebuilt lazily, for instance after deserialization. GetDocument decides which
                // document the unique ids are resolved against, so a record whose result has been
                // collected resolves against the workspace document.
                if (elemWrap1 == null)
                {
                    elemWrap1 = ElemWrap.Create(GetDocument(), UniqueId1, LinkInstanceUniqueId1);
                }
                
                return elemWrap1;
            }
        }
        
        public ElemWrap ElemWrap2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                if (elemWrap2 == null)
                {
                    elemWrap2 = ElemWrap.Create(GetDocument(), UniqueId2, LinkInstanceUniqueId2);
                }
                
                return elemWrap2;
            }
        }
        
        public bool IsValid
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // Reading both wraps may create them first, so this check can resolve elements in
                // the document; it is false if either element is invalid.
                return ElemWrap1.IsValid && ElemWrap2.IsValid;
            }
        }

        public XYZ Location
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return location;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                location = value;
            }
        }
        
        public System.Collections.Generic.List<string> Images
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return images;
            }
        }
        /// <summary>
        /// Excluded from XML serialization; GetObjectData does not write it either.
        /// </summary>
        [XmlIgnore]
        
        public CapturedImage CapturedImage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return capturedImage;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                capturedImage = value;
            }
        }
        
        public IResult Result
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                // TryGetTarget leaves res null when no result was set or the result has been
                // collected.
                resultReference.TryGetTarget(out IResult res);
                
                return res;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                resultReference.SetTarget(value);
            }
        }

        public Guid RuleRecordId
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
get
            {
                return ruleRecordId;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
set
            {
                ruleRecordId = value;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public IRuleRecord GetRuleRecord()
        {
            // The lookup runs only while Getter.HasValue reports nothing stored, so a later change
            // to RuleRecordId does not refresh it. Result must be reachable on the first call
            // because it is dereferenced without a null check. If the rule is missing, null is
            // what gets stored.
            if (!Getter.HasValue(ruleRecord))
            {
                Getter.SetValue(ref ruleRecord, this.Result.DetectInfo.GetRule()?.FindRecord(this.RuleRecordId));
            }
            
            return ruleRecord.Value;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public DetectType GetDetectType()
        {
            // Compares the exact runtime type, so a class derived from one of the four listed
            // record types is not recognised and reaches the exception.
            Type type = this.GetType();
            
            if (type == typeof (CollisionResultRecord))
            {
                return DetectType.Collision;
            }
            
            if (type == typeof (CrossResultRecord))
            {
                return DetectType.Cross;
            }
            
            if (type == typeof (ParallelResultRecord))
            {
                return DetectType.Parallel;
            }
            
            if (type == typeof (OpeningResultRecord))
            {
                return DetectType.Opening;
            }
            
            // 不支持
            throw new NotSupportedException("不支持该类型的结果条目。");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public bool IsHostRelatedWith(ElementId id)
        {
            // The id must be non-null and valid. A match means the record touches that
            // host-document element: either the id is the link instance containing one of the
            // elements, or it is an element that sits directly in the host document.
            id.AssertNotNullAndValid(nameof (id));
            
            if (LinkInstanceId1 == id)
            {
                // 在关联文档中
                return true;
            }
            
            // Element ids are compared only for unlinked elements, because a linked element's id
            // belongs to the linked document's numbering, not the host's.
            if (LinkInstanceId1 == ElementId.InvalidElementId && Id1 == id)
            {
                // 在宿主文档中
                return true;
            }
            
            // The same two checks, applied to the second element.
            if (LinkInstanceId2 == id)
            {
                return true;
            }
            
            if (LinkInstanceId2 == ElementId.InvalidElementId && Id2 == id)
            {
                return true;
            }
            
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public Document GetDocument()
        {
            // Falls back to the workspace document when the result is gone or its own GetDocument
            // returns null.
            return this.Result?.GetDocument() ?? RevitCommon.Workspace.Doc;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
            
            // Requiring the same runtime type keeps Equals symmetric between different subclasses.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }
            
            // Here obj is non-null and of this type, so this reduces to Guid equality.
            return UniqueId == (obj as ResultRecordBase)?.UniqueId;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public override int GetHashCode()
        {
            // Matches Equals, since both use only UniqueId.
            return this.UniqueId.GetHashCode();
        }
        
        /// <summary>
        /// Writes the identity, both id pairs, both unique ids, the remark and RuleRecordId.
        /// ElementIds go out as their integer values and RuleRecordId as its string form. Name,
        /// index, location, images, captured image and the result link are not written. Overrides
        /// must call this base method so the deserialization constructor finds every key.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof (UniqueId), UniqueId);
            
            info.AddValue(nameof (LinkInstanceId1), LinkInstanceId1.IntegerValue);
            
            info.AddValue(nameof (LinkInstanceId2), LinkInstanceId2.IntegerValue);
            
            info.AddValue(nameof (Id1), Id1.IntegerValue);
            
            info.AddValue(nameof (Id2), Id2.IntegerValue);
            
            info.AddValue(nameof (LinkInstanceUniqueId1), LinkInstanceUniqueId1);
            
            info.AddValue(nameof (LinkInstanceUniqueId2), LinkInstanceUniqueId2);
            
            info.AddValue(nameof (UniqueId1), UniqueId1);
            
            info.AddValue(nameof (UniqueId2), UniqueId2);
            
            info.AddValue(nameof (Remark), Remark);
            
            info.AddValue(nameof (RuleRecordId), RuleRecordId.ToString());
        }
        
        /// <summary>
        /// Reads back the keys written by GetObjectData; a missing key makes the SerializationInfo
        /// getters throw. Wraps stay null and the result reference stays empty. Elements are
        /// therefore re-resolved lazily through GetDocument, which uses the workspace document
        /// until Result is set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected ResultRecordBase(SerializationInfo info, StreamingContext context)
        {
            linkInstanceId1 = ElementId.InvalidElementId;
            
            linkInstanceId2 = ElementId.InvalidElementId;
            
            id1 = ElementId.InvalidElementId;
            
            id2 = ElementId.InvalidElementId;
            
            linkInstanceUniqueId1 = string.Empty;
            
            linkInstanceUniqueId2 = string.Empty;
            
            uniqueId1 = string.Empty;
            
            uniqueId2 = string.Empty;
            
            images = new System.Collections.Generic.List<string>();
            
            resultReference = new System.WeakReference<IResult>(null);
            
            ruleRecordId = Guid.Empty;
            
            uniqueId = (Guid) info.GetValue(nameof (UniqueId), typeof (Guid));
            
            // Ids are rebuilt from the stored integers and identify elements only within the
            // document they came from.
            linkInstanceId1 = new ElementId(info.GetInt32(nameof (LinkInstanceId1)));
            
            linkInstanceId2 = new ElementId(info.GetInt32(nameof (LinkInstanceId2)));
            
            id1 = new ElementId(info.GetInt32(nameof (Id1)));
            
            id2 = new ElementId(info.GetInt32(nameof (Id2)));
            
            linkInstanceUniqueId1 = info.GetString(nameof (LinkInstanceUniqueId1));
            
            linkInstanceUniqueId2 = info.GetString(nameof (LinkInstanceUniqueId2));
            
            uniqueId1 = info.GetString(nameof (UniqueId1));
            
            uniqueId2 = info.GetString(nameof (UniqueId2));
            
            Remark = info.GetString(nameof (Remark));
            
            // Parses back the Guid string written by GetObjectData.
            RuleRecordId = new Guid(info.GetString(nameof (RuleRecordId)));
        }
    }
}
