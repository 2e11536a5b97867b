/*
 * Holds an ordered run of Revit MEP elements as ElementIds from one document, each mapped to the
 * unit flow direction toward the next element, with the final element mapped to null. Routes are
 * built from an element list plus one fewer direction vectors, from a single element with no
 * directions, or by copying another route, optionally reversed, which negates the directions and
 * shifts them one place. Read-only views such as the element list, the MEPCurve subset, the ids
 * without the ends, the reversed ids, the parallel segments and the roughness values are computed
 * on first access and then cached. CombineEndToEnd joins two routes that share an end element by
 * reversing whichever side needs it and rebuilding through the list constructor. Equality compares
 * the stored ids position by position.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using NLog;
using NLog.Config;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;



namespace MepConnection
{
    /// <summary>
    /// 代表除了起点和终点外,按照顺序排列的不带弯头的风/水管(含视图专有的风水管附件，如风口等)，以及连接它们的，两侧具有不同方向或者尺寸的一个异径接头(参数OPT_FABRI_DUCT_TYPE==uct_Joint 且SetPart参数值为1)/三通/四通/连续变径风/水管/软连接接头(参数OPT_FABRI_DUCT_TYPE==uct_Joint 且SetPart参数值为6)/软连接
    /// 另外,其中的图元不得是视图专有图元。
    /// 起点及终点都可以是风管末端设备(包含风口)/系统类型确定的风/水管'nderTube'/含unknown系统类型的风/水管'nderTube'/管件/管路附件/螺旋风管上的开尾件(通过元素比较获得)/无风系统或水系统中的风管(拥有风管末端，可以直接按照主路径方式计算压损)
    /// 但是不能为系统类型确定的风/水管'nderTube'，这类图元必须成为分路。
    /// 主路径上的风/水管除连接典型弯头外，可以由系统类型发生变化，例如可以连接"未知"系统类型和"管道"系统类型的风/水管。
    /// 对于管道，没有等径直通套管调整件这一类东西，因此，对于边上有直通的和异径支管，主路径必须仅要求风水管系统类型'nderTube'组合相同，且连接方式为端对端或者b直通。
    /// 换言之，等径套管直线并不增加主路的压损。
    /// |
    /// 终点可以是每一种风/水系统边界(具体为OPT_SystemHasPressureLoss参数)为是的系统分类(排风系统排风口除外)
    /// 另外，起点可以是'nderTube'角度大于135度的弯头及T形管件，但终点不允许。
    /// 对于风管，起点还可以是系统类型是等压送风系统的风管(此时从等压风系统边界开始计算可以获得多总最大阻力)，外加其他边界的风管，例如干管或支管(不论干支，都不能为分路计算)。
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{DebuggerString}")]
    public sealed class MepNetworkRoute : IEquatable<MepNetworkRoute>
    {
        /// <summary>
        /// Includes both end elements; a route built from a single element has a count of 1.
        /// </summary>
        public int Count => elemIdInternal.Count;

        /// <summary>
        /// 只枚举本对象内包含的风/水管MEP主图元(MEPCurve)，
        /// 且按照存储顺序从起始端开始枚举.
        /// </summary>
        public ReadOnlyCollection<MEPCurve> MepSequence =>
            mepSequenceImp ??= ElementSequence.Where(e => ElementPredicates.IsMepMainElem(e)).Cast<MEPCurve>().ToList().AsReadOnly();

        /// <summary>
        /// 枚举本对象内包含的全部图元，
        /// 枚举以从起始端开始进行，按照存储顺序枚举
        /// </summary>
        public ReadOnlyCollection<Element> ElementSequence
        {
            get
            {
                // Rebuilds only when the cache is null or empty; otherwise the elements fetched on
                // the earlier read are returned again.
                if (elemSequenceImp == null || elemSequenceImp.Count == 0)
                    elemSequenceImp = elemIdInternal.Select(eId => Doc.GetElement(eId)).ToList().AsReadOnly();
                return elemSequenceImp;
            }
        }
        /// <summary>
        /// 按照从起始端开始的存储顺序返回以ElementId表示的此路径图元集，包括任何类型的图元(但均不为类型元素定义ElementType)
        /// </summary>
        public ReadOnlyCollection<ElementId> IdSequence => elemIdReadOnly ??= elemIdInternal.AsReadOnly();

        /// <summary>
        /// 按照从起始端开始的存储顺序返回以ElementId表示的此路径图元集，包括任何类型的图元(但均不为类型元素定义ElementType)，但是不包括首位的两个Element，即主要进行这两个元素中间的对象进行各项加工检测，
        /// 这是进行风系统计算表格中的中间段计算的方法
        /// </summary>
        public ReadOnlyCollection<ElementId> IdSequenceWithoutEnds
        {
            get
            {
                // Built once. With fewer than three ids there is no middle, so the result is
                // empty; for five ids the loop copies indexes 1 to 3.
                if (idSequenceWithoutEndsImp == null)
                {
                    var ids = new List<ElementId>();
                    if (IdSequence.Count >= 3)
                        for (int i = 1; i <= IdSequence.Count - 2; i++)
                            ids.Add(IdSequence[i]);
                    idSequenceWithoutEndsImp = ids.AsReadOnly();
                }
                return idSequenceWithoutEndsImp;
            }
        }

        /// <summary>
        /// 反向的按照倒序存储顺序的以ElementId表示的此路径图元集，通常不需要使用
        /// </summary>
        public ReadOnlyCollection<ElementId> IdSequenceReversed
        {
            get
            {
                if (idSequenceReversedImp == null)
                {
                    // Copies the stored list before reversing, so the stored order that every
                    // index-based member relies on stays intact.
                    var ids = new List<ElementId>(elemIdInternal);
                    ids.Reverse();
                    idSequenceReversedImp = ids.AsReadOnly();
                }
                return idSequenceReversedImp;
            }
        }

        /// <summary>
        /// 以ElementId索引，获取指定ID的图元的指向流动方向的单位向量。如果是最后一个本路径对象内储存的图元，则返回null
        /// </summary>
        public XYZ? this[ElementId id]
        {
            get
            {
                // TryGetValue leaves dir null both for the final element, whose stored value is
                // null, and for an id the route does not hold, so a null result does not tell
                // these cases apart. A single-element route has no dictionary entries and always
                // gives null.
                ElementIdDirDict.TryGetValue(id, out var dir);
                return dir;
            }
        }

        /// <summary>
        /// 只含一个图元时返回该图元的方向；否则返回路径中第一个具有确定方向的图元的流动方向。无法确定方向时返回null
        /// </summary>
        public XYZ? GetParallelDirection(bool allowTurnAround = false)
        {
            // A one-element route has no stored direction, so the direction is read from the
            // element itself: a regular MEP curve's own front direction, or the BasisZ of the
            // first End connector of a transition, flange, cap or union fitting. Any other element
            // gives null.
            if (Count==1)
            {
                var ele = ElementSequence[0];
                if (ElementPredicates.IsRegularMep(ele))
                {
                    if (ele is MEPCurve mc) return mc.GetSelfDirection(RevitOrient.Front);
                }
                if (ele is FamilyInstance fi)
                {
                    if (fi.IsMepTransition() || fi.IsPlumbingFlange() || fi.IsMepCap() || fi.IsMepUnion())
                    {
                        // First() takes whichever End connector the fitting lists first, so the
                        // sense of the returned vector follows that connector.
                        var ct = fi.GetConnectors(ConnectorType.End).First();
                        return ct.BasisZ();
                    }
                }
                return null;
            }
            else {
                XYZ? dirBase = null;
                // dirBaseIndex stays -1 only when no element has a definite direction; dirBase is
                // then also null and the method returns null.
                int dirBaseIndex = -1;

                // 找到第一个可以确定方向的图元的位置
                for (int i = 0; i < ElementSequence.Count; i++)
                {
                    // The first element whose HasDefiniteDirection is true supplies the reference
                    // direction, which is its stored direction toward the next element.
                    if (ElementSequence[i].HasDefiniteDirection())
                    {
                        dirBase = ElementIdDirDict[ElementSequence[i].Id];
                        dirBaseIndex = i;
                        break;
                    }
                }
                // 依次判断
                if (dirBase != null)
                {
                    // Walks back from the last element toward the reference element and returns
                    // the reference direction as soon as any element's direction matches it; at
                    // the latest it reaches the reference element, whose own direction is dirBase.
                    // Only whether a match exists decides between dirBase and null; which element
                    // matched is not used.
                    for (int i = ElementSequence.Count - 1; i >= dirBaseIndex; i--)
                    {
                        var ele = ElementSequence[i];
                        XYZ dirNow = ElementIdDirDict[ele.Id];
                        // The final element stores null, so it borrows the direction of the
                        // element before it, which points into it.
                        if (dirNow == null)
                            dirNow = ElementIdDirDict[ElementSequence[i - 1].Id];
                        // With allowTurnAround an opposite direction also counts, since
                        // IsParallelTo accepts both senses; otherwise IsSameDirectionAs requires
                        // the same sense.
                        if (allowTurnAround && dirNow.IsParallelTo(dirBase))
                            return dirBase;
                        if (!allowTurnAround && dirNow.IsSameDirectionAs(dirBase))
                            return dirBase;
                    }
                    return null;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 返回路径中与<see cref="GetParallelDirection(bool)"/>方向平行的常规MEP管段；allowTurnAround为true时包括反向的管段，否则只包括同向的管段。
        /// 无法确定方向时返回空集合。
        /// </summary>
        /// <remarks>
        /// 本方法可以识别的通常是直管段/散件管段，无法解析弯头。
        /// </remarks>
        public IReadOnlyCollection<MEPCurve> GetParallelElems(bool allowTurnAround = false)
        {
            // Both lists are filled together on the first call, using the direction that call's
            // allowTurnAround flag produced; later calls with either flag read the cached lists
            // without recomputing.
            if (_paralElems == null || _paralElemsNoU == null)
            {
                XYZ direction = GetParallelDirection(allowTurnAround);
                if (direction != null)
                {
                    ReadOnlyCollection<Element> elems = ElementSequence;
                    ReadOnlyCollection<ElementId> ids = IdSequence;
                    List<MEPCurve> result = new(); // 包含转向
                    List<MEPCurve> result2 = new(); // 不包含转向
                    // A one-element route has no stored directions, so a regular MEP element is
                    // taken as parallel to its own direction and placed in both lists.
                    if (elems.Count == 1)
                    {
                        var ele = elems[0];
                        if (ElementPredicates.IsRegularMep(ele))
                        {
                            result.Add(Doc.GetElement(ele.Id) as MEPCurve);
                            result2.Add(Doc.GetElement(ele.Id) as MEPCurve);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < elems.Count; i++)
                        {
                            var ele = elems[i];
                            if (ElementPredicates.IsRegularMep(ele))
                            {
                                if (ele is MEPCurve mep)
                                {
                                    // Each segment's stored value points toward the next element.
                                    // The final element stores null and uses the previous
                                    // element's direction instead; for example, in [pipe A, elbow,
                                    // pipe B] pipe B takes the elbow's direction.
                                    XYZ dir = ElementIdDirDict[mep.Id];
                                    if (dir == null || dir.IsZeroLength())
                                        dir = ElementIdDirDict[elems[i - 1].Id];
                                    // A segment can land in both lists: a same-direction segment
                                    // is also parallel, while an opposite-direction segment goes
                                    // only into the turn-around list.
                                    if (dir.IsParallelTo(direction))
                                        result.Add(Doc.GetElement(ele.Id) as MEPCurve);
                                    if (dir.IsSameDirectionAs(direction))
                                        result2.Add(Doc.GetElement(ele.Id) as MEPCurve);
                                }
                            }
                        }
                    }
                    _paralElems = result.AsReadOnly();
                    _paralElemsNoU = result2.AsReadOnly();
                }
                else
                {
                    // When no direction is found, both caches share one empty list, so later calls
                    // return empty without searching again.
                    _paralElems = _paralElemsNoU = new List<MEPCurve>().AsReadOnly();
                }
            }


            if (allowTurnAround)
                return _paralElems ?? throw ExceptionHelper.ArgumentNull(nameof(_paralElems));
            else
                return _paralElemsNoU ?? throw ExceptionHelper.ArgumentNull(nameof(_paralElemsNoU));

        }

        /// <summary>
        /// Wraps each parallel segment in an ElemWrap and caches the wrapped list per flag, so each
        /// flag's wrappers are created once and then shared by every caller.
        /// </summary>
        public IReadOnlyCollection<ElemWrap> GetParalElemWraps(bool allowTurnAround = false)
        {
            if (allowTurnAround)
            {
                if (_paralElemWraps == null)
                    _paralElemWraps = GetParallelElems(true).Select(m => new ElemWrap(m)).ToList().AsReadOnly();
                return _paralElemWraps ?? throw ExceptionHelper.ArgumentNull(nameof(_paralElemWraps));
            }
            else
            {
                if (_paralElemWrapsNoU == null)
                    _paralElemWrapsNoU = GetParallelElems().Select(m => new ElemWrap(m)).ToList().AsReadOnly();
                return _paralElemWrapsNoU ?? throw ExceptionHelper.ArgumentNull(nameof(_paralElemWrapsNoU));
            }
        }
        public int AverageIdNumber
        {
            get
            {
                // int.MinValue marks an unset value and every constructor sets it. The first read
                // averages the integer id values and truncates toward zero; for example, ids 10,
                // 11 and 13 average 11.33 and give 11. The result is kept for later reads.
                if (_averageregNo == int.MinValue)
                    _averageregNo = (int)elemIdInternal.Select(id => id.IntegerValue).Average();
                // If the truncated average itself equals int.MinValue, it cannot be told apart
                // from the unset marker, and the exception below is thrown.
                if (_averageregNo != int.MinValue)
                    return _averageregNo;
                throw new ArgumentOutOfRangeException("换算平均ID数出错");
            }
        }



        /// <summary>
        /// 构造函数(私有，不允许外部对象以此方式实例化，而是只能以复制自身对象的方式实例化)。
        /// 构造一个空的实例化对象。此方法用来构造一个不包含任何内容的管网路由对象
        /// </summary>
        private MepNetworkRoute()
        {
            // Sets the unset marker for AverageIdNumber; no id collections are created here.
            _averageregNo = int.MinValue;
        }

        /// <summary>
        /// 复制构造函数，以route的方向和顺序复制为新的管网路径对象(而不是浅复制)
        /// </summary>
        /// <param name="route">要复制的管网路径</param>
        /// <param name="reversed">是否要将 route 倒置</param>
        /// <exception cref="ArgumentNullException"></exception>
        private MepNetworkRoute(MepNetworkRoute route, bool reversed = false)
        {
            // Sets the same unset marker, so the copy computes its own average on demand.
            _averageregNo = int.MinValue;

            // 构造函数参数检查
            route.AssertNotNull(nameof(route));

            // 对类的字段初始化复制
            docImp = route.Doc.GetElement(route.elemIdInternal.First()).Document; // 然后，构造内部核心字段
            // The set of ids is the same for both orders, so it is copied unchanged.
            elemIdSetQuick = new HashSet<ElementId>(route.elemIdSetQuick);
            if (reversed)
            {
                elemIdInternal = new List<ElementId>();
                ElementIdDirDict = new Dictionary<ElementId, XYZ>();
                // Reversing walks from the last id down to index 1. Each id gets the negated
                // direction of the element that preceded it, because that vector pointed into the
                // current element. For [A,B,C] with directions a and b, the result is [C,B,A],
                // with C mapped to -b, B to -a and A to null as the new end.
                for (int i = route.elemIdInternal.Count - 1; i >= 1; i--)
                {
                    elemIdInternal.Add(route.elemIdInternal[i]);
                    // An id already in the dictionary keeps the direction first given to it, so a
                    // repeated id is keyed once in the map even though the list holds it twice.
                    if (!ElementIdDirDict.ContainsKey(route.elemIdInternal[i]))
                        ElementIdDirDict.Add(route.elemIdInternal[i], -route.ElementIdDirDict[route.elemIdInternal[i - 1]]);
                }
                elemIdInternal.Add(route.elemIdInternal[0]);
                ElementIdDirDict.Add(route.elemIdInternal[0], null);
            }
            else
            {
                // Copies the dictionary and the list so the new route does not share the source's
                // collections; the ElementId and XYZ objects inside are shared.
                ElementIdDirDict = new Dictionary<ElementId, XYZ>(route.ElementIdDirDict);
                elemIdInternal = new List<ElementId>(route.elemIdInternal);
            }

        }


        /// <summary>
        /// 类内构造函数。
        /// 使用指定的Element序列和方向向量序列初始化一个新的实例，方向向量序列的计数必须比Element序列的计数少1。
        /// </summary>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentWrongTypeException"/>
        /// <exception cref="InvalidOperationException"/>
        internal MepNetworkRoute(IList<Element> elemSequence, IList<XYZ> dirSequence)
        {
            _averageregNo = int.MinValue;

            // 参数健全性检查
            elemSequence.AssertNotNullOrEmpty(nameof(elemSequence)); // 需要是数量至少为1的实例化的非空集合
            elemSequence.AssertSameDocument();
            // Only main MEP elements, fittings and accessories are accepted; a single element of
            // any other kind rejects the whole sequence.
            if (elemSequence.Any(e => !ElementPredicates.IsMepMainElem(e) && !ElementPredicates.IsMepFitting(e) && !ElementPredicates.IsMepAccessory(e)))
                throw ExceptionHelper.ArgumentWrongType("elemSequence 传入的图元不是构成MEP管网路径的有效图元");
            // An empty direction list skips the zero-vector check; the count rule below allows
            // that only for a single element.
            if (dirSequence != null && dirSequence.Any())
                dirSequence.AssertAllNotZero();


            // 构造函数的次要参数检查，确保一个元素序列必须对应一个方向序列，且elemSequence的计数比dirSequence的计数大一
            int aheadCount = elemSequence.Count;
            int backCount = dirSequence.Count;
            // For example, four elements need exactly three directions: one for each element
            // except the last, which has nothing further to point to.
            if (aheadCount - backCount != 1)
                throw new InvalidOperationException("传入的图元序列计数必须比方向向量序列计数多1");

            // 对类的字段初始化对象
            docImp = elemSequence.First().Document; // 先构造外部动态属性
            elemIdSetQuick = new HashSet<ElementId>();
            elemIdInternal = new List<ElementId>();
            ElementIdDirDict = new Dictionary<ElementId, XYZ>();

            // 然后，构造内部核心字段
            for (int i = 0; i < aheadCount - 1; i++)
            {
                // Duplicates are checked among the first Count-1 elements, each paired with the
                // direction at the same index.
                var id = elemSequence[i].Id;
                if (elemIdSetQuick.Contains(id))
                    throw new InvalidOperationException("实例化管网路径对象时传入了重复的图元ID");
                elemIdSetQuick.Add(id);
                elemIdInternal.Add(id);
                ElementIdDirDict.Add(id, dirSequence[i]);
            }
            // The last element is stored with a null direction, which the indexer,
            // GetParallelDirection and CombineEndToEnd read as the end of the route.
            elemIdSetQuick.Add(elemSequence[aheadCount - 1].Id);
            elemIdInternal.Add(elemSequence[aheadCount - 1].Id);
            ElementIdDirDict.Add(elemSequence[aheadCount - 1].Id, null);
        }

        /// <summary>
        /// 类内构造函数，构造一个只含一个MEP图元(管段或管件)的管网路径对象.
        /// </summary>
        /// <param name="singleElem"></param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentWrongTypeException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        internal MepNetworkRoute(Element singleElem)
        {
            _averageregNo = int.MinValue;

            // A single-element route accepts regular MEP curves and fittings but not accessories,
            // unlike the list constructor.
            if (!ElementPredicates.IsRegularMep(singleElem) &&
                !ElementPredicates.IsMepFitting(singleElem))

                throw ExceptionHelper.ArgumentWrongType(nameof(singleElem), singleElem, singleElem.GetType());

            // 初始化成员变量
            docImp = singleElem.Document;
            elemIdSetQuick = new HashSet<ElementId> { singleElem.Id };
            elemIdInternal = new List<ElementId>() { singleElem.Id };
            // The direction dictionary stays empty, so indexer lookups return null and the
            // direction members read the element itself instead.
            ElementIdDirDict = new Dictionary<ElementId, XYZ>();
        }
        #region ========== 内部属性 ==========

        /// <summary>
        /// 只读实例属性，返回此对象所属的文档。
        /// </summary>
        private Document Doc => docImp;

        #endregion ========== 内部属性 ==========

        #region ========== 内部字段 ==========



        /// <summary>
        /// 所属文档属性
        /// </summary>
        private readonly Document docImp;


        /// <summary>
        /// 只枚举本对象内包含的风/水管MEP主图元(MEPCurve)，按照存储顺序从起始端开始枚举.
        /// </summary>
        private ReadOnlyCollection<MEPCurve> mepSequenceImp;

        /// <summary>
        /// 按照存储顺序缓存的本对象内包含的全部图元
        /// </summary>
        private ReadOnlyCollection<Element> elemSequenceImp = null;

        /// <summary>
        /// 以ElementId类型内部保存的ID列表，改字段和此类对象的内部方法交互，其安全性靠外部构造和方法保证，不直接暴露
        /// </summary>
        private readonly List<ElementId> elemIdInternal = null;

        /// <summary>
        /// 包含本对象中全部ElementId的HashSet，以便快速检查，本字段为初始化时自动生成，对对象修改无效
        /// </summary>
        private readonly HashSet<ElementId> elemIdSetQuick = null;

        /// <summary>
        /// 按照从起始端开始的存储顺序返回以ElementId表示的此路径全部图元集，包括任何类型的图元(不返回RevitType),由于Readonly系列集合使用的同一引用的集合，修改集合，这里也会同时修改
        /// </summary>
        private ReadOnlyCollection<ElementId> elemIdReadOnly = null;

        /// <summary>
        /// 缓存的不含首尾图元的ID序列
        /// </summary>
        private ReadOnlyCollection<ElementId> idSequenceWithoutEndsImp = null;

        /// <summary>
        /// 缓存的倒序ID序列
        /// </summary>
        private ReadOnlyCollection<ElementId> idSequenceReversedImp;

        /// <summary>
        /// 以ElementId为键，记录管段指向流动方向的单位矢量，末端图元的值为null
        /// </summary>
        private readonly Dictionary<ElementId, XYZ> ElementIdDirDict = null;

        /// <summary>
        /// 储存Readonly版平行对象(含转向流动方向)
        /// </summary>
        private IReadOnlyCollection<MEPCurve> _paralElems = null;

        /// <summary>
        /// 储存Readonly版平行对象(不含转向流动方向)
        /// </summary>
        private IReadOnlyCollection<MEPCurve> _paralElemsNoU = null;

        /// <summary>
        /// 储存包装后的平行对象(带有转向流动方向)(Readonly)
        /// </summary>
        private IReadOnlyCollection<ElemWrap> _paralElemWraps = null;

        /// <summary>
        /// 储存包装后的平行对象(不带有转向流动方向)(Readonly)
        /// </summary>
        private IReadOnlyCollection<ElemWrap> _paralElemWrapsNoU = null;

        /// <summary>
        /// 储存路径中MEP主图元的粗糙度，以图元ID为键.
        /// </summary>
        private Dictionary<ElementId, double> _roughness = null;

        /// <summary>
        /// 路径中所有图元编号数值的平均值
        /// </summary>
        private int _averageregNo = 0;

        #endregion




        #region ========== 公用方法 ==========

        /// <summary>
        /// 调试时用来显示当前管网有多少元素，以及属于管道系统还是风管系统
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public string DebuggerString
        {
            get
            {
                StringBuilder strBdr = new StringBuilder();
                // The category is judged from the first element only; if that element matches none
                // of the four checks, nothing follows the label.
                strBdr.Append("图元计数：" + Count + ", 管网类别：");
                Element firstElem = Doc.GetElement(elemIdInternal[0]);
                if (ElementPredicates.IsOfMechanical(firstElem))
                    strBdr.Append("风管");
                else if (ElementPredicates.IsOfPlumbing(firstElem))
                    strBdr.Append("管道");
                else if (ElementPredicates.IsOfCableTray(firstElem))
                    strBdr.Append("电缆桥架");
                else if (ElementPredicates.IsOfConduit(firstElem))
                    strBdr.Append("线管");
                return strBdr.ToString();
            }
        }

        /// <summary>
        /// 判断otherRoute的全部图元是否都包含在本路径中，且在本路径中的位置间隔一致
        /// </summary>
        /// <param name="otherRoute"></param>
        /// <returns>包含返回true，否则返回false</returns>
        public bool Contains(MepNetworkRoute otherRoute)
        {
            otherRoute.AssertNotNull(nameof(otherRoute));
            Doc.AsserSameDocument(otherRoute.Doc);
            // This route must be strictly longer, so a route of equal length, including this route
            // itself, is never reported as contained, and an empty other route gives false.
            if (otherRoute.Count > 0 && Count > otherRoute.Count)
            {
                // num1 holds the index of the previous match and num0 the gap between the first
                // two matches; every later pair must show the same gap.
                int num0 = 0;
                int num1 = -1;
                // For this = [A,B,C,D,E] and other = [B,D], B is at 1 and D at 3, a gap of 2, so
                // the result is true. For other = [B,C,E] the first gap is 1, but E at 4 minus C
                // at 2 is 2, so the result is false.
                for (int i = 0; i < otherRoute.Count; i++)
                {
                    if (Contains(otherRoute.elemIdInternal[i]))
                    {
                        if (i != 0)
                        {
                            if (i == 1)
                            {
                                num0 = this.IndexOf(otherRoute.elemIdInternal[i]) - num1;
                            }
                            else
                            {
                                if (IndexOf(otherRoute.elemIdInternal[i]) - num1 != num0)
                                    return false;
                            }
                        }
                        num1 = IndexOf(otherRoute.elemIdInternal[i]);
                    }
                    else
                        return false;
                }
                return true;
            }
            return false;
        }



        public bool Contains(ElementId id)
        {
            id.AssertNotNullAndValid(nameof(id));
            // Uses the hash set built at construction, so the lookup does not scan the ordered
            // list.
            return elemIdSetQuick.Contains(id);
        }

        /// <summary>
        /// 本方法以Int32数字编号形式返回本对象内ElementID的索引，如果没有找到，返回-1
        /// </summary>
        public int IndexOf(ElementId id)
        {
            id.AssertNotNullAndValid(nameof(id));
            // Scans the ordered list and returns the first position, or -1 when the id is absent.
            return elemIdInternal.IndexOf(id);
        }


        public double GetAverageRoughness(SizeType st)
        {
            var dict = Get_roughness(st);
            // Averages only over main MEP curves; a route with none returns 0 instead of calling
            // Average on an empty sequence.
            if (dict.Count > 0)
                return dict.Values.Average();
            return 0;
        }


        /// <summary>
        /// 粗糙度计算方法，返回本对象内各MEP主图元的粗糙度，以图元ID为键
        /// </summary>
        /// <returns>本对象内各MEP主图元的粗糙度</returns>
        /// <exception cref="ArgumentNullException"></exception>
        private Dictionary<ElementId, double> Get_roughness(SizeType a)
        {
            // Filled once. The SizeType passed on that first call decides all cached values, and
            // later calls with another SizeType get the same dictionary.
            if (_roughness == null)
            {
                _roughness = new Dictionary<ElementId, double>();
                var eles = ElementSequence;
                MEPCurve mep = null;
                foreach (var elem in eles)
                {
                    // Only main MEP elements are recorded, so fittings and accessories contribute
                    // no roughness.
                    if (ElementPredicates.IsMepMainElem(elem))
                    {
                        mep = elem as MEPCurve;
                        _roughness.Add(mep.Id, mep.GetSelfRoughness(a));
                    }
                }
            }
            return _roughness ?? throw ExceptionHelper.ArgumentNull(nameof(_roughness));
        }

        /// <summary>
        /// 如果当前路径的头部元素节点或者尾部元素节点为路由对象内其他路径元素所有(即共享端点)，则返回TRUE，否则返回false
        /// </summary>
        public bool HasSameEnd(MepNetworkRoute route)
        {

            // Checks the four pairings of end ids in turn and returns true on the first shared
            // one; interior elements are not examined.
            ElementId thisHeadId = this.elemIdInternal.First();
            ElementId otherHeadId = route.elemIdInternal.First();
            if (thisHeadId == otherHeadId)
                return true;

            ElementId otherTailId = route.elemIdInternal.Last();
            if (thisHeadId == otherTailId)
                return true;

            ElementId thisTailId = this.elemIdInternal.Last();
            if (thisTailId == otherHeadId || thisTailId == otherTailId)
                return true;

            return false;
        }

        /// <summary>
        /// 将两条具有共同端点的管网路径进行端到端的连接，确保没有任何重复元素，返回新的管网路径对象
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public MepNetworkRoute CombineEndToEnd(MepNetworkRoute route)
        {
            route.AssertNotNull(nameof(route));
            Doc.AsserSameDocument(route.Doc);

            ElementId thisHeadId = this.elemIdInternal.First();
            ElementId thisTailId = this.elemIdInternal.Last();
            ElementId otherHeadId = route.elemIdInternal.First();
            ElementId otherTailId = route.elemIdInternal.Last();


            // nextId is this route's far end and otherId is route's far end, both away from the
            // shared element. The flags say which side must be reversed so the joined run reads
            // this route up to the shared element and then route from it.
            ElementId nextId = null;
            ElementId otherId = null;
            bool targetReverseFlag = false;
            bool otherReverseFlag = false;
            // Shared heads: this route is reversed so that the shared id becomes its tail, while
            // route already starts with it.
            if (thisHeadId == otherHeadId)
            {
                nextId = thisTailId;
                otherId = otherTailId;
                targetReverseFlag = true;
                otherReverseFlag = false;
            }
            else if (thisHeadId == otherTailId)
            {
                // This head meets route's tail: both are reversed, so this route ends and route
                // starts with the shared id.
                nextId = thisTailId;
                otherId = otherHeadId;
                targetReverseFlag = true;
                otherReverseFlag = true;
            }
            else if (thisTailId == otherHeadId)
            {
                // This tail meets route's head, so both sides are already in joining order.
                nextId = thisHeadId;
                otherId = otherTailId;
                targetReverseFlag = false;
                otherReverseFlag = false;
            }
            else if (thisTailId == otherTailId)
            {
                // Both tails are shared, so only route is reversed to make it begin with the
                // shared id.
                nextId = thisHeadId;
                otherId = otherHeadId;
                targetReverseFlag = false;
                otherReverseFlag = true;
            }
            else
                throw new InvalidOperationException("要连接的两个管网路径必须至少一端的ID相同");

            // If this route already holds route's far end, the join adds nothing and a copy of
            // this route is returned; likewise a copy of route is returned when it holds this
            // route's far end.
            if (this.Contains(otherId))
                return new MepNetworkRoute(this);
            if (route.Contains(nextId))
                return new MepNetworkRoute(route);

            MepNetworkRoute targetProssed = null;
            MepNetworkRoute sourceProssed = null;
            // Sides that need no reversing are used as they stand, since they are only read below.
            if (targetReverseFlag)
                targetProssed = new(this, true);
            else
                targetProssed = this;

            if (otherReverseFlag)
                sourceProssed = new(route, true);
            else
                sourceProssed = route;



            var eles = new List<Element>();
            var dirs = new List<XYZ>();
            
            // Takes this side's elements and directions except its last one, the shared element,
            // which comes from the other side so it appears only once.
            for (int ind = 0; ind < targetProssed.elemIdInternal.Count - 1; ind++)
            {
                eles.Add(Doc.GetElement(targetProssed.elemIdInternal[ind]));
                dirs.Add(targetProssed.ElementIdDirDict[targetProssed.elemIdInternal[ind]]);
            }

            // The other side contributes every element, but its null final direction is skipped,
            // which keeps the element count one above the direction count. For example, [A,B,C]
            // joined with [C,D,E] gives A,B,C,D,E with four directions.
            for (int ind = 0; ind < sourceProssed.elemIdInternal.Count; ind++)
            {
                eles.Add(Doc.GetElement(sourceProssed.elemIdInternal[ind]));
                if (sourceProssed.ElementIdDirDict[sourceProssed.elemIdInternal[ind]] is not null)
                    dirs.Add(sourceProssed.ElementIdDirDict[sourceProssed.elemIdInternal[ind]]);
            }

            // Building through the list constructor checks the element types and direction counts
            // again, and it throws if an id repeats among the non-final elements.
            return new(eles, dirs);
        }






        public IReadOnlyCollection<KeyValuePair<ElementId, XYZ>> Intersect(Plane pln)
        {
            var pairs = new List<KeyValuePair<ElementId, XYZ>>();
            foreach (var elem in ElementSequence)
            {
                // Only regular MEP segments are tested. Each non-null intersection of the plane
                // with a segment's line is paired with that segment's id, in route order.
                if (ElementPredicates.IsRegularMep(elem))
                {
                    XYZ inters = pln.Intersect(elem.GetLine());
                    if (inters is not null)
                        pairs.Add(new KeyValuePair<ElementId, XYZ>(elem.Id, inters));
                }
            }
            return pairs;
        }


        /// <summary>
        /// ExDEBUG方法，，返回关于此MEP线管网路由对象的文字描述，通常用来进行调试
        /// </summary>
        /// <returns>返回关于此MEP线管网路由对象的文字描述</returns>
        public override string ToString()
        {
            StringBuilder strBdr = new StringBuilder("");

            strBdr.AppendLine(string.Format("管网路径图元计数：{0}", Count));
            foreach (var elem in ElementSequence)
            {
                // MEPCurves print their id, type name and direction, and family instances also
                // print their part type; elements that are neither are left out of the text.
                if (elem is MEPCurve)
                    strBdr.AppendLine(" { " + elem.Id.IntegerValue + " - " + elem.GetType().Name + " - " + this[elem.Id].ToString2() + " }");
                else if (elem is FamilyInstance tran)
                    strBdr.AppendLine(" { " + elem.Id.IntegerValue + " - " + elem.GetType().Name + "." + tran.GetMepPartType() + " - " + this[elem.Id].ToString2() + " }");
            }
            return strBdr.ToString();
        }

        #endregion ========== 公用方法 ==========

        #region ---------- 提供的接口方法（重写 Object 的方法使之具有角色）----------


        /// <summary>
        /// 由于对象的角色发生了变化，因此重写Object对象的GetHashCode方法，返回自定义哈希值。
        /// 由首尾两端Element的ID的值相加得到。
        /// </summary>
        public override int GetHashCode()
        {
            // Equal routes share their first and last ids, so they get the same hash. A route and
            // its reverse also share a hash even though they are not Equal.
            return elemIdInternal.First().IntegerValue + elemIdInternal.Last().IntegerValue;
        }

        /// <summary>
        /// 由于对象的角色发生了变化，因此重写Object对象的Equals方法，使用自定义的比较方法及逻辑
        /// </summary>
        /// <param name="obj">要进行比较的Object对象</param>
        /// <returns>如果角色相同，返回TRUE;否则返回FALSE</returns>
        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            // obj is typed as object here, so this comparison is by reference rather than through
            // the overloaded operator.
            if (this == obj) return true;
            // The class is sealed, so an exact type match is the same as obj being a
            // MepNetworkRoute.
            if (this.GetType() != obj.GetType()) return false; // 属性不类似返回false

            return this.Equals(obj as MepNetworkRoute);
        }

        /// <summary>
        /// 类型强类型比较方法。使用本对象定义的规则进行比较，返回比较结果。
        /// </summary>
        public bool Equals(MepNetworkRoute other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Order matters: [A,B,C] and [C,B,A] hold the same ids but are not equal.
            if (this.Count == other.Count)
            {
                for (int i = 0; i < this.Count; i++)
                {
                    if (this.elemIdInternal[i] != other.elemIdInternal[i])
                        return false;
                }
                return true;
            }
            return false;
        }

        public static bool operator ==(MepNetworkRoute main, MepNetworkRoute other)
        {
            bool ma = main is null;
            bool oa = other is null;
            // Two nulls are equal and exactly one null is unequal; only pairs where both are
            // non-null reach the id comparison.
            if (ma && oa) return true;
            if (ma ^ oa) return false;

            return main.Equals(other);
        }

        public static bool operator !=(MepNetworkRoute main, MepNetworkRoute other)
        {

            return !(main == other);


        }

        #endregion ---------- 提供的接口方法（重写 Object 的方法使之具有角色）----------

        #region ---------- 非接口类的私有或隐藏方法 ----------

        /// <summary>
        /// 判断图元是否为常规MEP管段，或者为变径/法兰/活接/管帽类管件
        /// </summary>
        private static bool IsStraightRunElement(Element elem)
        {
            // Straight-run elements are regular MEP curves plus transition, flange, union and cap
            // fittings, the same fitting kinds whose connector direction GetParallelDirection
            // reads for a one-element route.
            if (ElementPredicates.IsRegularMep(elem))
                return true;
            if (ElementPredicates.IsMepFitting(elem))
            {
                FamilyInstance fi = elem as FamilyInstance;
                return fi.IsMepTransition() || fi.IsPlumbingFlange() || fi.IsMepUnion() || fi.IsMepCap();
            }
            return false;
        }

        #endregion ---------- 非接口类的私有或隐藏方法 ----------
	}
}
