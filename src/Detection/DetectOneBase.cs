/*
 * Tests one fixed element against candidate elements for a clash, running cheap checks before
 * costly ones. Check clears the state left by the previous candidate and works out the candidate's
 * insulation. Check2 then runs, in order: a self-match test, an outline test, a spatial relation
 * test, a collider test, stacked-wall expansion, and finally a solid or filter check. Subclasses
 * supply the base filter, the outline test, this element's collider and a Spawn factory, which
 * builds detectors for stacked wall members. Values for the fixed element are computed once and
 * kept for the detector's lifetime: its insulation element, its outline, the base filter and its
 * collider type.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Common;
using RevitCommon;
using Outlines = Autodesk.Revit.DB.Outline;

namespace Detection
{
    internal abstract class DetectOneBase : IDetectOne
    {
        #region Fields

        /// <summary>
        /// Built lazily by BaseFilter from the subclass's GetBaseFilter.
        /// </summary>
        private ElementFilter _baseFilter;
        private readonly ElemWrap _elem;
        private ElemWrap _otherElem;
        private ElemWrap _otherInsulationElem;
        /// <summary>
        /// Filled on the first read of InsulationElem.
        /// </summary>
        private Getter<ElemWrap> _insulationElemGetter;
        /// <summary>
        /// Program-level insulation setting. Null means the choice is left to the rule record and
        /// then to the detection-wide rule in RuleInsulation.
        /// </summary>
        private bool? _insulation;
        private readonly ResultAppendage _resultAppendage;
        private DetectError _detectError;
        private Getter<Outlines> _outlineGetter;
        private IRuleRecord _ruleRecord;
        private readonly IDetect _detect;
        /// <summary>
        /// Filled by the subclass's GetThisCollider so this element's collider is looked up once
        /// per detector.
        /// </summary>
        protected Getter<ICollider> thisColliderGetter;
        private Getter<ColliderType> _colliderType;

        #endregion

        #region Constructors

        protected abstract ElementFilter GetBaseFilter();

        /// <summary>
        /// ruleRecord 可以为空。
        /// </summary>
        /// <param name="ruleRecord"></param>
        public abstract void SetRuleRecord(IRuleRecord ruleRecord);

        protected abstract DetectOneBase Spawn(Element elem, IRuleRecord record);

        protected abstract bool FilterByOutline(ElemWrap other);

        protected abstract ICollider GetThisCollider();

        /// <summary>
        /// elem must be non-null and valid. detect may be null, because ColliderCache and
        /// RuleInsulation reach it only through null-conditional access.
        /// </summary>
        protected DetectOneBase(ElemWrap elem, IDetect detect)
        {
            _resultAppendage = new ResultAppendage();
            elem.AssertNotNullAndValid("elem");
            _elem = elem;
            _detect = detect;
        }
        #endregion

        #region Properties

        public ElemWrap Elem
        {
            get
            {
                return _elem;
            }
        }

        public ElemWrap EntityElem
        {
            // The element whose geometry stands for this one. When insulation applies and the
            // element has insulation, that is the insulation element; otherwise it is the element
            // itself.
            get { return RuleInsulation() ? InsulationElem ?? Elem : Elem; }
        }



        protected ElemWrap OtherElem
        {
            get
            {
                return _otherElem;
            }
            set
            {
                _otherElem = value;
            }
        }

        protected ElemWrap OtherInsulationElem
        {
            get
            {
                return _otherInsulationElem;
            }
            set
            {
                _otherInsulationElem = value;
            }
        }

        protected ElemWrap OtherEntityElem
        {
            // Same choice as EntityElem for the candidate. OtherInsulationElem is set in Check
            // only when insulation applies, so otherwise this returns OtherElem.
            get { return RuleInsulation() ? OtherInsulationElem ?? OtherElem : OtherElem; }
        }
        public ElemWrap InsulationElem
        {
            get
            {
                // Elem is readonly, so the insulation found here stays valid for the whole
                // detector.
                if (!Getter.HasValue(_insulationElemGetter))
                {
                    var insulation = Elem.Elem.GetInsulation();
                    // The insulation is wrapped with Elem's link instance, so it belongs to the
                    // same link instance as the element.
                    var value = insulation == null ? null : ElemWrap.Create(insulation, Elem.LinkInstanceWrap);
                    Getter.SetValue(ref _insulationElemGetter, value);
                }
                return _insulationElemGetter.Value;
            }
        }

        #endregion

        #region Public

        public bool? Insulation
        {
            get
            {
                return _insulation;
            }
            set
            {
                _insulation = value;
            }
        }

        public ResultAppendage ResultAppendage
        {
            get
            {
                return _resultAppendage;
            }
        }

        public bool InsulationUsed()
        {
            // True only when insulation is wanted and this element actually has an insulation
            // element.
            return RuleInsulation() && InsulationElem != null;
        }

        #endregion

        #region Protected

        public DetectError DetectError
        {
            get
            {
                return _detectError;
            }
            protected set
            {
                _detectError = value;
            }
        }

        protected ColliderCache ColliderCache
        {
            get
            {
                // Null when no IDetect was given. Collider lookups then build colliders directly
                // without caching.
                return Detect?.ColliderCache;
            }
        }

        /// <summary>
        /// Priority runs: explicit Insulation property, then the rule record's own setting, then
        /// the detection-wide rule, then false. With no rule record the result is false, without
        /// consulting the detection rule. Example: Insulation null, rule record present with
        /// Insulation null, Detect.Rule.Insulation true, gives true.
        /// </summary>
        protected bool RuleInsulation()
        {
            if (Insulation.HasValue)
            {
                return Insulation.Value;
            }

            // 规则的相应方法不应该比程序级别的设置优先级高。
            // 如果不指定程序级别的优先级，那么选择应用规则。
            if (RuleRecord == null)
            {
                return false;
            }

            if (RuleRecord.Insulation.HasValue)
            {
                return RuleRecord.Insulation.Value;
            }


            return Detect?.Rule?.Insulation ?? false;
        }

        /// <summary>
        /// 考虑隔热层。
        /// </summary>
        /// <returns></returns>
        public Outlines GetThisOutline()
        {
            // The outline comes from EntityElem on the first call. Changing Insulation afterwards
            // does not refresh it.
            if (!Getter.HasValue(_outlineGetter))
            {
                var value = EntityElem.GetOutline();
                if (value == null)
                {
                    Getter.SetValue(ref _outlineGetter, null);
                    // A failed outline lookup records an error tied to the current candidate and
                    // returns null, which makes the outline test reject it.
                    SetError("获取构件一的 Outline 失败。");
                    return null;
                }
                Getter.SetValue(ref _outlineGetter, value);
            }
            return _outlineGetter.Value;
        }

        public IRuleRecord RuleRecord
        {
            get
            {
                return _ruleRecord;
            }
            protected set
            {
                _ruleRecord = value;
            }
        }

        protected ElementFilter BaseFilter
        {
            get
            {
                // The subclass builds the filter only once, on first use.
                if (_baseFilter == null)
                {
                    _baseFilter = GetBaseFilter();
                }
                return _baseFilter;
            }
        }

        public IDetect Detect
        {
            get { return _detect; }
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// 检测 Elem 是否与 element 碰撞。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual bool Check(ElemWrap other)
        {
            // Every detector type except DetectOneOpening requires a rule record before checking.
            if (GetType() != typeof(DetectOneOpening))
            {
                RuleRecord.AssertNotNull("RuleRecord");
            }

            other.AssertNotNull("other");

            // Clears the error and result data left by the previous candidate, so they do not
            // carry over into this result.
            ClearError();
            OtherElem = other;
            OtherInsulationElem = null;
            ResultAppendage.Position = null;
            ResultAppendage.IntersectSolid = null;

            // The candidate's insulation is resolved only when insulation applies. Otherwise
            // OtherInsulationElem stays null and OtherEntityElem falls back to the candidate
            // itself.
            if (RuleInsulation())
            {
                var insulation = other.Insulation;
                if (insulation != null)
                {
                    OtherInsulationElem = ElemWrap.Create(insulation, other.LinkInstanceWrap);
                }
            }

            // A candidate that passes the geometric checks can still be rejected below by
            // connection tests.
            if (!Check2(other))
            {
                return false;
            }

            // 线管和线槽之间的相交检查，如果它们的支持物相交，那么不被认为相交。
            bool isConduitOrCableTray = false;
            // Covers only three pairs: cable tray against cable tray, cable tray against conduit,
            // and conduit against cable tray. Only these pairs get the connection-through-supports
            // exclusion.
            switch (Elem.Elem)
            {
                case CableTray _ when other.Elem is CableTray || other.Elem is Conduit:
                case Conduit _ when other.Elem is CableTray:
                    isConduitOrCableTray = true;
                    break;
            }

            if (isConduitOrCableTray && IsConnectedZero(other.Elem))
            {
                return false;
            }

            // Hook for subclasses. The base version never excludes anything.
            if (IsConnectedOne(other.Elem))
            {
                return false;
            }

            return true;
        }

        private bool Check2(ElemWrap other)
        {
            // 自己和自己不匹配。
            // 这个判定既不是 IsVoid，也不是空间关系，所以写到此地。
            if (other.Id == Elem.Id)
            {
                return false;
            }


            // The outline test runs against the candidate's insulation when that is in use. It
            // rejects most candidates before any solid work.
            if (!FilterByOutline(OtherEntityElem))
            {
                return false;
            }

            if (!IsSpatialRelationMatch(other))
            {
                return false;
            }

            // Collider。

            var match = CheckByCollider(other);
            // A definite collider answer decides the result. Null, which means there is no
            // collider or the collider check threw, falls through to the geometric path.
            if (match.HasValue)
            {
                return match.Value;
            }

            // 如果是堆叠墙，那么后续复杂，另外处理。
            if (Elem.BuiltInCategory == BuiltInCategory.OST_StackedWalls)
            {
                var stackedResult = CheckStackedWall(other);
                return stackedResult;
            }

            if (other.BuiltInCategory == BuiltInCategory.OST_StackedWalls)
            {
                // A stacked wall candidate is expanded into its member walls. Each member is
                // wrapped with the candidate's link instance and rechecked through Check, which
                // resets OtherElem to that member. The first hit returns true.
                var stackedWallMemberIds = (other.Elem as Wall).GetStackedWallMemberIds();
                foreach (var id in stackedWallMemberIds)
                {
                    var wall = other.Document.GetElement(id) as Wall;
                    var other1 = ElemWrap.Create(wall, other.LinkInstanceWrap);

                    if (Check(other1))
                    {
                        return true;
                    }
                }
                return false;
            }

            // 求相交区域。
            // 相交判断“通过”就求 Solid，若求交没有结果则跳过。
            var finalResult = FinalCheck(OtherEntityElem);
            return finalResult;
        }

        /// <summary>
        /// 返回 null 则交给后续检查。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        private bool? CheckByCollider(ElemWrap other)
        {
            other.AssertNotNull("other");

            // If either side has no collider, the method returns null so Check2 continues with
            // other checks.
            var collider1 = GetThisCollider();

            if (collider1 == null)
            {
                return null;
            }

            var collider2 = GetOtherCollider(other);

            if (collider2 == null)
            {
                return null;
            }
            bool? checkResult;
            checkResult = null;
            try
            {
                checkResult = collider1.Check(collider2);
            }
            catch (Exception e)
            {
                // An exception is recorded as an error but not rethrown. checkResult stays null,
                // so the geometric checks still run.
                SetError("使用构件 Collider 分析时出现异常：" + e.Message + "。跳过 Collider 分析。");
            }
            return checkResult;
        }

        protected virtual bool IsConnectedOne(Element other)
        {
            return false;
        }

        protected bool IsConnectedZero(Element other)
        {
            // Depth 1 limits the network search to the immediate neighbourhood of the two
            // elements.
            var mepNetworkDetector = new MepNetworkDetector()
            {
                MaxDepth = 1
            };
            // Null is treated as not connected. An empty list means a direct connection, and All
            // on an empty list is true. Otherwise every element in between must be a
            // FamilyInstance.
            var between = mepNetworkDetector.GetElementsBetweenDfs(Elem.Elem, other);

            // 要么是直接相接，要么是经过支吊架相接。
            return between != null && between.All(element => element is FamilyInstance);
        }

        #endregion

        #region Private

        #region 其他类型检查

        /// <summary>
        /// 如果是堆叠墙类型，使用此方法特别处理。
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        protected virtual bool CheckStackedWall(ElemWrap other)
        {
            other.AssertNotNull("other");

            Element elemMember;

            // Each member is checked by a new detector built by Spawn with the same rule record.
            // The first member that hits returns true.
            var stackedWallMemberIds = (Elem.Elem as Wall).GetStackedWallMemberIds();
            foreach (var id in stackedWallMemberIds)
            {
                elemMember = Elem.Document.GetElement(id) as Wall;
                var detect = Spawn(elemMember, RuleRecord);
                if (detect.Check(other))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual bool FinalCheck(ElemWrap other)
        {
            // For a linked candidate, the union solids of both sides are intersected directly. If
            // either solid or the intersection is null, the result is false.
            if (other.IsLinked)
            {
                var solid1 = EntityElem.GetUnionSolid();
                if (solid1 == null)
                {
                    return false;
                }

                var solid2 = other.GetUnionSolid();

                if (solid2 == null)
                {
                    return false;
                }

                var inter = solid1.Intersect(solid2);

                if (inter == null)
                {
                    return false;
                }

                // Only the linked path fills Position and IntersectSolid. The filter path below
                // leaves them null as reset in Check.
                ResultAppendage.Position = inter.ComputeCentroid();
                ResultAppendage.IntersectSolid = inter;
                return true;
            }

            // For a candidate in the same document, the subclass's base filter decides.
            var contain = BaseFilter.PassesFilter(other.Elem);
            if (!contain)
            {
                return false;
            }

            return true;
        }

        protected static Solid ComputeIntersectSolid(ElemWrap elemWrap1, ElemWrap elemWrap2)
        {
            var solid1 = elemWrap1.GetUnionSolid();
            var solid2 = elemWrap2.GetUnionSolid();
            var solidInter = BooleanOperationsUtils.ExecuteBooleanOperation(solid1, solid2,
                BooleanOperationsType.Intersect);
            // An invalid boolean result is reported as null rather than returned.
            if (!solidInter.IsValid())
            {
                return null;
            }
            return solidInter;
        }

        protected virtual bool IsSpatialRelationMatch(ElemWrap other)
        {
            return true;
        }

        protected virtual bool FilterByRule(ElemWrap elem)
        {
            // Invalid elements are always rejected. With no rule record every valid element
            // passes; otherwise the rule's Kind2 decides.
            if (!elem.IsValid)
            {
                return false;
            }

            if (RuleRecord == null)
            {
                return true;
            }

            if (RuleRecord.Kind2.IsMatch(elem))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Collider

        /// <summary>
        /// Cache key for this element's collider. The base version sets no insulation and type
        /// None; subclasses fill in the real values.
        /// </summary>
        protected virtual ColliderInfo GetThisColliderInfo()
        {
            var colliderInfo1 = new ColliderInfo()
            {
                LinkInstanceId = Elem.LinkInstanceIdValue,
                ElementId = Elem.IdValue,
                Expand = 0,
                Insulation = false,
                ColliderType = ColliderType.None
            };
            return colliderInfo1;
        }

        public ICollider GetOtherCollider(ElemWrap other)
        {
            other.AssertNotNull("other");

            // Without a cache, a collider is built each time it is asked for.
            if (ColliderCache == null)
            {
                return other.GetCollider(RuleInsulation());
            }

            // 可能为 None。
            var otherColliderInfo = GetOtherColliderInfo(other);

            // A type of None returns null without building anything, so CheckByCollider falls back
            // to the later checks.
            if (otherColliderInfo.ColliderType == ColliderType.None)
            {
                return null;
            }

            // The key includes the insulation flag, so bare and insulated colliders of the same
            // element are cached separately.
            if (ColliderCache.TryGetCollider(otherColliderInfo, out var value2))
            {
                return value2;
            }

            var collider = other.GetCollider(RuleInsulation());

            ColliderCache.AddCollider(otherColliderInfo, collider);
            return collider;
        }

        protected ColliderInfo GetOtherColliderInfo(ElemWrap other)
        {
            other.AssertNotNull("other");

            var colliderInfo2 = new ColliderInfo();
            colliderInfo2.LinkInstanceId = other.LinkInstanceIdValue;
            colliderInfo2.ElementId = other.IdValue;
            colliderInfo2.Expand = 0;
            // The flag is true only when insulation applies and the candidate actually has
            // insulation.
            colliderInfo2.Insulation = RuleInsulation() && other.Insulation != null;
            colliderInfo2.ColliderType = other.Elem.GetColliderType();

            return colliderInfo2;
        }

        protected ColliderType ColliderType
        {
            get
            {
                if (!Getter.HasValue(_colliderType))
                {
                    // The collider type of Elem is computed once and reused for the detector's
                    // lifetime.
                    Getter.SetValue(ref _colliderType, Elem.Elem.GetColliderType());
                }
                return _colliderType.Value;
            }
        }

        #endregion

        #endregion

        protected void SetError(string message)
        {
            // Only one error is kept. It records both elements and the rule, is logged, and is
            // replaced by the next error or cleared at the next Check.
            DetectError = new DetectError()
            {
                Elem1 = Elem,
                Elem2 = OtherElem,
                RuleRecord = RuleRecord,
                Message = message
            };
            Logger.Error(DetectError.ToString());
        }

        protected void ClearError()
        {
            DetectError = null;
        }

        #endregion
    }
}
