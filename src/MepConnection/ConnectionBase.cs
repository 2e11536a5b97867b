/*
 * This abstract base holds the shared machinery for joining MEP curves with fittings. Its
 * constructor checks the input curves and records their document, their runtime type and a
 * reference length, and it overwrites the static angle tolerance that every instance and static
 * helper shares. Subclasses put their connection logic in Execute. They use the helpers here to
 * re-fetch curves by id, check curve direction, and pick main and branch curves for taps, tees and
 * crosses by comparing outside size and parallel or perpendicular relations. The sizing helpers
 * copy curves inside a SubTransaction, run a concrete connection on the copies, read connector
 * positions and roll back; ClearTempFittings removes chains of tee-like fittings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;
using View = Autodesk.Revit.DB.View;


namespace MepConnection
{
    /// <summary>
    /// 提供布管系统智能连接方法的抽象类。
    /// </summary>
    public abstract class ConnectionBase
    {
        #region 静态字段
        /// <summary>
        /// 构造临时管线时使用的较长长度。
        /// </summary>
        protected static readonly double LONG_LENGTH = 3280d;
        /// <summary>
        /// 较短的参考长度。
        /// </summary>
        protected static readonly double SHORT_LENGTH = 0.0025602645572916664;

        /// <summary>
        /// 角度容差。
        /// </summary>
        protected static double ANGLE_TOLERANCE = Const.ANGLE_TOLERANCE;
        #endregion

        #region 类常数
        /// <summary>
        /// 由于管件配置问题引发的错误提示信息
        /// </summary>
        public const string FITTING_CONFIG_ERROR = "请检查布管系统配置，以及管件族的配置。";

        /// <summary>
        /// 当前类名。
        /// </summary>
        protected readonly string CLASS_NAME;

        /// <summary>
        /// 管线图元的CLR类型。
        /// </summary>
        protected readonly Type MEP_CURVE_TYPE;
        /// <summary>
        /// 在进行长度比较时使用的临时线的长度，设为输入图元中最大外形尺寸的10倍。
        /// </summary>
        protected readonly double TEMP_LINE_LENGTH;
        #endregion

        #region 字段
        /// <summary>
        /// Built once in the constructor and filled in the order the caller passed the curves. The
        /// InputElems getter returns this same list, so anything a caller does to that list changes
        /// the instance's input set.
        /// </summary>
        private readonly List<MEPCurve> _inputElems;
        /// <summary>
        /// Taken from the first input curve and never reassigned after construction, because the
        /// setter is private and only the constructor uses it.
        /// </summary>
        private Document _doc;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ConnectionBase(params MEPCurve[] inputElems)
        {
            this._inputElems = new List<MEPCurve>();
            // Validation runs before any input is read, so an empty, duplicated or mixed input
            // throws here before any field is derived from inputElems[0].
            ValidInputElems(inputElems);
            this.CLASS_NAME = this.GetType().Name;
            // Index 0 can be read safely only because the validation above has already rejected a
            // null or empty array. Every input passed the type-consistency assertion, so the first
            // element's runtime type stands for all of them.
            this.MEP_CURVE_TYPE = inputElems[0].GetType();
            this.InputElems.AddRange(inputElems);
            this.Doc = inputElems.First().Document;
            // The largest outside roughness among the inputs, times ten. For example, inputs with
            // outside sizes 0.5 and 1.2 give 1.2 × 10 = 12.
            this.TEMP_LINE_LENGTH = inputElems.Select(a => a.GetSelfRoughness(SizeType.Outside, false)).Max() * 10;
            // This writes a static field, so each new instance replaces the tolerance seen by
            // every other instance and by the static helpers that read ANGLE_TOLERANCE. Until an
            // instance is built, the field holds Const.ANGLE_TOLERANCE. Most helpers below pass
            // Const.ANGLE_TOLERANCE directly; the obsolete four-curve GetCrossMaster reads this
            // field.
            ANGLE_TOLERANCE = MepConnectionConfig.AngleTolerance;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 需要执行连接的布管系统图元。
        /// </summary>
        public List<MEPCurve> InputElems
        {
            // Returns the live list, not a copy.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._inputElems; }
        }

        /// <summary>
        /// 需要执行连接布管系统图元所在的Document对象。
        /// </summary>
        protected Document Doc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._doc; }

            // Only the constructor assigns the document.
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this._doc = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 执行连接。
        /// </summary>
        /// <returns>连接过程中创建的图元。</returns>
        public abstract IEnumerable<Element> Execute();

        /// <summary>
        /// 将一个管线图元ID转换成实际对象。
        /// </summary>
        /// <param name="eid">管线图元的ID。</param>
        /// <param name="obj">要转换为的对象。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryGetMepCurve(ElementId eid, ref MEPCurve obj)
        {
            // The cached object is replaced by a fresh document lookup when it is null, when Revit
            // has invalidated it (for example after the element was deleted or replaced during an
            // earlier step), or when it belongs to a different id. Otherwise the caller's object
            // is kept as is.
            if (obj == null || !obj.IsValidObject || obj.Id != eid)
            {
                obj = this.GetMepCurve(eid);
            }
            else
            {
                if (eid != obj.Id)
                {
                    throw new InvalidOperationException("TryGetMepCurve 方法调用异常：传入的ID与对象不匹配");
                }
            }
        }

        /// <summary>
        /// 将一个管线图元ID转换成实际对象（总是从文档重新取出）。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void TryGetMepCurve<T>(ElementId eid, out T obj) where T : MEPCurve
        {
            // Unlike the ref overload, this one always goes back to the document. The cast throws
            // InvalidCastException when the element is a regular MEPCurve of a subtype other than
            // T.
            obj = (T)this.GetMepCurve(eid);
        }

        /// <summary>
        /// 根据ID获取对应图元。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MEPCurve GetMepCurve(ElementId eid)
        {
            eid.AssertNotNullAndValid("eid");
            // Document.GetElement returns null for an id with no element, and the as cast turns
            // any non-MEPCurve element into null. Both cases, and curves that fail IsRegularMep,
            // end in the ArgumentException below.
            var elem = this.Doc.GetElement(eid) as MEPCurve;
            if (elem != null && elem.IsValidObject && elem.IsRegularMep())
            {
                return elem;
            }
            else
            {
                throw new ArgumentException("无法根据ID取出有效的常规直管线图元", eid.ToString());
            }
        }


        /// <summary>
        /// 简单验证从界面传入的有效图元集合，只验证同一Document，不验证顺序。
        /// 唯一性与顺序，要在需要验证的方法里完成。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        protected static void ValidInputElems(IEnumerable<MEPCurve> inputElems)
        {
            // The empty check comes first so that the later assertions never run on an empty
            // sequence. Duplicates, mixed curve types and pinned curves are rejected after the
            // document check. Order and uniqueness beyond this are left to the callers.
            inputElems.AssertNotNullOrEmpty("inputElems");
            inputElems.AssertRegularMeps();
            inputElems.AssertSameDocument();
            inputElems.AssertDifferentElement();    //检测是否有重复项
            inputElems.AssertConsitentType();
            inputElems.AssertUnpinned();
        }

        /// <summary>
        /// 验证非空管线图元是否可用作接头旋转和测量尺寸的参考线。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void ValidMepCurve(MEPCurve elem, XYZ oriDir, string msg = null)
        {
            if (string.IsNullOrWhiteSpace(msg))
            {
                msg = string.Empty;
            }
            else
            {
                msg = msg + " ";
            }

            // A null element, a null direction or a zero-length direction makes the method return
            // without any check or exception. IsMepCurveValid therefore reports such input as
            // valid.
            if (elem != null && oriDir != null && !oriDir.IsZeroLength())
            {
                if (elem.IsValidObject)
                {
                    // Regenerating first makes the connectors and direction read below reflect
                    // changes made earlier in the open transaction.
                    elem.Document.Regenerate();
                    var connList = elem.GetConnectors(ConnectorType.End).ToArray();
                    // If any end connector has been invalidated, the check stops here with
                    // EndConnectorInvalidException, before the direction is compared.
                    if (connList.All(a => a.IsValidObject))
                    {
                        var dir = elem.GetDirectionVector();
                        var angle = dir.AngleTo(oriDir);
                        // The curve passes only when its direction is non-zero and lies within
                        // Const.ANGLE_TOLERANCE of oriDir. A failing curve is classified by its
                        // angle: an angle of π within EPS means the curve runs backwards
                        // (inverted); any other failing angle, such as 0.3 rad against a smaller
                        // tolerance, means it is tilted.
                        if (dir.IsZeroLength() || !angle.LessThan(Const.ANGLE_TOLERANCE, Const.EPS))
                        {
                            if (angle.GreaterOrEqual(Const.PI, Const.EPS))
                            {
                                throw new MepCurveLineInvertedException(elem, oriDir);
                            }
                            else
                            {
                                throw new MepCurveLineTiltException(elem, oriDir);
                            }
                        }
                    }
                    else
                    {
                        throw new EndConnectorInvalidException(oriDir);
                    }
                }
                else
                {
                    throw new MepCurveInvalidException(oriDir);
                }
            }
        }

        /// <summary>
        /// 测试管线状态是否符合要求。
        /// </summary>
        /// <param name="elem">需要验证状态的管线图元。</param>
        /// <param name="oriDir">管线连接方向向量。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        protected static bool IsMepCurveValid(MEPCurve elem, XYZ oriDir)
        {
            try
            {
                // Only exceptions of type MepCurveException or a derived type are turned into
                // false. Any other exception, for example one raised by Regenerate inside
                // ValidMepCurve, still propagates to the caller.
                ValidMepCurve(elem, oriDir);
            }
            catch (MepCurveException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 由连接方向向量求出管线应延长的连接件在<see cref="Connector"/>集合中的索引。
        /// 用于构造长度相等的大小管线。
        /// </summary>
        /// <param name="elem">用于判断顺序的管线图元。</param>
        /// <param name="dir">管线延长方向的向量</param>
        /// <returns>返回0和1。</returns>
        /// <exception cref="ArgumentException">当管线图元为空时引发</exception>
        /// <exception cref="InvalidOperationException">方向向量与管线方向垂直时引发</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetEndConnectorIndex(MEPCurve elem, XYZ dir)
        {
            elem.AssertRegularMep();
            dir.AssertNotZeroVector("dir");
            // The index follows the angle between the curve's Front direction and dir. For
            // example, dir equal to the curve direction gives angle 0 and index 1, and the
            // opposite direction gives π and index 0. An angle of π/2 within EPS cannot decide
            // either end, so it throws.
            var selfDir = elem.GetSelfDirection(RevitOrient.Front);
            var angle = selfDir.AngleTo(dir);
            if (angle.LessThan(Const.PI / 2, Const.EPS))
            {
                return 1;
            }
            else if (angle.GreaterThan(Const.PI / 2, Const.EPS))
            {
                return 0;
            }
            else
            {
                throw new InvalidOperationException("方向向量与管线方向垂直，不能确定要提取的末端连接件");
            }
        }

        /// <summary>
        /// 由两个管线图元求出垂直接头中主管与支管的组合。
        /// </summary>
        /// <param name="elem1">输入的管线图元。</param>
        /// <param name="elem2">输入的管线图元。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<ElementId, ElementId> GetTapMaster(MEPCurve elem1, MEPCurve elem2)
        {
            // The result is (main, branch). elem1 is tried as the main curve first, so when each
            // curve passes IsCenterT against the other, elem1 becomes the main.
            if (elem1.IsCenterT(elem2, SizeType.Outside))
            {
                return new Pair<ElementId, ElementId>(elem1.Id, elem2.Id);
            }
            else if (elem2.IsCenterT(elem1, SizeType.Outside))
            {
                return new Pair<ElementId, ElementId>(elem2.Id, elem1.Id);
            }
            else
            {
                throw new InvalidOperationException("连接二管垂直接头时无法判断干管与支管");
            }
        }

        /// <summary>
        /// 由两个管线图元求出正三通中主管与支管的组合。
        /// </summary>
        /// <param name="elem1">输入的管线图元。</param>
        /// <param name="elem2">输入的管线图元。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<ElementId, ElementId> GetTeeMaster(MEPCurve elem1, MEPCurve elem2)
        {
            // Same selection as GetTapMaster, including the preference for elem1 when both orders
            // pass; only the exception message differs.
            if (elem1.IsCenterT(elem2, SizeType.Outside))
            {
                return new Pair<ElementId, ElementId>(elem1.Id, elem2.Id);
            }
            else if (elem2.IsCenterT(elem1, SizeType.Outside))
            {
                return new Pair<ElementId, ElementId>(elem2.Id, elem1.Id);
            }
            else
            {
                throw new InvalidOperationException("连接二管三通时无法求出干管与支管");
            }
        }

        /// <summary>
        /// 由三个管线图元求出正三通中主管与支管的组合。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Triple<ElementId, ElementId, ElementId> GetTeeMaster(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3)
        {
            var inputs = new MEPCurve[] { elem1, elem2, elem3, };
            // Each curve is tried in turn as the branch e. The other two are sorted with
            // MepRoughnessComparer.Outside, and they must be center-parallel to each other while
            // the first of them is not parallel to e. The first candidate that passes wins, and
            // the result is (last after sorting, first after sorting, branch). Example: if elem2
            // and elem3 are parallel and elem1 crosses them, the first iteration already matches.
            foreach (var e in inputs)
            {
                var ins = inputs.Where(a => a.Id != e.Id).ToList();
                ins.Sort(MepRoughnessComparer.Outside);
                if (ins.First().IsCenterParallelTo(ins.Last(), Const.ANGLE_TOLERANCE) && !ins.First().IsCenterParallelTo(e, Const.ANGLE_TOLERANCE))
                {
                    return new Triple<ElementId, ElementId, ElementId>(ins.Last().Id, ins.First().Id, e.Id);
                }
            }

            throw new InvalidOperationException("连接三管三通时无法求出一对平行干管与支管");
        }

        /// <summary>
        /// 由两个管线图元求出正四通中主管与支管的组合。
        /// </summary>
        /// <param name="elem1">输入的管线图元。</param>
        /// <param name="elem2">输入的管线图元。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Pair<ElementId, ElementId> GetCrossMaster(MEPCurve elem1, MEPCurve elem2)
        {
            var list = new List<MEPCurve> { elem1, elem2, };
            // Sorting fixes which curve is tested as the main one: the last after sorting must
            // form a center cross with the first, and the pair is returned in that (last, first)
            // order.
            list.Sort(MepRoughnessComparer.Outside);

            if (list.Last().IsCenterCross(list.First(), SizeType.Outside))
            {
                return new Pair<ElementId, ElementId>(list.Last().Id, list.First().Id);
            }

            throw new InvalidOperationException("连接+型二管时无法求出主管与从管");
        }

        /// <summary>
        /// 由三个管线图元求出正四通中主管与支管的组合。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Triple<ElementId, ElementId, ElementId> GetCrossMaster(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3)
        {
            var inputs = new MEPCurve[] { elem1, elem2, elem3, };
            // Each curve is tried as the main e, and it must form a center T with both of the
            // other two. The first e that passes is returned with the other two in (last, first)
            // order after sorting by outside size.
            foreach (var e in inputs)
            {
                var ins = inputs.Where(a => a.Id != e.Id).ToList();
                ins.Sort(MepRoughnessComparer.Outside);
                if (e.IsCenterT(ins.First(), SizeType.Outside) &&
                    e.IsCenterT(ins.Last(), SizeType.Outside))
                {
                    return new Triple<ElementId, ElementId, ElementId>(e.Id, ins.Last().Id, ins.First().Id);
                }
            }

            throw new InvalidOperationException("连接+型三管时无法求出一个主管与两个从管");
        }

        /// <summary>
        /// 由四个管线图元求出正四通中主管与支管的组合。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        protected static Pair<Pair<ElementId, ElementId>, Pair<ElementId, ElementId>> GetCrossMaster(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3, MEPCurve elem4)
        {
            var inputs = new MEPCurve[] { elem1, elem2, elem3, elem4, };
            // The duplicate check matters because the pairing below tells curves apart only by Id.
            inputs.AssertSameDocument();
            inputs.AssertDifferentElement();

            foreach (var e in inputs)
            {
                // A curve is a usable pivot only when exactly one other curve is parallel to it
                // under the shared ANGLE_TOLERANCE. Zero partners or two or more partners skip it.
                var ins = inputs.Where(a => a.Id != e.Id && a.IsCenterParallelTo(e, ANGLE_TOLERANCE)).ToList();
                if (ins.Count == 1)
                {
                    var master = e;
                    var slave = ins[0];
                    var others = inputs.Where(a => a.Id != master.Id && a.Id != slave.Id).ToList();
                    // The remaining two curves must be parallel to each other, and neither may be
                    // parallel to either curve of the first pair. Otherwise this pivot is
                    // abandoned and the loop moves on.
                    if (others[0].IsCenterParallelTo(others[1], Const.ANGLE_TOLERANCE))
                    {
                        if (!others.First().IsCenterParallelTo(master, ANGLE_TOLERANCE)
                            && !others.First().IsCenterParallelTo(slave, ANGLE_TOLERANCE)
                            && !others.Last().IsCenterParallelTo(master, ANGLE_TOLERANCE)
                            && !others.Last().IsCenterParallelTo(slave, ANGLE_TOLERANCE))
                        {
                            var mainPairList = new List<MEPCurve> { master, slave, };
                            var brachPairList = new List<MEPCurve> { others.First(), others.Last(), };
                            mainPairList.Sort(MepRoughnessComparer.Outside);
                            brachPairList.Sort(MepRoughnessComparer.Outside);
                            var mainPair = new Pair<MEPCurve, MEPCurve>(mainPairList.Last(), mainPairList.First());
                            var brachPair = new Pair<MEPCurve, MEPCurve>(brachPairList.Last(), brachPairList.First());

                            // Within each pair, the member that sorts last leads. The pair whose
                            // leader compares greater by outside size becomes the main pair. When
                            // the leaders compare equal, the pair whose leader has the smaller
                            // ElementId is chosen as main; for example, leader ids 100 and 205
                            // keep the pair led by 100 as main.
                            var compare = MepRoughnessComparer.Outside.Compare(mainPair.First, brachPair.First);
                            ElementId mainId1, mainId2, branchId1, branchId2;
                            if (compare > 0)
                            {
                                mainId1 = mainPair.First.Id;
                                mainId2 = mainPair.Second.Id;
                                branchId1 = brachPair.First.Id;
                                branchId2 = brachPair.Second.Id;
                            }
                            else if (compare < 0)
                            {
                                mainId1 = brachPair.First.Id;
                                mainId2 = brachPair.Second.Id;
                                branchId1 = mainPair.First.Id;
                                branchId2 = mainPair.Second.Id;
                            }
                            else if (mainPair.First.Id <= brachPair.First.Id)
                            {
                                mainId1 = mainPair.First.Id;
                                mainId2 = mainPair.Second.Id;
                                branchId1 = brachPair.First.Id;
                                branchId2 = brachPair.Second.Id;
                            }
                            else
                            {
                                mainId1 = brachPair.First.Id;
                                mainId2 = brachPair.Second.Id;
                                branchId1 = mainPair.First.Id;
                                branchId2 = mainPair.Second.Id;
                            }

                            var mainIds = Pair.Create(mainId1, mainId2);
                            var branchIds = Pair.Create(branchId1, branchId2);

                            return Pair.Create(mainIds, branchIds);
                        }
                    }
                }
            }

            throw new InvalidOperationException("连接四管四通时无法求出一对干管和一对支管（一对干管相互平行，一对支管相互平行，一对干管与支管并不一定垂直）");
        }

        /// <summary>
        /// 由四个管线图元求出正四通中主管与支管的组合。
        /// 按外形尺寸从大到小排序，取最大者为干管，方向与其最接近者为另一干管，其余两个为支管。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Pair<Pair<ElementId, ElementId>, Pair<ElementId, ElementId>> GetCrossMaster(MEPCurve elem1, MEPCurve elem2, MEPCurve elem3, MEPCurve elem4, double angleToler)
        {
            var list = new List<MEPCurve> { elem1, elem2, elem3, elem4, };
            // Curves are sorted by outside size, largest first, with near-equal sizes judged by
            // DoubleComparer.DefaultRough. Ties go to the lower integer id, so the result does not
            // depend on the argument order. The assertions run after this sort.
            list = list.OrderByDescending(a => a.GetSelfRoughness(SizeType.Outside, false), DoubleComparer.DefaultRough).ThenBy(a => a.Id.IntegerValue).ToList();
            list.AssertSameDocument();
            list.AssertDifferentElement();
            list.AssertRegularMeps();

            var mainElem1 = list[0];
            var dir = mainElem1.GetSelfDirection(RevitOrient.Front);
            // The other three are ordered by acute angle to the first main's direction, compared
            // with a tenth of the angle comparer. Ties go to the larger outside size, then to the
            // lower id. Example: with the main along X and the others at 0°, 90° and 90°, the 0°
            // curve becomes the second main and the two 90° curves become branches.
            var list2 = list.Where(a => a.Id != mainElem1.Id).OrderBy(a => a.GetDirectionVector().AcuteAngleTo(dir), DoubleComparer.AngleComparer * 0.1).ThenByDescending(a => a.GetSelfRoughness(SizeType.Outside, false), DoubleComparer.DefaultRough).ThenBy(a => a.Id.IntegerValue).ToList();
            var mainElem2 = list2[0];
            var dir2 = mainElem2.GetSelfDirection(RevitOrient.Front);
            var braElem1 = list2[1];
            var dir3 = braElem1.GetSelfDirection(RevitOrient.Front);
            var braElem2 = list2[2];
            var dir4 = braElem2.GetSelfDirection(RevitOrient.Front);

            // Each pair only has to be parallel within angleToler. Nothing here checks the angle
            // between the main pair and the branch pair.
            var firstPair = dir.IsParallelTo(dir2, angleToler);
            var secondPair = dir3.IsParallelTo(dir4, angleToler);

            if (firstPair && secondPair)
            {
                return Pair.Create(Pair.Create(mainElem1.Id, mainElem2.Id), Pair.Create(braElem1.Id, braElem2.Id));
            }

            throw new InvalidOperationException("连接四管四通时无法求出一对干管和一对支管（一对干管相互平行，一对支管相互平行，一对干管与支管并不一定垂直）");
        }

        /// <summary>
        /// 使管线图元高程方向与指定向量同向。
        /// </summary>
        /// <param name="elem">需要旋转的管线图元。</param>
        /// <param name="refTop">作为参照的向量。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static void RectifySelfRotation(MEPCurve elem, XYZ refTop)
        {
            var selfTop = elem.GetSelfDirection(RevitOrient.Top);
            var selfWid = elem.GetSelfDirection(RevitOrient.Front);
            // The signed angle from the curve's Top direction to refTop is measured in the plane
            // normal to its Front direction. For example, Top = +Z with refTop = -Z gives π, a
            // half turn.
            var angle = selfTop.AngleOnPlaneTo2(refTop, selfWid);
            if (!angle.IsAlmostZero(Const.EPS))
            {
                // The SubTransaction needs a transaction already open on the document. Regenerate
                // runs before Commit so that later geometry queries see the rotated curve.
                using (SubTransaction st = new SubTransaction(elem.Document))
                {
                    st.Start();
                    // The rotation axis is the curve's own location line, so the curve turns in
                    // place and its path does not move.
                    ElementTransformUtils.RotateElement(elem.Document, elem.Id, elem.GetLine(), angle);
                    elem.Document.Regenerate();
                    st.Commit();
                }
            }
        }

        /// <summary>
        /// 通过比较支管线两点到主管线的距离确定在主管线正负哪一个方向连接支管线，
        /// 返回的<see cref="XYZ"/>用作支管线连接主管线的连接件的高程方向向量的求法中。
        /// 若交点距支管线起点较近，则返回支管线方向的反向；否则返回支管线方向。
        /// </summary>
        /// <param name="masElem">作为主管线图元</param>
        /// <param name="braElem">作为支管线图元</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static XYZ GetSlaveConnZ(MEPCurve masElem, MEPCurve braElem)
        {
            var masLine = masElem.GetLine();
            var braLine = braElem.GetLine();
            // The Second point of the overlapped-point pair is the one measured against both ends
            // of the branch curve.
            var p0 = masLine.GetOverlappedPoints(braLine).Second;
            var dist0 = p0.DistanceTo(braLine.GetEndPoint(0));
            var dist1 = p0.DistanceTo(braLine.GetEndPoint(1));

            // Example: a branch from (0,0,0) to (0,5,0) with p0 at (0,0,0) gives dist0 = 0 < dist1
            // = 5, so the reversed branch direction is returned. Equal distances within EPS return
            // the branch direction unchanged.
            if (dist0.LessThan(dist1, Const.EPS))
            {
                return -braLine.Direction;
            }
            else
            {
                return braLine.Direction;
            }
        }

        /// <summary>
        /// 为独立的主管线和支管线图元构造用于长度相等算法中的较短管线。
        /// </summary>
        /// <param name="masElem">供参考以求出DN和高程方向用的主管线图元。</param>
        /// <param name="slaElem">供参考以求出方向，使该方向垂直于该管线与主管线组成的平面的次管线图元。</param>
        /// <param name="shortDir">较短管线相对较长管线的偏移方向。</param>
        /// <param name="size">较短管线相对较长管线的偏移距离。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static Line CalcShortLine(MEPCurve masElem, MEPCurve slaElem, XYZ shortDir, Double size)
        {
            var masLine = masElem.GetLine();           //无边界的管线，用作计算较短线的较长管线
            var slaLine = slaElem.GetLine();           //无边界的管线，用作计算较短线的较短管线

            var masDir = masLine.Direction;
            var slaDir = slaLine.Direction;

            // The plane normal is perpendicular to both curve directions, and the plane passes
            // through the slave curve's origin. Projecting both lines onto it puts them in one
            // plane, so their offsets and intersections can be computed.
            var norm = masDir.CrossProduct(slaDir).Normalize();

            var refPlane = PlaneRevit.CreateByNormalAndOrigin(norm, slaLine.Origin);

            var masProj = masLine.Project(refPlane);
            var slaProj = slaLine.Project(refPlane);

            // The incoming shortDir is replaced by the main curve's side vector for that
            // direction; round curves use GetRoundSideVector and other shapes use GetSideVector.
            shortDir = masElem.IsRound() ?
                masElem.GetRoundSideVector(shortDir) :
                masElem.GetSideVector(shortDir);
            var py0Trans = Transform.CreateTranslation(shortDir * size);
            // The projected main line is moved size units along the side vector. Where it crosses
            // the projected slave line is p0; a line from p0 along the side vector then meets the
            // projected main line at p1.
            var py0 = (Line)masProj.CreateTransformed(py0Trans);

            var p0 = py0.GetOverlappedPoints(slaProj).First;
            var ry = Line.CreateUnbound(p0, shortDir);
            var p1 = ry.GetOverlappedPoints(masProj).First;

            // Example: main along X through the origin, slave along Y at x = 3, side vector +Y and
            // size 2. Then p0 = (3,2,0), p1 = (3,0,0), and the returned line runs 2 units from p1
            // to p0.
            return Line.CreateBound(p1, p0);
        }

        /// <summary>
        /// 用弯头大头中心线距离测量弯头尺寸。
        /// </summary>
        /// <param name="elem1">需要测量尺寸的管线图元。</param>
        /// <param name="elem2">需要测量尺寸的管线图元。</param>
        /// <param name="vector1">与elem1对应的方向向量。</param>
        /// <param name="vector2">与elem2对应的方向向量。</param>
        /// <param name="proj">用于求在指定向量上距离的向量。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        internal static double TestElbowSize(MEPCurve elem1, MEPCurve elem2, XYZ vector1, XYZ vector2, XYZ proj)
        {
            var list = new List<MEPCurve>() { elem1, elem2, };
            //数据要求检测
            {
                list.AssertRegularMeps();
                list.AssertSameDocument();
                list.AssertDifferentElement();
                list.AssertConsitentType();
                NaiveArgumentHelperExtensions.AssertOrthogonal(elem1, elem2);

                if (elem1.IsCenterParallelTo(elem2, Const.ANGLE_TOLERANCE))
                {
                    throw new InvalidOperationException("平行管线不能测量弯头尺寸");
                }

                vector1.AssertNotZeroVector("vector1");
                vector2.AssertNotZeroVector("vector2");

                if (!elem1.GetDirectionVector().IsParallelTo(vector1, Const.ANGLE_TOLERANCE) ||
                    !elem2.GetDirectionVector().IsParallelTo(vector2, Const.ANGLE_TOLERANCE))
                {
                    throw new InvalidOperationException("传入的向量与管线不对应，不能测量弯头尺寸");
                }

                // The angle between the two vectors must lie in [π/2, π). For example, 90° or 135°
                // pass, while 60° or 180° throw.
                if (vector1.AngleTo(vector2).LessThan(Math.PI / 2, Const.EPS) ||
                    !vector1.AngleTo(vector2).LessThan(Math.PI, Const.EPS))
                {
                    throw new InvalidOperationException("传入的两个方向向量错误，不能测量弯头尺寸");
                }
                proj.AssertNotZeroVector("proj");
            }

            var doc = elem1.Document;
            var result = 0.0;
            using (SubTransaction st = new SubTransaction(doc))
            {
                st.Start();

                // Each copy starts at its overlapped point and runs LONG_LENGTH opposite its
                // vector, so the elbow is built where the two copies meet.
                var ol = elem1.GetLine().GetOverlappedPoints(elem2.GetLine());
                var line1 = Line.CreateBound(ol.First, ol.First - vector1 * LONG_LENGTH);
                var line2 = Line.CreateBound(ol.Second, ol.Second - vector2 * LONG_LENGTH);
                var melem1 = elem1.CopyMepCurve(line1);
                var melem2 = elem2.CopyMepCurve(line2);
                var conn1 = melem1.GetConnectorByVector(vector1, ConnectorType.End);
                var conn2 = melem2.GetConnectorByVector(vector2, ConnectorType.End);
                var mock = new ElbowObtuse(melem1, melem2, vector1, vector2);
                var f1 = mock.Execute();
                // The connectors are fetched again after Execute so that their positions describe
                // the copies once the elbow has been placed between them.
                conn1 = melem1.GetConnectorByVector(vector1, ConnectorType.End);
                conn2 = melem2.GetConnectorByVector(vector2, ConnectorType.End);
                result = conn1.Origin.DistanceOnVector(conn2.Origin, proj);
                // Rolling back discards the copies and the elbow, so the document is left as it
                // was and only the measured distance survives.
                st.RollBack();
            }

            return result;
        }

        /// <summary>
        /// 用弯头大头中心线距离测量弯头尺寸。
        /// </summary>
        /// <param name="elem1">需要测量尺寸的管线图元。</param>
        /// <param name="elem2">需要测量尺寸的管线图元。</param>
        /// <param name="vector1">与elem1对应的方向向量。</param>
        /// <param name="vector2">与elem2对应的方向向量。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Pair<XYZ, XYZ> TestElbowSize(MEPCurve elem1, MEPCurve elem2, XYZ vector1, XYZ vector2)
        {
            var list = new List<MEPCurve>() { elem1, elem2, };

            //数据要求检测
            {
                list.AssertRegularMeps();
                list.AssertSameDocument();
                list.AssertDifferentElement();
                list.AssertConsitentType();
                NaiveArgumentHelperExtensions.AssertOrthogonal(elem1, elem2);

                if (elem1.IsCenterParallelTo(elem2, Const.ANGLE_TOLERANCE))
                {
                    throw new InvalidOperationException("平行管线不能测量弯头尺寸");
                }

                vector1.AssertNotZeroVector("vector1");
                vector2.AssertNotZeroVector("vector2");

                if (!elem1.GetDirectionVector().IsParallelTo(vector1, Const.ANGLE_TOLERANCE) ||
                    !elem2.GetDirectionVector().IsParallelTo(vector2, Const.ANGLE_TOLERANCE))
                {
                    throw new InvalidOperationException("传入的向量与管线不对应，不能测量弯头尺寸");
                }

                if (vector1.AngleTo(vector2).LessThan(Math.PI / 2, Const.EPS) ||
                    !vector1.AngleTo(vector2).LessThan(Math.PI, Const.EPS))
                {
                    throw new InvalidOperationException("传入的两个方向向量错误，不能测量弯头尺寸");
                }
            }

            // Normalizing makes each temporary copy exactly LONG_LENGTH long. An unnormalized
            // vector would scale the copies by its own length.
            if (!vector1.IsUnitLength())
            {
                vector1 = vector1.Normalize();
            }

            if (!vector2.IsUnitLength())
            {
                vector2 = vector2.Normalize();
            }

            var doc = elem1.Document;
            using (SubTransaction st = new SubTransaction(doc))
            {
                st.Start();
                try
                {
                    var ol = elem1.GetLine().GetOverlappedPoints(elem2.GetLine());
                    var line1 = Line.CreateBound(ol.First, ol.First - vector1 * LONG_LENGTH);
                    var line2 = Line.CreateBound(ol.Second, ol.Second - vector2 * LONG_LENGTH);
                    var melem1 = elem1.CopyMepCurve(line1);
                    var melem2 = elem2.CopyMepCurve(line2);
                    var conn1 = melem1.GetConnectorByVector(vector1, ConnectorType.End);
                    var conn2 = melem2.GetConnectorByVector(vector2, ConnectorType.End);
                    var mock = new ElbowObtuse(melem1, melem2, vector1, vector2);
                    var f1 = mock.Execute();
                    conn1 = melem1.GetConnectorByVector(vector1, ConnectorType.End);
                    conn2 = melem2.GetConnectorByVector(vector2, ConnectorType.End);
                    // Returns the two connector origins on the copies after the elbow is placed.
                    // The caller measures the distances from them instead of projecting onto a
                    // vector here.
                    return Pair.Create(conn1.Origin, conn2.Origin);
                }
                catch (Exception ex)
                {
                    // The exception is logged and rethrown with throw;, which keeps its original
                    // stack. The finally block still rolls the copies back.
                    DiagnosticUtils.Diagnostic(ex, "测试弯头尺寸时发生异常");
                    throw;
                }
                finally
                {
                    st.RollBack();
                }
            }
        }

        /// <summary>
        /// 用布管系统连接器位置计算法测量正三通中两个折管的尺寸。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static double TestTeeSize(MEPCurve master, MEPCurve slave, XYZ proj)
        {
            var list = new List<MEPCurve>() { master, slave, };
            //数据要求检测
            {
                list.AssertRegularMeps();
                list.AssertSameDocument();
                list.AssertDifferentElement();
                list.AssertConsitentType();
                NaiveArgumentHelperExtensions.AssertOrthogonal(master, slave);

                if (!master.IsCenterPerpendicularTo(slave, Const.ANGLE_TOLERANCE))
                {
                    throw new InvalidOperationException("不垂直的管线不能测量正三通的尺寸");
                }

                if (master.IsCenterParallelTo(slave, Const.ANGLE_TOLERANCE))
                {
                    throw new InvalidOperationException("传入的两个管线相互平行，不能测量正三通尺寸");
                }

                proj.AssertNotZeroVector("proj");
            }

            var doc = master.Document;
            var result = 0.0;
            using (SubTransaction st = new SubTransaction(doc))
            {
                st.Start();
                // The main curve is copied twice from the overlapped point, once along dir and
                // once along -dir. The slave is copied once, running away from the main along the
                // main curve's side vector toward the slave, so the copies form a perpendicular
                // tee around one point.
                var dir = master.GetDirectionVector().Normalize();
                var friDir = -dir;
                var secDir = master.IsRound() ?
                    master.GetRoundSideVector(slave.GetDirectionVector()) :
                    master.GetSideVector(slave.GetDirectionVector());
                var ol = master.GetLine().GetOverlappedPoints(slave.GetLine(), Const.ANGLE_TOLERANCE);

                var friLine = Line.CreateBound(ol.First, ol.First + dir * LONG_LENGTH);
                var friLine2 = Line.CreateBound(ol.First, ol.First + friDir * LONG_LENGTH);
                var secLine = Line.CreateBound(ol.Second, ol.Second + secDir * LONG_LENGTH);
                var melem1 = master.CopyMepCurve(friLine);
                var melem2 = master.CopyMepCurve(friLine2);
                var melem3 = slave.CopyMepCurve(secLine);
                var mock = new TeeThreePerpendicular(melem1, melem2, melem3);
                var f1 = mock.Execute();
                // mas1 is the connector of the first main copy that faces back toward the
                // junction, and bra2 is the branch copy's connector at the junction. Their
                // distance along proj is the measured size.
                var mas1 = melem1.GetConnectorByVector(-dir, ConnectorType.End);
                var bra2 = melem3.GetConnectorByVector(-secDir, ConnectorType.End);
                result = mas1.Origin.DistanceOnVector(bra2.Origin, proj);
                // Rolling back removes the three copies and the tee built by
                // TeeThreePerpendicular.
                st.RollBack();
            }

            return result;
        }

        /// <summary>
        /// 由于IF管件必须使用非圆形，故由本方法获取非圆管线。
        /// 若均是圆管线则引发异常；若均非圆管线，返回外形尺寸较大的一个。
        /// </summary>
        /// <param name="other">另一个图元</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y, out MEPCurve other)
        {
            x.AssertValidElement("x");
            y.AssertValidElement("y");
            // Cases in order: two round curves throw; exactly one non-round curve is returned with
            // the round one as other, for example x round and y rectangular returns y with other =
            // x; when both are non-round, the larger by outside size is returned.
            if (x.IsRound() && y.IsRound())
            {
                throw new InvalidOperationException("Section shapes of both elements are round.");
            }

            if (!x.IsRound() && y.IsRound())
            {
                other = y;
                return x;
            }

            if (x.IsRound() && !y.IsRound())
            {
                other = x;
                return y;
            }

            var most = MepRoughnessComparer.GetMostRoughElem(SizeType.Outside, x, y);
            // If GetMostRoughElem returns x, x is returned with y as other; otherwise y is
            // returned with x as other.
            if (most.SameId(x))
            {
                other = y;
                return x;
            }

            other = x;
            return y;
        }
        #endregion



        /// <summary>
        /// 清理与指定管件相连的三通类临时管件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearTempFittings(FamilyInstance fitting)
        {
            fitting.AssertNotNullAndValid("fitting");

            using (SubTransaction st = new SubTransaction(fitting.Document))
            {
                st.Start();
                // A HashSet, so a fitting reached through more than one connector is deleted only
                // once.
                var needRemove = new HashSet<ElementId>();
                // For a family instance that is not an MEP fitting, the set stays empty and the
                // Delete call below removes nothing.
                if (fitting.IsMepFitting())
                {
                    foreach (var c in fitting.GetConnectors(ConnectorType.End))
                    {
                        if (c.IsConnected)
                        {
                            var tempFitting = c.GetConnected();
                            if (tempFitting != null)
                            {
                                var sliFi = tempFitting.Owner as FamilyInstance;
                                if (sliFi != null)
                                {
                                    // Only tee, perpendicular tap, adjustable tap and
                                    // perpendicular spud fittings are followed. Any other part
                                    // type makes continue skip to the next end connector of the
                                    // given fitting.
                                    switch (sliFi.GetMepPartType())
                                    {
                                        case PartType.Tee:
                                        case PartType.TapPerpendicular:
                                        case PartType.TapAdjustable:
                                        case PartType.SpudPerpendicular:
                                            break;
                                        default:
                                            continue;
                                    }

                                    needRemove.Add(sliFi.Id);
                                    // The walk continues through the connector facing opposite the
                                    // connected connector's BasisZ, which is the far side of this
                                    // tee-like fitting.
                                    var temp1 = sliFi.GetConnectorByVector(-tempFitting.BasisZ(), ConnectorType.End);
                                    var temp2 = temp1.GetConnected();
                                    if (temp2 != null)
                                    {
                                        var sliFi2 = temp2.Owner as FamilyInstance;
                                        if (sliFi2 != null)
                                        {
                                            switch (sliFi2.GetMepPartType())
                                            {
                                                case PartType.Tee:
                                                case PartType.TapPerpendicular:
                                                case PartType.TapAdjustable:
                                                case PartType.SpudPerpendicular:
                                                    break;
                                                default:
                                                    // This continue also resumes the outer foreach, so
                                                    // the chain stops here, while the first-level
                                                    // fitting already added stays marked for deletion.
                                                    continue;
                                            }

                                            needRemove.Add(sliFi2.Id);
                                            var temp21 = sliFi2.GetConnectorByVector(-temp2.BasisZ(), ConnectorType.End);
                                            var temp22 = temp21.GetConnected();
                                            if (temp22 != null)
                                            {
                                                var sliFi3 = temp22.Owner as FamilyInstance;
                                                if (sliFi3 != null)
                                                {
                                                    switch (sliFi3.GetMepPartType())
                                                    {
                                                        case PartType.Tee:
                                                        case PartType.TapPerpendicular:
                                                        case PartType.TapAdjustable:
                                                        case PartType.SpudPerpendicular:
                                                            break;
                                                        default:
                                                            continue;
                                                    }

                                                    // The walk reaches at most three fittings beyond the
                                                    // given one on each end connector. A fourth tee-like
                                                    // fitting further along the chain is left in place.
                                                    needRemove.Add(sliFi3.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Every collected fitting is deleted in one call inside the SubTransaction, and
                // the given fitting itself is not added to the set.
                fitting.Document.Delete(needRemove);
                st.Commit();
            }
        }
    }
}
