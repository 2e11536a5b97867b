/*
 * Moves Revit ducts, pipes, cable trays and conduits along a plane's normal so they sit a first
 * distance from the plane and a fixed spacing from each other. The constructor checks the curves
 * and sorts them along the normal. Execute then takes a near and far reference point for each
 * curve, groups the curves that move when one of them is nudged, and moves only the first curve of
 * each group. Each group is placed relative to the far point of the group placed before it. The
 * moves run in sub-transactions, so a transaction must already be open on the document. Static
 * helpers test whether moving one element shifts another, compare location points and split
 * elements by a plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MepAdjustment.Spacing
{
    /// <summary>
    /// Holds the curves in sorted order and the reference points that Execute computes; ReferPoints
    /// is only added to and never cleared.
    /// </summary>
    public sealed class MultiSpacing
    {
        #region Private Fields
        // 定义一个Autodesk.Revit.DB.Document字段存储文档对象。
        private readonly Document _doc;

        // 定义一个构件集的群
        private readonly List<MEPCurve> _mepCurves;

        // 定义一个分段图元集群
        private List<List<MEPCurve>> _groups;

        /// <summary>
        /// Keyed by curve id; First is the curve's near point along Normal and Second its far
        /// point, both taken before any curve is moved.
        /// </summary>
        private readonly Dictionary<ElementId, Pair<XYZ, XYZ>> _referPoints =
            new Dictionary<ElementId, Pair<XYZ, XYZ>>();

        //  定义一个Autodesk.Revit.DB.XYZ字段存储偏移的基平面的起始点
        private readonly XYZ _origin;

        // 定义一个方向
        private readonly XYZ _normal;

        // 参照平面
        private Plane _referPlane;

        // 构成不同管线类型的解析边定义模式的字典
        private readonly Dictionary<Type, SpacingMethod> _methods =
            new Dictionary<Type, SpacingMethod>
            {
                {typeof(Duct), SpacingMethod.Exterior},
                {typeof(Pipe), SpacingMethod.Center},
                {typeof(CableTray), SpacingMethod.Exterior},
                {typeof(Conduit), SpacingMethod.Center}
            };

        // 第一个构件与基平面的距离
        private readonly double _firstDistance;

        // 间距距离
        private readonly double _spacingDistance;

        // 图元是否具有包含隔热绝缘层
        private readonly InsulationUsage _insulation;
        #endregion

        #region Constructors
        /// <summary>
        /// 使用已知构件的集合、基平面、构件间距离，初始化<see cref="MultiSpacing" />的新实例。
        /// </summary>
        /// <param name="elems">构件的集合。</param>
        /// <param name="basePlane">基平面。</param>
        /// <param name="firstDistance">第一个构件与基平面的距离，单位ft。</param>
        /// <param name="spacing">构件间距离，单位ft。</param>
        /// <param name="insulation">构件是否包含了隔热绝缘层。</param>
        /// <exception cref="ArgumentNullException">参数不能为空。</exception>
        /// <exception cref="Exception">异常抛出的相关情况：<br />1.构件既不是管道也不是风管;<br />2.构件已被固定。</exception>
        public MultiSpacing(
            IEnumerable<MEPCurve> elems, Plane basePlane, double firstDistance,
            double spacing, InsulationUsage insulation = InsulationUsage.WithInsulation)
        {
            // Every argument is checked before any field is set; zero distances pass and only
            // negative ones are rejected.
            basePlane.AssertNotNull(nameof(basePlane));
            if (firstDistance < 0)
                throw ExceptionHelper.ArgumentNegative(nameof(firstDistance), firstDistance.ToString());
            if (spacing < 0)
                throw ExceptionHelper.ArgumentNegative(nameof(spacing), spacing.ToString());
            elems.AssertNotNullOrEmpty(nameof(elems));
            elems.AssertValidElements();
            elems.AssertSameDocument();
            elems.AssertDifferentElement();
            elems.AssertUnpinned();
            elems.AssertRegularMeps();
            // AssertSameDocument above makes the first curve's document the document of every
            // curve.
            _doc = elems.First().Document;
            _normal = basePlane.Normal;
            _origin = basePlane.Origin;

            _firstDistance = firstDistance;
            _spacingDistance = spacing;
            // WithInsulation measures each curve's size with its insulation; any other value
            // measures its outside size.
            var sizeType = insulation == InsulationUsage.WithInsulation
               ? SizeType.Insulation
               : SizeType.Outside;
            // This order drives both grouping and placement: curves whose midpoints lie nearer
            // along Normal come first, ties put the larger GetSelfRoughness value first, and the
            // lowest id breaks any remaining tie, so the same input always sorts the same way.
            _mepCurves = elems
               .OrderBy(a => a.Midpoint(), new PointDirectionComparer(Normal))
               .ThenByDescending(a => a.GetSelfRoughness(sizeType), DoubleComparer.DefaultRough)
               .ThenBy(a => a.Id.IntegerValue)
               .ToList();
            _insulation = insulation;
        }

        /// <summary>
        /// Uses one distance both for the gap to the base plane and for the gap between groups.
        /// </summary>
        public MultiSpacing(
            IEnumerable<MEPCurve> elems, Plane basePlane,
            double distance, InsulationUsage insulation = InsulationUsage.WithInsulation)
          : this(elems, basePlane, distance, distance, insulation) { }
        #endregion

        #region Public Properties
        private Document Doc => _doc;

        /// <summary>
        /// The plane is built lazily from Normal and Origin, and it is rebuilt whenever the cached
        /// object is no longer valid.
        /// </summary>
        public Plane ReferPlane =>
            _referPlane?.IsValidObject == true
                ? _referPlane
                : _referPlane = PlaneRevit.CreateByNormalAndOrigin(Normal, Origin);

        /// <summary>
        /// 获取或设置<see cref="Duct" />的方法。
        /// </summary>
        /// <value>默认情况下基于外部。</value>
        public SpacingMethod DuctMethod
        {
            get => ReferConduces[typeof(Duct)];
            // Any value other than Center is stored as Exterior, so the dictionary only ever holds
            // those two methods for ducts.
            set => ReferConduces[typeof(Duct)] = value == SpacingMethod.Center
                ? SpacingMethod.Center
                : SpacingMethod.Exterior;
        }

        /// <summary>
        /// 获取或设置<see cref="Pipe" />的方法。
        /// </summary>
        /// <value>默认情况下基于中心。</value>
        public SpacingMethod PipeMethod
        {
            get => ReferConduces[typeof(Pipe)];
            // Any value other than Exterior is stored as Center.
            set => ReferConduces[typeof(Pipe)] = value == SpacingMethod.Exterior
                ? SpacingMethod.Exterior
                : SpacingMethod.Center;
        }

        /// <summary>
        /// 获取或设置<see cref="CableTray" />的方法。
        /// </summary>
        /// <value>默认情况下基于外部。</value>
        public SpacingMethod CableTrayMethod
        {
            get => ReferConduces[typeof(CableTray)];
            // Any value other than Center is stored as Exterior.
            set => ReferConduces[typeof(CableTray)] = value == SpacingMethod.Center
                ? SpacingMethod.Center
                : SpacingMethod.Exterior;
        }

        /// <summary>
        /// 获取或设置<see cref="Autodesk.Revit.DB.Electrical.Conduit" />的方法。
        /// </summary>
        /// <value>默认情况下基于中心。</value>
        public SpacingMethod ConduitMethod
        {
            get => ReferConduces[typeof(Conduit)];
            // Any value other than Exterior is stored as Center.
            set => ReferConduces[typeof(Conduit)] = value == SpacingMethod.Exterior
                ? SpacingMethod.Exterior
                : SpacingMethod.Center;
        }

        /// <summary>
        /// The setters above write through this property into _methods, so a change only affects
        /// reference points computed by a later Execute.
        /// </summary>
        private Dictionary<Type, SpacingMethod> ReferConduces => _methods;

        private double FirstDistance => _firstDistance;

        private double SpacingDistance => _spacingDistance;

        private InsulationUsage InsulationUsage => _insulation;
        #endregion

        #region Public Methods

        /// <summary>
        /// 按基平面、首距和间距移动各组构件。
        /// </summary>
        public void Execute()
        {
            // These hold the point and gap that the next group is placed from; the first pass of
            // the loop below sets them to the base plane and the first distance.
            XYZ prePos = null;
            var preDistance = 0.0;
            // The method is looked up by each curve's exact runtime type, which must be one of the
            // four keys of _methods. All reference points are read from the geometry before any
            // curve is moved.
            foreach (var item in MepCurves)
            {
                //finds the spacing method for the element type.
                var type = ReferConduces[item.GetType()];

                // 根据解析模式，获取构件的参照点
                var res = GetReferPoint(item, Normal, type, InsulationUsage);

                // 将构件元素转化为可以被检索的形式
                ReferPoints.Add(new ElementId(item.Id.IntegerValue), res);
            }

            // GroupByIntersection itself nudges and rolls back curves, so it runs only after every
            // reference point has been recorded.
            Groups = GroupByIntersection();
            for (var loc = 0; loc < Groups.Count; loc++)
            {
                // 获取组当中的每一组进行操作
                var item = Groups[loc];

                // Only the first curve of each group is moved. ToGroup puts the curve most
                // perpendicular to Normal at index 0, so its reference points set the group's
                // position.
                var mepCurve = item[0];

                // 计算移动向量
                if (loc == 0)
                {
                    // The first group is measured from the base plane origin with FirstDistance;
                    // every later group is measured from the previous group's far point with
                    // SpacingDistance.
                    prePos = Origin;
                    preDistance = FirstDistance;
                }

                // The near point is moved along Normal until it lies the wanted distance past
                // prePos. Example: with origin (0,0,0), Normal (0,0,1), FirstDistance 2 and a near
                // point at z=3, the move is (0,0,-1).
                var move = GetMoveVector(ReferPoints[mepCurve.Id].First, prePos,
                    Normal, preDistance);

                // A SubTransaction can only start inside an open Transaction on Doc, so Execute
                // must be called within one.
                using (var st = new SubTransaction(Doc))
                {
                    st.Start();
                    ElementTransformUtils.MoveElement(Doc, mepCurve.Id, move);
                    st.Commit();
                }

                // The far point is shifted by the same move to give the next group's starting
                // point. Example: a near point placed at z=2 with a far point 0.3 ft above it
                // gives prePos at z=2.3; with SpacingDistance 0.5 the next near point lands at
                // z=2.8.
                prePos = ReferPoints[mepCurve.Id].Second + move;
                preDistance = SpacingDistance;
            }
        }

        /// <summary>
        /// 将<paramref name="toMove" />沿<paramref name="dir" />平移后，
        /// 若<paramref name="toCheck" />的位置未改变，则认为它是孤立的。
        /// </summary>
        /// <param name="toCheck">待测构件。</param>
        /// <param name="toMove">移动构件。</param>
        /// <param name="dir">移动方向。</param>
        /// <exception cref="ArgumentNullException">参数不能为空。</exception>
        /// <exception cref="Exception">异常抛出的相关情况：<br/>
        /// 1. 构件不是风管或管道；<br/>
        /// 2. 构件已被固定；<br/>
        /// 3. 文档为只读。</exception>
        public static bool IsIsolate(MEPCurve toCheck, Element toMove, XYZ dir)
        {
            // Both elements must be regular MEP curves in the same writable document, and dir must
            // be non-zero.
            toCheck.AssertRegularMep();
            toMove.AssertRegularMep();
            toCheck.AssertSameDocument(toMove, nameof(toCheck), nameof(toMove));
            var doc = toCheck.Document;
            doc.AssertNotReadOnly();
            dir.AssertNotZeroVector(nameof(dir));
            // dir is normalized so that the test move below is exactly 100 mm whatever the length
            // of the input vector.
            dir = dir.IsUnitLength()
                ? dir
                : dir.Normalize();
            Transaction tr1 = null;
            SubTransaction st = null;
            try
            {
                // A transaction of its own is opened only when the document is not already
                // modifiable; otherwise the caller's open transaction is used.
                if (!doc.IsModifiable)
                {
                    tr1 = tr1 ?? new Transaction(doc, @"测试图元平移孤立性");
                    tr1.Start();
                }

                var originPoint = toCheck.GetLine();
                var originPoints = new List<XYZ>
                    {originPoint.GetEndPoint(0), originPoint.GetEndPoint(1)};
                st = st ?? new SubTransaction(doc);
                st.Start();
                // The test move is 100 mm along dir, converted to feet, Revit's internal length
                // unit.
                ElementTransformUtils.MoveElement(doc, toMove.Id, dir * 100d.UnitMmToFt());
                // The document is regenerated so that toCheck's line reflects any change caused by
                // moving toMove.
                doc.Regenerate();
                var newPoint = toCheck.GetLine();
                var newPoints = new List<XYZ>
                    {newPoint.GetEndPoint(0), newPoint.GetEndPoint(1)};
                // Returns true only when both endpoints of toCheck stay within 1e-06 of where they
                // were, meaning moving toMove did not shift toCheck.
                return newPoints[0].IsAlmostEqualTo(originPoints[0], 1e-06)
                    && newPoints[1].IsAlmostEqualTo(originPoints[1], 1e-06);
            }
            finally
            {
                // The sub-transaction is disposed before its parent transaction, which it would
                // otherwise leave open.
                st?.Dispose();
                // The sub-transaction and transaction are disposed without being committed, so the
                // test move is not kept; Revit rolls back a started transaction that is disposed
                // before it is finished.
                tr1?.Dispose();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// 获取给定构件在指定方向上的参照起点和终点。
        /// </summary>
        /// <param name="elem">图元</param>
        /// <param name="dir">方向</param>
        /// <param name="sm">间距计算方式。</param>
        /// <param name="usage">隔热层使用情况。</param>
        /// <returns>
        /// 起点为中心线起点，终点为方向为起点方向。
        /// 或起点为在方向上最近的点，终点为在方向上最远的点。
        /// </returns>
        private static Pair<XYZ, XYZ> GetReferPoint(
            MEPCurve elem, XYZ dir, SpacingMethod sm, InsulationUsage usage)
        {
            // Center uses the curve's centerline endpoints; Exterior uses the closest and farthest
            // points of the curve's solid along dir.
            switch (sm)
            {
                case SpacingMethod.Center:
                    var mline = elem.GetCurve();
                    var start = mline.GetEndPoint(0);
                    var end = mline.GetEndPoint(1);
                    var vector = end - start;
                    // The endpoints are ordered so that First lies behind Second along dir.
                    // Example: with dir (0,0,1), start at z=5 and end at z=3, the dot product is
                    // -2, so the pair is (end, start). A curve perpendicular to dir gives 0 and
                    // keeps the (start, end) order.
                    if ((vector).DotProduct(dir).GreaterOrEqual(0, Constants.Epsilon))
                        return Pair.Create(start, end);
                    return Pair.Create(end, start);
                case SpacingMethod.Exterior:
                    var w = new ElemWrap(elem);
                    // With insulation, the insulation solid is used when there is one, and the
                    // union solid otherwise.
                    var solid = usage == InsulationUsage.WithInsulation
                        ? w.GetInsulationSolid() ?? w.GetUnionSolid()
                        : w.GetUnionSolid();
                    return solid.ClosestFarthestPoints(dir, 100);
                default:
                    // Only Center and Exterior are handled; any other value throws.
                    throw ExceptionHelper.ArgumentOutOfRange("method", sm.ToString());
            }
        }

        /// <summary>
        /// 获取指定线的起始点和终止点。
        /// </summary>
        /// <param name="elem">图元</param>
        /// <returns>起点和终止点。</returns>
        private static List<XYZ> GetCurvePoint(MEPCurve elem)
        {
            // Returns a new two-point list of the curve's line endpoints, start first;
            // GroupByIntersection compares these lists before and after a nudge.
            elem.AssertRegularMep();
            var mline = elem.GetLine();
            return new List<XYZ>
                { mline.GetEndPoint(0), mline.GetEndPoint(1) };
        }

        /// <summary>
        /// 获取将移动点沿方向移动到距基准点指定距离处的移动向量。
        /// </summary>
        /// <param name="pointToMove">移动点。</param>
        /// <param name="referPoint">基准点。</param>
        /// <param name="vector">方向。</param>
        /// <param name="distance">平移距离（单位为英尺）。</param>
        /// <returns>
        /// 沿方向的移动向量。
        /// </returns>
        private static XYZ GetMoveVector(
            XYZ pointToMove, XYZ referPoint, XYZ vector, double distance)
        {
            referPoint.AssertNotNull(nameof(referPoint));
            pointToMove.AssertNotNull(nameof(pointToMove));
            vector.AssertNotZeroVector(nameof(vector));
            var direction = vector.IsUnitLength()
                ? vector
                : vector.Normalize();
            // The offset from pointToMove to the target point is projected onto direction, so the
            // move never leaves the normal axis. Example: target (0,0,2), point (5,5,3), direction
            // (0,0,1) gives a dot product of -1 and a move of (0,0,-1).
            return ((referPoint + direction * distance - pointToMove)
             .DotProduct(direction) * direction);
        }

        /// <summary>
        /// 以目标点集合在<paramref name="vector"/>方向上最近的点计算移动向量。
        /// </summary>
        /// <param name="targetPoints">目标点集合。</param>
        /// <param name="referPoint">基平面的起始点（通常为原点）。</param>
        /// <param name="vector">方向，不必为单位向量。</param>
        /// <param name="distance">移动的距离（以ft为准）。</param>
        /// <returns>沿方向的移动向量。</returns>
        private static XYZ GetMoveVector(
            IEnumerable<XYZ> targetPoints, XYZ referPoint, XYZ vector, double distance)
        {
            targetPoints.AssertNotNullOrEmpty(nameof(targetPoints));
            referPoint.AssertNotNull(nameof(referPoint));
            vector.AssertNotZeroVector(nameof(vector));

            // The point of the set that lies nearest along vector is used as the point to move.
            return GetMoveVector(targetPoints.ClosestFarthestPoints(vector).First, referPoint, vector, distance);
        }

        /// <summary>
        /// 以实体的参数点在<paramref name="vector"/>方向上最近的点计算移动向量。
        /// </summary>
        /// <param name="solid">实体。</param>
        /// <param name="referPoint">基平面的起始点（通常为原点）。</param>
        /// <param name="vector">方向，不必为单位向量。</param>
        /// <param name="distance">移动的距离（以ft为准）。</param>
        /// <returns>沿方向的移动向量；实体没有参数点时为 null。</returns>
        private static XYZ GetMoveVector(
            Solid solid, XYZ referPoint, XYZ vector, double distance)
        {
            solid.AssertValidSolid();
            var points = solid.GetParamPoints(100);
            // When the solid yields no parameter points there is nothing to measure, so null is
            // returned instead of a vector.
            return points.Count > 0
                ? GetMoveVector(points, referPoint, vector, distance)
                : null;
        }

        private List<MEPCurve> MepCurves => _mepCurves;

        private List<List<MEPCurve>> Groups
        {
            get => _groups;
            set => _groups = value;
        }

        private Dictionary<ElementId, Pair<XYZ, XYZ>> ReferPoints => _referPoints;

        private XYZ Origin => _origin;

        private XYZ Normal => _normal;

        /// <summary>
        /// 按组对当前解析的构件进行分组操作。
        /// </summary>
        /// <returns>分组集合。</returns>
        private List<List<MEPCurve>> GroupByIntersection()
        {
            // Each inner list is one group of ids. A curve belongs to the first group in which it
            // was found to move.
            var groupElementIds = new List<List<ElementId>>();

            // 记录每个构件的原始端点
            var observer = new Dictionary<ElementId, List<XYZ>>();

            foreach (var item in MepCurves)
            {
                // Every curve's endpoints are recorded before any nudge, so each later check
                // compares against the unmoved geometry.
                observer.Add(new ElementId(item.Id.IntegerValue),
                    GetCurvePoint(item));
            }

            for (int index = 0; index < MepCurves.Count; index++)
            {
                var mepCurve = MepCurves[index];

                var itId = mepCurve.Id;

                // 判断当前图元是否属于任意创建的组
                var contained = groupElementIds.SelectMany(a => a).Contains(itId);

                // A curve already taken into an earlier group does not start a group of its own.
                if (contained)
                    continue;

                var newGroup = new List<ElementId> { itId };
                using (var st = new SubTransaction(Doc))
                {
                    try
                    {
                        st.Start();
                        // The curve is nudged 0.1 ft along Normal; Revit measures this in feet.
                        var mov = Normal * 0.1;
                        ElementTransformUtils.MoveElement(Doc, itId, mov);
                        // The document is regenerated so that curves joined to the nudged one
                        // report their shifted endpoints.
                        Doc.Regenerate();
                        // Only curves later in the sorted list are tested against this curve.
                        for (var i = index + 1; i < MepCurves.Count; i++)
                        {
                            var mepCurveOther = MepCurves[i];

                            var idOther = mepCurveOther.Id;

                            var pos = observer[idOther];

                            var line = GetCurvePoint(mepCurveOther);
                            // A curve joins the group when either of its endpoints has moved more
                            // than 1e-06 from its recorded position.
                            if (!line[0].IsAlmostEqualTo(pos[0], 1e-06) ||
                                !line[1].IsAlmostEqualTo(pos[1], 1e-06))
                            {
                                newGroup.Add(idOther);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is passed to Diagnostic and swallowed; the ids gathered up to
                        // that point still form the group.
                        ex.Diagnostic();
                    }
                    finally
                    {
                        // The nudge is always rolled back, so grouping leaves every curve where it
                        // was.
                        st.RollBack();
                    }
                }

                groupElementIds.Add(newGroup);
            }

            // Groups keep the order of their first curve in the sorted list, which is the order in
            // which Execute places them.
            var groups = groupElementIds
               .Select(ToGroup)
               .ToList();

            return groups;
        }

        /// <summary>
        /// 根据指定元素获取他们在分组中的对应组 。
        /// </summary>
        /// <param name="item">图元的标识集合。</param>
        /// <returns>按照排序得到的分组集合。</returns>
        private List<MEPCurve> ToGroup(List<ElementId> item) =>
            item.Select(GetMepCurve).OrderBy(GetDirectionWeight).ToList();
        #endregion

        #region Private Methods
        private MEPCurve GetMepCurve(ElementId i) => (MEPCurve)Doc.GetElement(i);

        /// <summary>
        /// The weight is 0 for a curve perpendicular to Normal and 1 for one parallel to it.
        /// OrderBy is stable, so equal weights keep the sorted order.
        /// </summary>
        private double GetDirectionWeight(MEPCurve i) =>
            Math.Abs(i.GetDirectionVector().DotProduct(Normal));
        #endregion

        #region Public Static /IS/Equal Method
        /// <summary>
        /// Returns true when both arguments are the same reference or both are null, false when
        /// only one of them is null, and otherwise compares the points with a tolerance of 1e-06.
        /// </summary>
        public static bool Equals(LocationPoint point1, LocationPoint point2)
        {
            if (point1 == point2) return true;
            if (point1 == null || point2 == null) return false;
            return point1.Point.AlmostEquals(point2.Point,
                1e-06);
        }
        #endregion

        #region Spacing Static Method
        /// <summary>
        /// 以某个立面作用前后进行剪切后返回的元素集群。
        /// </summary>
        /// <param name="elems">图元集合。</param>
        /// <param name="frontPlane">前平面。</param>
        /// <returns>
        /// 前后两份图元集合。
        /// </returns>
        /// <exception cref="Exception">参数异常。</exception>
        public static Pair<List<Element>, List<Element>> SpiltElements(
            IEnumerable<Element> elems, Plane frontPlane)
        {
            // Returns the front and back lists; the union of the two lists can be smaller than the
            // input, because elements without a solid are left out of both.
            elems.AssertNotNull(nameof(elems));
            frontPlane.AssertNotNull(nameof(frontPlane));

            // The back plane shares the front plane's origin but has the opposite normal, so the
            // two cuts keep opposite halves of space.
            var backPlane = PlaneRevit.CreateByNormalAndOrigin(
                -frontPlane.Normal, frontPlane.Origin);

            var frontElements = new List<Element>();
            var backElements = new List<Element>();

            foreach (var elem in elems)
            {
                var solid = elem.GetUnionSolid();
                // An element with no solid goes into neither list.
                if (solid == null) continue;

                var frontSolid = BooleanOperationsUtils.CutWithHalfSpace(solid, frontPlane);

                // No front part means that the whole element lies on the back side.
                if (frontSolid == null)
                {
                    //说明图元在另一边
                    backElements.Add(elem);
                    continue;
                }
                var backSolid = BooleanOperationsUtils.CutWithHalfSpace(solid, backPlane);
                // No back part means that the whole element lies on the front side.
                if (backSolid == null)
                {
                    // 说明在正平面上
                    frontElements.Add(elem);
                    continue;
                }

                // An element that crosses the plane goes to the side holding more of its volume; a
                // tie, within the 0.001 tolerance, goes to the front list.
                if (frontSolid.Volume.GreaterOrEqual(backSolid.Volume, 0.001))
                {
                    frontElements.Add(elem);
                }
                else
                {
                    backElements.Add(elem);
                }
            }

            return Pair.Create(frontElements, backElements);
        }
        #endregion
    }
}
