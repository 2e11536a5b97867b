/*
 * Geometric helpers for straight MEP curves (ducts, pipes, conduits and cable trays). They
 * classify how two to four curves meet, hand the curves to the matching connection builder, and
 * copy, resize, rotate, lengthen, shorten and reconnect curves. Classification projects each
 * curve's footprint onto a plane normal to both axes and builds four edge lines per curve with
 * GetProjSideLines. OnOneSide then tests whether the other curve's end points stay on one side of
 * those edges. Connect uses StandardOrder to fix which curve fills which argument, and IsCenterL,
 * IsCenterT and IsCenterCross to choose the builder. Most model-changing methods wrap their work
 * in a SubTransaction, which Revit only allows inside an already open Transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Common;
using RevitCommon;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Structure;

using Wintellect.PowerCollections;

using System.Runtime.CompilerServices;

namespace MepConnection
{
    /// <summary>
    /// 暖通管线图元的处理工具集。
    /// </summary>
    internal static class MepCurveUtils
    {
        /// <summary>
        /// Drops irregular curves and sorts the rest into a repeatable order. The sort is by
        /// descending GetSelfRoughness under the rough comparer, then by ascending smallest angle
        /// between the run and a survey axis, then by ascending element id. A curve with roughness
        /// 0.5 therefore precedes one with 0.3 whatever their angles, and two equal curves at equal
        /// angles always come out in id order. Connect passes the first item of this order as the
        /// first argument of ParallelTwo, LConnection and CrossTwo, so changing the order changes
        /// what those builders receive first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<MEPCurve> StandardOrder(IEnumerable<MEPCurve> elems, SizeType sizeType)
        {
            return elems
                .Where(a => a.IsRegularMep())
                .OrderByDescending(a => a.GetSelfRoughness(sizeType, false), Common.DoubleComparer.DefaultRough)
                .ThenBy(a => XyzExtensions.MinAngleToSurveyAxis(a.GetDirectionVector()), Common.DoubleComparer.AngleComparer)
                .ThenBy(a => a.Id.IntegerValue);
        }

        /// <summary>
        /// Checks that the input is a non-empty set of distinct regular curves of one consistent
        /// type in one document. It then picks a builder from the number of curves and the way they
        /// meet, runs it, and returns the elements its Execute yields. Only two, three or four
        /// curves are accepted. Any other count throws NotSupportedException, and so does a two- or
        /// three-curve layout that no shape test recognises.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<Element> Connect(
            IEnumerable<MEPCurve> elems, double climbAngle)
        {
            elems.AssertNotNullOrEmpty("elems");
            elems.AssertRegularMeps();
            elems.AssertSameDocument();
            elems.AssertConsitentType();
            elems.AssertDifferentElement();

            // The normalised angle goes only to the builders that take it; CrossTwo, CrossThree,
            // TapDoubleSides and CrossFourConnection never receive it.
            climbAngle = AngleUtils.ToAcute2(climbAngle);
            // The input is materialised once so the index-based tests below see a fixed order,
            // which stays the caller's order until StandardOrder replaces it.
            var list = elems.ToList();
            if (list.Count == 2)
            {
                // Pairs are tested in a fixed sequence: parallel, L, T with list[0] running
                // through, T with list[1] running through, then cross. The first test that holds
                // decides the builder.
                if (list[0].IsCenterParallelTo(list[1]))
                {
                    // 同方向连接，不必管规格。
                    list = StandardOrder(elems, SizeType.Outside).ToList();
                    return new ParallelTwo(list[0], list[1], climbAngle).Execute();
                }
                else if (MepCurveExt.IsCenterL(list[0], list[1], SizeType.Outside))
                {
                    // L型接头，来立方体的顶点。
                    list = StandardOrder(elems, SizeType.Outside).ToList();
                    // GetElbowVectors supplies the two directions the L connection is built along,
                    // computed from the curves in StandardOrder order.
                    var dirs = ElbowBase.GetElbowVectors(list[0], list[1]);
                    return new LConnection(list[0], list[1], dirs.First, dirs.Second, climbAngle).Execute();
                }
                else if (MepCurveExt.IsCenterT(list[0], list[1], SizeType.Outside))
                {
                    // IsCenterT(list[0], list[1]) holding means list[0] passes through and list[1]
                    // stops at it, so list[1] is the branch. The branch's junction preference,
                    // read by GetTapOrTee, picks the tap or tee builder, and both builders receive
                    // the through curve first.
                    if (MepCurveExt.GetTapOrTee(list[1]) == TapOrTee.Tap)
                    {
                        // 侧接：主管是X，枝管是Y。
                        return new TapTwoConnection(list[0], list[1], climbAngle).Execute();
                    }
                    else
                    {
                        return new TeeTwoConnection(list[0], list[1], climbAngle).Execute();
                    }
                }
                else if (MepCurveExt.IsCenterT(list[1], list[0], SizeType.Outside))
                {
                    // Here list[1] passes through and list[0] stops at it, so list[0]'s preference
                    // is read and the arguments are passed in reverse order.
                    if (MepCurveExt.GetTapOrTee(list[0]) == TapOrTee.Tap)
                    {
                        // 侧接：主管是X，枝管是Y。
                        return new TapTwoConnection(list[1], list[0], climbAngle).Execute();
                    }
                    else
                    {
                        return new TeeTwoConnection(list[1], list[0], climbAngle).Execute();
                    }
                }
                else if (MepCurveExt.IsCenterCross(list[0], list[1], SizeType.Outside))
                {
                    // In a cross each curve passes through the other, so neither is a branch and
                    // StandardOrder alone decides which curve is passed first.
                    list = StandardOrder(elems, SizeType.Outside).ToList();
                    return new CrossTwo(list[0], list[1]).Execute();
                }
                else
                    throw new NotSupportedException();
            }
            else if (list.Count == 3)
            {
                // Each curve is tried in turn as the through curve v, with the other two sorted by
                // StandardOrder. The first candidate that matches a pattern returns, so the input
                // order matters only when more than one candidate would match.
                foreach (var v in list)
                {
                    var remain = StandardOrder(list.Where(a => a.Id != v.Id), SizeType.Outside).ToList();

                    // Here v passes through while both other curves stop at it. If both branches
                    // are perpendicular to v, their junction preferences choose between
                    // TapDoubleSides (both taps) and CrossThree. A pair that is not fully
                    // perpendicular always goes to TapDoubleSides.
                    if (MepCurveExt.IsCenterT(v, remain[0], SizeType.Outside)
                     && MepCurveExt.IsCenterT(v, remain[1], SizeType.Outside))
                    {
                        // x,y,z求交点。
                        if (v.IsCenterPerpendicularTo(remain[0])
                         && v.IsCenterPerpendicularTo(remain[1]))
                        {
                            // 类似T，但x,y,是侧接，z，是主管
                            if (MepCurveExt.GetTapOrTee(remain[0]) == TapOrTee.Tap
                             && MepCurveExt.GetTapOrTee(remain[1]) == TapOrTee.Tap)
                            {
                                return new TapDoubleSides(v, remain[0], remain[1]).Execute();
                            }
                            else
                            {
                                return new CrossThree(v, remain[0], remain[1]).Execute();
                            }
                        }
                        else
                        {
                            return new TapDoubleSides(v, remain[0], remain[1]).Execute();
                        }
                    }
                    else if (remain[0].IsCenterParallelTo(remain[1])
                          && !v.IsCenterParallelTo(remain[0]))
                    {
                        // Reached when v is not a through curve for both others, but those two are
                        // parallel to each other and v is not parallel to them. The two parallel
                        // curves are passed first and v last.
                        return new TeeThreeConnection(remain[0], remain[1], v, climbAngle).Execute();
                    }
                }

                // No curve qualified under either three-curve pattern.
                throw new NotSupportedException();
            }
            else if (list.Count == 4)
            {
                // Four curves skip every shape test and are passed in the caller's order,
                // unsorted.
                return new CrossFourConnection(list[0],
                    list[1], list[2], list[3]).Execute();
            }
            else
                throw new NotSupportedException("管线数量不正确，只能连接2、3、4个直管线图元");
        }

        /// <summary>
        /// Tells whether a reference direction points across the width or across the height of a
        /// non-round section. GetSideVector first reduces the reference to a vector in the section.
        /// That vector is then compared with the curve's own Left/Right axis, which gives Width,
        /// and its Top/Bottom axis, which gives Height. Round curves and directions along the run
        /// throw. So does a reference that ends up diagonal, for example 45 degrees between the two
        /// axes, because it is parallel to neither.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static WidthOrHeight GetWidthOrHeight(MEPCurve elem, XYZ dir)
        {
            elem.AssertRegularMep();
            if (elem.IsRound())
            {
                throw new InvalidOperationException("圆管不能分辨宽或高的方向");
            }
            dir.AssertNotZeroVector("dir");
            if (elem.GetDirectionVector().IsParallelTo(dir))
            {
                throw new InvalidOperationException("方向向量与管线行进方向平行，无法分辨宽或高的方向");
            }

            // 将参考向量投影到平面上
            // 根据关系返回结果
            dir = elem.GetSideVector(dir);

            if (dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Left))
             && dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Right)))
            {
                return WidthOrHeight.Width;
            }
            else if (dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Top))
                  && dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Bottom)))
            {
                return WidthOrHeight.Height;
            }
            else
            {
                throw new InvalidOperationException("传入的方向向量无法分辨非圆管的宽或高的方向");
            }
        }

        /// <summary>
        /// Reads the junction preference of the curve's type. A usable RoutingPreferenceManager
        /// takes precedence; otherwise the type's own PreferredJunctionType is used. Only Tap and
        /// Tee map to a result, and any other value from either source throws
        /// NotSupportedException, which Connect lets propagate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TapOrTee GetTapOrTee(MEPCurve elem)
        {
            elem.AssertRegularMep();

            var typeId = elem.GetTypeId();
            var mepType = elem.Document.GetElement(typeId) as MEPCurveType;
            var rpm = mepType.RoutingPreferenceManager;
            // IsValidObject is checked as well as null, so a manager object the API returns but
            // that is no longer live falls back to the type's own setting.
            if (rpm != null && rpm.IsValidObject)
            {
                if (rpm.PreferredJunctionType == PreferredJunctionType.Tap)
                {
                    return TapOrTee.Tap;
                }
                else if (rpm.PreferredJunctionType == PreferredJunctionType.Tee)
                {
                    return TapOrTee.Tee;
                }
                throw new NotSupportedException();
            }
            else
            {
                if (mepType.PreferredJunctionType == JunctionType.Tap)
                {
                    return TapOrTee.Tap;
                }
                else if (mepType.PreferredJunctionType == JunctionType.Tee)
                {
                    return TapOrTee.Tee;
                }
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 使用“参考向量”提取“末端”连接件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Connector GetEndConnector(
            MEPCurve elem, XYZ dir)
        {
            elem.AssertNotNullAndValid("elem");
            // Only an element located by a curve has end points to match; anything else is
            // rejected before the direction is checked.
            if (elem.Location == null || !(elem.Location is LocationCurve))
            {
                throw new InvalidOperationException("不是管线图元，根据方向向量提取末端连接件失败");
            }
            dir.AssertNotZeroVector("dir");
            // Returns the End connector whose BasisZ() makes the smallest angle with dir. Ties
            // keep GetConnectors order because OrderBy is stable. If the curve has no End
            // connectors, the result is null.
            return elem.GetConnectors(ConnectorType.End).OrderBy(c => c.BasisZ().AngleTo(dir)).FirstOrDefault();
        }

        /// <summary>
        /// 使用“起点”或“终点”提取管线的“末端”连接件。
        /// 尤其是对水平方向的管线，数据提取的顺序可能是错误的，
        /// 根据“参考向量”的方式可以修正过来。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Connector GetEndConnector(MEPCurve elem, int index)
        {
            elem.AssertNotNullAndValid("elem");
            if (elem.Location == null || !(elem.Location is LocationCurve))
            {
                throw new InvalidOperationException("不是管线图元，根据端点提取末端连接件失败");
            }
            var curve = (elem.Location as LocationCurve).Curve;
            // Any non-positive index selects the start and any positive one selects the end, so -3
            // maps to 0 and 7 maps to 1. Curve.GetEndPoint would reject values outside 0..1.
            index = (index <= 0) ? 0 : 1;
            var point = curve.GetEndPoint(index);
            // The connector is matched by position rather than by its place in the connector list,
            // so the result follows the curve's geometric start or end.
            return elem.GetConnectorCloseTo(point, ConnectorType.End);
        }

        /// <summary>
        /// MEPCurve的L型判断
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterL(
            MEPCurve x, MEPCurve y, SizeType st)
        {
            x.AssertNotNullAndValid("x");
            y.AssertNotNullAndValid("y");
            // Irregular curves are reported as not L-shaped rather than throwing. IsCenterT and
            // IsCenterCross do the same, so Connect falls through to NotSupportedException for
            // them.
            if (!x.IsRegularMep() || !y.IsRegularMep()) { return false; }

            var lx = x.GetLine();
            var ly = y.GetLine();
            if (x.IsCenterParallelTo(y))
            {
                return false;
            }

            // The cross product of the two run directions is perpendicular to both axes. This
            // keeps both curves parallel to the projection plane, as GetProjCornerPoints requires,
            // and reduces the test to flat footprints. Parallel pairs were excluded just above
            // because their cross product is zero.
            var zAxis = lx.Direction.CrossProduct(ly.Direction).Normalize();
            var xSides = GetProjSideLines(x, zAxis, st);
            var xEnds = new XYZ[] { lx.GetEndPoint(0), lx.GetEndPoint(1) };
            var ySides = GetProjSideLines(y, zAxis, st);
            var yEnds = new XYZ[] { ly.GetEndPoint(0), ly.GetEndPoint(1) };

            // X的左右侧边线，Y的端点是否都在其一侧
            bool xLeftSide = OnOneSide(zAxis, xSides[ProjSideLine.Left], yEnds, true);
            bool xRightSide = OnOneSide(zAxis, xSides[ProjSideLine.Right], yEnds, true);
            // Y的左右侧边线，X的端点是否都在其一侧
            bool yLeftSide = OnOneSide(zAxis, ySides[ProjSideLine.Left], xEnds, true);
            bool yRightSide = OnOneSide(zAxis, ySides[ProjSideLine.Right], xEnds, true);

            // An L needs Y's end points on one side of at least one of X's long edges, and X's end
            // points on one side of at least one of Y's long edges, so neither curve passes
            // through the other. Take X from (0,0) to (10,0) and Y from (10,0) to (10,8), both 2
            // wide. Y's ends both lie on one side of X's edge at y=-1, and X's ends at x=0 and
            // x=10 both lie on one side of Y's edge at x=11, so the result is true.
            return (xLeftSide | xRightSide) && (yLeftSide | yRightSide);
        }

        /// <summary>
        /// MEPCurve的T型判断
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterT(
            MEPCurve x, MEPCurve y, SizeType st)
        {
            x.AssertNotNullAndValid("x");
            y.AssertNotNullAndValid("y");
            if (!x.IsRegularMep() || !y.IsRegularMep()) { return false; }

            var lx = x.GetLine();
            var ly = y.GetLine();
            if (lx.IsParallelTo(ly))
            {
                return false;
            }

            var zAxis = lx.Direction.CrossProduct(ly.Direction).Normalize();
            var xSides = GetProjSideLines(x, zAxis, st);
            var xEnds = new XYZ[] { lx.GetEndPoint(0), lx.GetEndPoint(1) };
            var ySides = GetProjSideLines(y, zAxis, st);
            var yEnds = new XYZ[] { ly.GetEndPoint(0), ly.GetEndPoint(1) };

            bool xLeftSide = OnOneSide(zAxis, xSides[ProjSideLine.Left], yEnds, true);
            bool xRightSide = OnOneSide(zAxis, xSides[ProjSideLine.Right], yEnds, true);

            // X的端点不能落在Y的侧边线上，只能穿过。
            bool yLeftSide = OnOneSide(zAxis, ySides[ProjSideLine.Left], xEnds, false);
            bool yRightSide = OnOneSide(zAxis, ySides[ProjSideLine.Right], xEnds, false);

            // X's end points must not be one-sided against either of Y's long edges, while Y's end
            // points must be one-sided against at least one of X's edges. So X passes through Y's
            // footprint, Y stops at X, and X is the through curve with Y the branch. Because
            // allowOnAxis is false for Y's edges, an X end point lying exactly on such an edge
            // also counts as crossing it. Example: X from (0,0) to (20,0) and Y from (10,0) to
            // (10,8), both 2 wide. X's ends straddle Y's edges at x=9 and x=11, and Y's ends stay
            // on one side of X's edge at y=-1.
            return !yLeftSide && !yRightSide && (xLeftSide | xRightSide);
        }

        /// <summary>
        /// MEPCurve的十字型判断
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterCross(MEPCurve x, MEPCurve y, SizeType st)
        {
            x.AssertNotNullAndValid("x");
            y.AssertNotNullAndValid("y");
            if (!x.IsRegularMep() || !y.IsRegularMep())
            {
                return false;
            }
            var lx = x.GetLine();
            var ly = y.GetLine();
            if (lx.IsParallelTo(ly))
            {
                return false;
            }

            var zAxis = lx.Direction.CrossProduct(ly.Direction).Normalize();
            var xSides = GetProjSideLines(x, zAxis, st);
            var xEnds = new XYZ[] { lx.GetEndPoint(0), lx.GetEndPoint(1) };
            var ySides = GetProjSideLines(y, zAxis, st);
            var yEnds = new XYZ[] { ly.GetEndPoint(0), ly.GetEndPoint(1) };

            // A cross needs all four edge tests to fail: each curve's end points straddle both
            // long edges of the other. For example, X from (0,0) to (20,0) and Y from (10,-8) to
            // (10,8) qualify. X's edges use allowOnAxis true, so if Y's end points all lay exactly
            // on one of X's edges, that edge would count as one-sided and rule out a cross.
            bool xLeftSide = OnOneSide(zAxis, xSides[ProjSideLine.Left], yEnds, true);
            bool xRightSide = OnOneSide(zAxis, xSides[ProjSideLine.Right], yEnds, true);
            bool yLeftSide = OnOneSide(zAxis, ySides[ProjSideLine.Left], xEnds, false);
            bool yRightSide = OnOneSide(zAxis, ySides[ProjSideLine.Right], xEnds, false);

            // 两根管线的侧边线都被对方穿过
            return !xLeftSide && !xRightSide && !yLeftSide && !yRightSide;
        }

        /// <summary>
        /// 对管道图元移除过渡件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveTransition(MEPCurve elem)
        {
            elem.AssertNotNullAndValid("elem");
            // The connectors are copied into an array before the sub-transaction, so the loop runs
            // over a fixed snapshot taken before any fitting is deleted.
            var connectors = elem.GetConnectors(ConnectorType.End).ToArray();
            using (var subTrans = new SubTransaction(elem.Document))
            {
                subTrans.Start();
                foreach (var connector in connectors)
                {
                    if (!connector.IsConnected)
                    {
                        continue;
                    }

                    // Only the first physically connected connector at each end is examined. If
                    // its owner is a live family instance that IsMepTransition accepts, that
                    // fitting is deleted and the curve end is left open.
                    var other = connector.GetConnectedConnectors(
                        ConnectorType.Physical).FirstOrDefault();
                    if (other != null
                     && other.IsValidObject
                     && other.Owner != null
                     && other.Owner.IsValidObject
                     && other.Owner is FamilyInstance)
                    {
                        // 进一步限定一下，不能移除通风设备等类型
                        var fi = other.Owner as FamilyInstance;
                        if (fi.IsMepTransition())
                        {
                            elem.Document.Delete(fi.Id);
                        }
                    }
                }

                subTrans.Commit();
            }
        }

        /// <summary>
        /// 复制传入的图元，剥离掉了连接数据，端点使用传入的点。不连接新图元（在调用环境中连接）。
        /// 这个并不是真的会改变管线大小的实现，只是复制、拷贝，表面上的改变大小。
        /// “改变大小”是由连接改过去的，暂时不提供真正的具体实现吧。
        /// 这个功能提供的只是一个暂时没有连接的，简单的管线！
        /// ok: 判断大小，调整过来
        /// ok: 判断隔热，调整过来
        /// ok: 有自旋转方向参考，调整方向
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve CopyMepCurve(MEPCurve refer, XYZ p0, XYZ p1)
        {
            refer.AssertNotNullAndValid("refer");
            refer.AssertRegularMep();
            p0.AssertNotNull("p0");
            p1.AssertNotNull("p1");

            // Coincident points are rejected before anything changes, since Line.CreateBound needs
            // two distinct points.
            if (p0.IsAlmostEqualTo(p1))
            {
                throw new InvalidOperationException("传入的起点和终点距离太近，不能复制直管线图元。");
            }

            var doc = refer.Document;
            using (var subTrans = new SubTransaction(doc))
            {
                subTrans.Start();

                var line = Line.CreateBound(p0, p1);

                // 先复制回来一个，然后修改其起点和终点
                var id = ElementTransformUtils.CopyElement(doc, refer.Id, XYZ.Zero).First();
                var converted = doc.GetElement(id) as MEPCurve;
                (converted.Location as LocationCurve).Curve = line;

                // Size, insulation, lining and self-rotation are applied after the curve is reset.
                // CopySelfRotation compares top directions around the current axis, so it has to
                // run after the new line is in place.
                CopyMepCurveSize(converted, refer);
                converted.CopyInsulation(refer);
                converted.CopyLining(refer);
                CopySelfRotation(converted, refer);

                subTrans.Commit();
                return converted;
            }
        }

        /// <summary>
        /// 调整大小与参考的大小一致。
        /// ok：圆管与非圆管的传参异常。
        /// ok：只将外径改成一样，留下内径始终偏小，复制一个管线不同规格的情况。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyMepCurveSize(MEPCurve toModify, MEPCurve refer)
        {
            new MEPCurve[] { toModify, refer }.AssertValidElements();
            new MEPCurve[] { toModify, refer }.AssertSameDocument();
            new MEPCurve[] { toModify, refer }.AssertRegularMeps();
            new MEPCurve[] { toModify, refer }.AssertDifferentElement();
            new MEPCurve[] { toModify, refer }.AssertConsitentType();

            // Sizes are copied only between curves of the same section shape. Round ducts take
            // refer's outside diameter, round pipes and conduits its nominal diameter, and
            // non-round ducts and cable trays its outside width and height. A round curve paired
            // with a non-round one, or a type not listed in its branch, is left unchanged without
            // an error.
            if (toModify.IsRound() && refer.IsRound())
            {
                if (toModify is Duct)
                {
                    // 风管是外边测量管径
                    toModify.SetDiameter(refer.GetDiameter(SizeType.Outside));
                }
                else if (toModify is Pipe || toModify is Conduit)
                {
                    toModify.SetDiameter(refer.GetDiameter(SizeType.Nominal));
                }
            }
            else if (!toModify.IsRound() && !refer.IsRound())
            {
                if (toModify is Duct || toModify is CableTray)
                {
                    toModify.SetWidth(refer.GetWidth(SizeType.Outside));
                    toModify.SetHeight(refer.GetHeight(SizeType.Outside));
                }
            }
        }

        /// <summary>
        /// 不使用锁定旋转，那对于垂直风管是无效的
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopySelfRotation(
            MEPCurve toRotate, MEPCurve refer)
        {
            // Turns toRotate about its own axis until its Top direction matches refer's Top
            // carried over to toRotate's axis. For non-parallel axes, the carry-over reflects
            // refer's top across the bisector plane of the two axis lines.
            var set = new MEPCurve[] { toRotate, refer };
            set.AssertValidElements();
            set.AssertSameDocument();
            set.AssertRegularMeps();
            var doc = toRotate.Document;

            Plane mirrorPlane = null;
            Line line1 = null;
            Line line2 = null;

            try
            {
                line1 = toRotate.GetLine();
                line2 = refer.GetLine();
                // frontRefer is read from toRotate and frontStandard from refer; both are Top
                // directions.
                var frontRefer = toRotate.GetSelfDirection(RevitOrient.Top);
                var frontStandard = refer.GetSelfDirection(RevitOrient.Top);

                // 参考图元的顶部方向，对称到待旋转图元上之后的方向
                XYZ normalReflect;

                // 平行向量的“面对称”会产生计算错误。
                if (line1.IsParallelTo(line2))
                {
                    // With parallel axes, refer's top is used unchanged as the target.
                    normalReflect = frontStandard;
                }
                else
                {
                    // 不同轴向的
                    mirrorPlane = line1.GetBisectorPlane(line2);
                    normalReflect = Transform.CreateReflection(mirrorPlane).OfVector(frontStandard);
                }

                // Nothing changes when the tops already agree.
                if (frontRefer.IsSameDirectionAs(normalReflect))
                {
                    return;
                }

                // Curves other than cable trays are always rotated, while a cable tray is rotated
                // only when vertical. A horizontal cable tray that differs is left as it is and
                // the method leaves through the finally block.
                if (!(toRotate is CableTray) || toRotate.IsVertical())
                {
                    // The angle is measured about the run direction, and its sign is not trusted:
                    // the result is checked after the first rotation.
                    var angle = frontRefer.AngleOnPlaneTo2(normalReflect, line1.Direction);

                    using (var trans = new SubTransaction(doc))
                    {
                        trans.Start();
                        ElementTransformUtils.RotateElement(doc, toRotate.Id, line1, angle);
                        // 旋转方向不对时，反向旋转回去
                        if (!toRotate.GetSelfDirection(RevitOrient.Top).IsSameDirectionAs(normalReflect))
                        {
                            // If the first turn went the wrong way, rotating by minus twice the
                            // angle mirrors it. For a 30 degree angle the element goes from +30 to
                            // -30 relative to its start.
                            ElementTransformUtils.RotateElement(doc, toRotate.Id, line1, angle * -2);
                        }
                        trans.Commit();
                    }
                    return;
                }
            }
            finally
            {
                // The plane and both lines are disposed on every exit path, including the early
                // returns inside the try block.
                mirrorPlane?.Dispose();
                line1?.Dispose();
                line2?.Dispose();
            }
        }

        /// <summary>
        /// 拉长或缩短一个MEPCurve，表象是移动连接件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Extend(MEPCurve elem, XYZ direction, double extend)
        {
            // Moves one end of the curve along its run by extend in internal units: positive
            // values lengthen and negative values shorten. The moved end is the one lying in the
            // resolved direction.
            elem.AssertNotNull("elem");
            var line = elem.GetLine();
            if (line == null) { throw new InvalidOperationException("elem"); }
            // Shrinking by exactly the full length would leave nothing, so it throws. For a
            // 10-long curve, extend = -10 is rejected while -9 would leave a length of 1.
            if (line.Length.AlmostEquals(-extend)) { throw new InvalidOperationException("无法缩减为长度为0。"); }

            XYZ dir;
            var ld = line.Direction;
            // A null direction, or one perpendicular to the run, cannot choose an end, so the run
            // direction is used and the end point is moved. Otherwise GetDirectionReferVector
            // resolves the given direction against the line.
            if (direction == null) { dir = ld; }
            else if (direction.IsPerpendicularTo(ld)) { dir = ld; }
            else { dir = line.GetDirectionReferVector(direction); }

            using (var trans = new SubTransaction(elem.Document))
            {
                // A sub-transaction that cannot start yields false instead of an exception.
                if (trans.Start() != TransactionStatus.Started)
                {
                    return false;
                }

                // For a run from (0,0,0) to (10,0,0) with extend 2, dir +X moves the end connector
                // from x=10 to x=12. With dir -X, the start connector moves from x=0 to x=-2,
                // since the offset is dir times extend.
                var ep = ld.IsSameDirectionAs(dir) ? line.GetEndPoint(1) : line.GetEndPoint(0);
                var conn = elem.GetConnectorCloseTo(ep, ConnectorType.End);
                var offset = dir.Normalize() * extend;
                // A connected end is not moved directly. The elements joined at that connector are
                // moved by the offset instead, relying on the connection to carry the curve end
                // along.
                if (conn.IsConnected)
                {
                    var connConns = conn.GetConnectedElements(ConnectorType.Physical);
                    var connElemIds = (from elemId in connConns select elemId.Id).ToList();

                    ElementTransformUtils.MoveElements(
                        elem.Document, connElemIds, offset);
                }
                else
                {
                    conn.Origin = conn.Origin + offset;
                }

                // True only when the sub-transaction actually committed.
                return trans.Commit() == TransactionStatus.Committed;
            }
        }

        /// <summary>
        /// 将直风管按指定向量拉长或缩短。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ExtendMepCurve(MEPCurve elem, XYZ extend)
        {
            elem.AssertNotNull("elem");
            if (!elem.IsRegularMep()) { throw new ArgumentOutOfRangeException("elem"); }

            // A null or zero vector means there is nothing to do and returns false, the same value
            // used for failure.
            if (extend == null || extend.IsZeroLength()) { return false; }

            var line = elem.GetLine();
            // extend is a full vector rather than a length: it must be parallel to the run, and
            // its own length is the distance moved.
            if (!extend.IsParallelTo(line.Direction))
            {
                throw new InvalidOperationException("Extension vector is not parallel to element.");
            }

            Connector conn = null;
            Element adjElem = null;
            var trans = new SubTransaction(elem.Document);
            try
            {
                trans.Start();
                // 原有轴线的方向和扩展方向一致时：图元尾部断开，图元尾部连接件脱离到新位置；
                // 原有轴线的方向和扩展方向相反时：图元头部断开，图元头部连接件脱离到新位置；
                if (line.Direction.IsSameDirectionAs(extend))
                {
                    // A vector along the run moves the end at point 1, and a vector against it
                    // moves the start. For a run from (0,0,0) to (10,0,0), extend (3,0,0) puts the
                    // end at x=13, and extend (-3,0,0) puts the start at x=-3.
                    conn = elem.GetConnectorCloseTo(line.GetEndPoint(1), ConnectorType.Physical);
                }
                else
                {
                    conn = elem.GetConnectorCloseTo(line.GetEndPoint(0), ConnectorType.Physical);
                }

                if (conn.IsConnected)
                {
                    // Only the first element joined at that end is moved, by the same vector.
                    adjElem = conn.GetConnectedElements(ConnectorType.Physical).FirstOrDefault();
                    ElementTransformUtils.MoveElement(elem.Document, adjElem.Id, extend);
                }
                else
                {
                    conn.Origin = conn.Origin + extend;
                }


                if (trans.Commit() == TransactionStatus.Committed)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // Any exception rolls the sub-transaction back and is swallowed, so callers see a
                // failure only as false.
                trans.RollBack();
                return false;
            }
            finally
            {
                // The API objects and the sub-transaction are disposed whether the method
                // committed, rolled back or returned early.
                adjElem?.Dispose();
                conn?.Dispose();
                line?.Dispose();
                trans?.Dispose();
            }
        }

        /// <summary>
        /// 将直风管按指定向量缩短。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ShrinkMepCurve(MEPCurve elem, XYZ shrink)
        {
            elem.AssertNotNull("elem");
            if (!elem.IsRegularMep()) { throw new ArgumentOutOfRangeException("elem"); }
            if (shrink == null || shrink.IsZeroLength()) { return false; }

            var line = elem.GetLine();
            if (!shrink.IsParallelTo(line.Direction))
            {
                throw new InvalidOperationException("Shrinking vector is not parallel to element.");
            }
            // The shrink length must be below the current length, so a 10-long curve can shrink by
            // just under 10 at most. An equal or longer vector throws before any change is made.
            if (!shrink.GetLength().LessThan(line.Length))
            {
                throw new InvalidOperationException("Shrinking length is longer than element length.");
            }

            Connector conn = null;
            Element adjElem = null;
            var trans = new SubTransaction(elem.Document);
            try
            {
                trans.Start();
                // 原有轴线的方向和缩减方向相反时：图元尾部断开，图元尾部连接件移动到新位置
                // 原有轴线的方向和缩减方向一致时：图元头部断开，图元头部连接件移动到新位置
                if (line.Direction.IsOppositeDirection(shrink))
                {
                    // A vector against the run moves end point 1 back toward the start; any other
                    // vector, which after the parallel check means one along the run, moves the
                    // start forward. For a run from (0,0,0) to (10,0,0), shrink (-2,0,0) takes the
                    // end to x=8 and shrink (2,0,0) takes the start to x=2. Either way the length
                    // becomes 8.
                    conn = elem.GetConnectorCloseTo(line.GetEndPoint(1), ConnectorType.End);
                }
                else
                {
                    conn = elem.GetConnectorCloseTo(line.GetEndPoint(0), ConnectorType.End);
                }

                if (conn.IsConnected)
                {
                    adjElem = conn.GetConnectedElements(ConnectorType.Physical).FirstOrDefault();
                    ElementTransformUtils.MoveElement(elem.Document, adjElem.Id, shrink);
                }
                else
                {
                    conn.Origin = conn.Origin + shrink;
                }


                if (trans.Commit() == TransactionStatus.Committed)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                trans.RollBack();
                return false;
            }
            finally
            {
                conn?.Dispose();
                adjElem?.Dispose();
                line?.Dispose();
                trans?.Dispose();
            }
        }

        /// <summary>
        /// 查找原图元的附属构件信息，重新连接到新图元上。
        /// </summary>
        /// <param name="oldCurveConn">修改操作之前的图元上的连接件</param>
        /// <param name="newElem">需要新建的重连接的图元对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReconnectCurve(Connector oldCurveConn, MEPCurve newElem)
        {
            oldCurveConn.AssertValidConnector("oldCurveConn");
            newElem.AssertNotNullAndValid("newElem");
            newElem.AssertRegularMep();
            oldCurveConn.Owner.Document.AsserSameDocument(newElem.Document);
            var doc = newElem.Document;
            // Acts only when the old connector is a Curve-type connector and its owner has exactly
            // the same runtime type as newElem; otherwise nothing happens. The first physical
            // neighbour of the old connector is inspected. Cross, tee and both tap kinds go to
            // ReconnectCrossElbowCallThree, and any other family instance goes to
            // ReconnectCrossElbowCallTwo.
            if (oldCurveConn.ConnectorType == ConnectorType.Curve
             && oldCurveConn.Owner.GetType() == newElem.GetType())
            {
                using (var subTrans = new SubTransaction(doc))
                {
                    subTrans.Start();

                    var adjConn = oldCurveConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();

                    if (adjConn.Owner != null && adjConn.Owner.IsValidObject)
                    {
                        if (adjConn.Owner is FamilyInstance)
                        {
                            var fi = adjConn.Owner as FamilyInstance;
                            var pt = fi.GetMepPartType();
                            if (pt == PartType.Cross || pt == PartType.Tee || pt == PartType.TapAdjustable || pt == PartType.TapPerpendicular)
                            {
                                ReconnectCrossElbowCallThree(oldCurveConn, newElem);
                            }
                            else
                            {
                                ReconnectCrossElbowCallTwo(oldCurveConn, newElem);
                            }
                        }
                    }

                    subTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 替换主管线的过程中，默认都会出现两端，一般而言，调整一根主管线会出现两端均齐的情况，
        /// 复制一根主管线出来，会有主管线头部对齐的情况。
        /// </summary>
        /// <param name="oldCurveConn">前一根直管线上的连接件</param>
        /// <param name="newElem">后一根直管线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReconnectCrossElbowCallTwo(Connector oldCurveConn, MEPCurve newElem)
        {
            oldCurveConn.AssertValidConnector("oldCurveConn");
            newElem.AssertNotNullAndValid("newElem");
            oldCurveConn.Owner.Document.AsserSameDocument(newElem.Document);
            var doc = newElem.Document;
            if (oldCurveConn.ConnectorType == ConnectorType.Curve
             && oldCurveConn.Owner.GetType() == newElem.GetType())
            {
                using (var subTrans = new SubTransaction(doc))
                {
                    subTrans.Start();
                    var adjConn = oldCurveConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();

                    // 连接件的所属构件不是直管线，也可能是：三通（FamilyInstance）
                    var fi = adjConn.Owner as FamilyInstance;
                    var pt = fi.GetMepPartType();
                    if (pt != PartType.Cross && pt != PartType.Tee)
                    {
                        var value = oldCurveConn.Origin;
                        var segmentLine = newElem.GetLine();

                        // 端点如果不在直管线中心轴线上，那么只有直接剥离移动方式了
                        if (!segmentLine.Contains(value.UnboundProject(segmentLine)))
                        {
                            // When the old connector's origin does not project onto the new
                            // curve's bounded axis, the method returns before committing, so its
                            // sub-transaction is discarded.
                            return;
                        }

                        var basisZReverse = -adjConn.BasisZ();
                        Face selfFaceRefer = newElem.SideFacesByVector(basisZReverse,
                            out IEnumerable<XYZ> perpendiculars).First();
                        var value2 = perpendiculars.First();
                        var basisXorY = fi.FacingOrientation;
                    }

                    subTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 将三通、四通、侧接等分支配件替换为新管线上的侧接配件，
        /// 并沿用原配件的类型、隔热层和内衬，再删除原配件。
        /// </summary>
        /// <param name="connRefer">原管线上连接在分支配件上的连接件。</param>
        /// <param name="elemNew">新管线</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReconnectCrossElbowCallThree(Connector connRefer, MEPCurve elemNew)
        {
            connRefer.AssertValidConnector("oldCurveConn");
            elemNew.AssertNotNullAndValid("newElem");
            connRefer.Owner.Document.AsserSameDocument(elemNew.Document);
            var doc = elemNew.Document;
            if (connRefer.ConnectorType == ConnectorType.Curve
             && connRefer.Owner.GetType() == elemNew.GetType())
            {
                // oldElem is read only to recover its system type.
                var oldElem = connRefer.Owner as MEPCurve;

                using (var subTrans = new SubTransaction(doc))
                {
                    subTrans.Start();
                    // 分支配件参考
                    var otherConn = connRefer.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
                    FamilyInstance fiRefer = otherConn.Owner as FamilyInstance;
                    var pt = fiRefer.GetMepPartType();
                    if (pt == PartType.Cross || pt == PartType.Tee || pt == PartType.TapAdjustable || pt == PartType.TapPerpendicular)
                    {
                        // 配件上另一端的连接件，及其连接的主管线连接件
                        var connsOrigin = fiRefer.GetConnectors(ConnectorType.End).Where(c => !c.IsConnectedTo(connRefer)).FirstOrDefault();
                        var mainConn = connsOrigin.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();

                        // The fitting type and the old curve's system type are captured here,
                        // before the old fitting is deleted at the end.
                        var fittingTypeId = fiRefer.GetTypeId();
                        var systemTypeId = oldElem.MEPSystem?.GetTypeId();

                        // Regenerating first brings positions up to date before the takeoff is
                        // created against mainConn.
                        doc.Regenerate();
                        var takeoff = doc.Create.NewTakeoffFitting(mainConn, elemNew);

                        // 新管线没有系统时，沿用原管线的系统类型
                        if (elemNew.MEPSystem == null && systemTypeId != null && systemTypeId != ElementId.InvalidElementId)
                        {
                            if (elemNew is Duct)
                            {
                                (elemNew as Duct).SetSystemType(systemTypeId);
                            }
                            else if (elemNew is Pipe)
                            {
                                (elemNew as Pipe).SetSystemType(systemTypeId);
                            }
                        }

                        // A second regenerate applies the system-type change before the takeoff is
                        // restyled.
                        doc.Regenerate();
                        if (takeoff != null && takeoff.IsValidObject)
                        {
                            // The takeoff takes over the old fitting's type, insulation and
                            // lining, and only then is the old fitting deleted. The deletion runs
                            // whether or not a valid takeoff was produced.
                            if (fittingTypeId != null && fittingTypeId != ElementId.InvalidElementId)
                            {
                                takeoff.ChangeTypeId(fiRefer.GetTypeId());
                            }
                            takeoff.CopyInsulation(fiRefer);
                            Mep.DuctExt.CopyLining(takeoff, fiRefer);
                        }

                        doc.Delete(fiRefer.Id);
                    }

                    subTrans.Commit();
                }
            }
        }

        /// <summary>
        /// 获取管线连接之列最非圆管的管线图元，非圆的管线图元和最大的等价管径的圆管相比，对连接影响比较大，
        /// 后者就是带有局部非圆的部分。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetNonRound(
             IEnumerable<MEPCurve> elems)
        {
            // Null or empty input returns null. Each element is replaced by its host when it is an
            // insulation or lining wrapper, and the choice is made among the hosts. If all are
            // round, the largest by MepRoughnessComparer.Outside is returned; otherwise the
            // largest non-round one is returned, since Sort orders ascending and Last takes the
            // top. A round curve therefore never wins over a non-round one, however large it is.
            if (elems != null && elems.Any())
            {
                var expanded = new List<MEPCurve>();
                foreach (var eachx in elems)
                {
                    var insulation = (object)eachx as InsulationLiningBase;
                    var exped = (insulation != null) ?
                        insulation.GetHost() : eachx;
                    expanded.Add(exped);
                }

                if (expanded.All(a => a.IsRound()))
                {
                    // two round
                    expanded.Sort(MepRoughnessComparer.Outside);
                    return expanded.Last();
                }
                else
                {
                    var elemsNonRound = expanded.Where(a => !a.IsRound()).ToList();
                    elemsNonRound.Sort(MepRoughnessComparer.Outside);
                    return elemsNonRound.Last();
                }
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y, out MEPCurve other)
        {
            // Returns the non-round curve of the pair and puts the other curve in other. Two round
            // curves throw. A single non-round curve wins regardless of size. Two non-round curves
            // are settled by GetMostRoughElem on outside size, and the other one goes to other.
            x.AssertValidElement("x");
            y.AssertValidElement("y");


            if (x.IsRound() && y.IsRound())
            {
                throw new InvalidOperationException("Section shapes of both elements are round.");
            }
            else if (!x.IsRound() && y.IsRound())
            {
                other = y;
                return x;
            }
            else if (x.IsRound() && !y.IsRound())
            {
                other = x;
                return y;
            }

            var most = MepRoughnessComparer.GetMostRoughElem(SizeType.Outside, x, y);
            if (most.SameId(x))
            {
                other = y;
                return x;
            }
            else
            {
                other = x;
                return y;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y,
            out Line nonRoundLine, out MEPCurve other, out Line otherLine)
        {
            // Delegates the choice to the two-curve overload and adds each curve's axis line from
            // GetLine.
            var result = MepCurveUtils.GetNonRoundFromTwo(x, y, out var result2);
            other = result2;
            otherLine = (other == null) ? null : other.GetLine();
            nonRoundLine = (result == null) ? null : result.GetLine();
            return result;
        }

        /// <summary>
        /// Corner names of a projected footprint, as set in GetProjCornerPoints. Front corners lie
        /// at the curve's end point and Back corners at its start point. Left corners are offset
        /// along +dirPlnZnp and Right corners along -dirPlnZnp.
        /// </summary>
        internal enum ProjCornerPoint
        {
            LeftFront,
            RightFront,
            LeftBack,
            RightBack
        }

        /// <summary>
        /// Edge names of a projected footprint. Front and Back are the short edges across the end
        /// and the start; Left and Right are the long edges parallel to the run.
        /// </summary>
        internal enum ProjSideLine
        {
            Front,
            Back,
            Left,
            Right
        }

        /// <summary>
        /// 求四个边缘中心线：前后＋左右，是没有任何返回顺序保证的！
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<ProjSideLine, Line> GetProjSideLines(
            MEPCurve e, XYZ projNml, SizeType st)
        {
            e.AssertRegularMep();
            projNml.AssertNotZeroVector("e");

            // The projection plane passes through the curve's midpoint and is disposed once the
            // edges are built.
            using (var pln = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(projNml, e.Midpoint()))
            {
                return GetProjSideLines(e, pln, st);
            }
        }

        /// <summary>
        /// 求四个边缘中心线：前后＋左右，是没有任何返回顺序保证的！
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<ProjSideLine, Line> GetProjSideLines(
            MEPCurve e, Plane projPln, SizeType st)
        {
            // Example: a run from (0,0,0) to (10,0,0) with corners at y=+1 and y=-1. Left goes
            // from (0,1,0) to (10,1,0), Right from (0,-1,0) to (10,-1,0), Front joins (10,1,0) to
            // (10,-1,0) and Back joins (0,1,0) to (0,-1,0).
            var dictP = GetProjCornerPoints(e, projPln, st);

            var lp00 = dictP[ProjCornerPoint.LeftFront];
            var lp01 = dictP[ProjCornerPoint.RightFront];
            var lp10 = dictP[ProjCornerPoint.LeftBack];
            var lp11 = dictP[ProjCornerPoint.RightBack];

            var dictL = new Dictionary<ProjSideLine, Line>();
            dictL.Add(ProjSideLine.Front, Line.CreateBound(lp00, lp01));
            dictL.Add(ProjSideLine.Back, Line.CreateBound(lp10, lp11));
            dictL.Add(ProjSideLine.Left, Line.CreateBound(lp10, lp00));
            dictL.Add(ProjSideLine.Right, Line.CreateBound(lp11, lp01));

            return dictL;
        }

        /// <summary>
        /// Builds the same midpoint plane as the matching GetProjSideLines overload and returns
        /// corners instead of edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(
            MEPCurve e, XYZ projNml, SizeType st)
        {
            e.AssertRegularMep();
            projNml.AssertNotZeroVector("e");

            using (var pln = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(projNml, e.Midpoint()))
            {
                return GetProjCornerPoints(e, pln, st);
            }
        }

        /// <summary>
        /// 逆时针方向上的点。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(
            MEPCurve e, Plane projPln, SizeType st)
        {
            using (var line = e.GetLine())
            {
                // The curve must lie parallel to the plane so its footprint is a rectangle in that
                // plane. IsCenterL, IsCenterT and IsCenterCross meet this by choosing a normal
                // perpendicular to both axes.
                if (!line.IsParallelTo(projPln))
                {
                    // 是垂直于投影平面的。
                    throw new InvalidOperationException("MEPCurve is not parallel to project plane.");
                }

                // 我们只是投影的平面，不必要变换到XOY平面去。
                var dirMcZ = e.GetDirectionVector().Normalize();
                // 和投影方向垂直的方向，构成一个左手系，符合坐标顺序。
                var dirPlnZnp = projPln.Normal.CrossProduct(dirMcZ).Normalize();

                // 这个顺序是坐标的“左下”到“右上”。
                var tp = e.GetSectionSize(projPln.Normal, dirPlnZnp, st);
                // Only Item2 of the section size is used, as the full extent across the run along
                // dirPlnZnp (the plane normal crossed with the run). For a run along +X with a +Z
                // normal, dirPlnZnp is +Y, and an extent of 2 puts corners at y=+1 and y=-1 beside
                // each end point. The corners sit level with the axis end points, so the
                // footprint's length equals the axis length.
                var height = tp.Item2;
                var halfHeight = height / 2;

                var pDict = new Dictionary<ProjCornerPoint, XYZ>();

                var p0 = line.GetEndPoint(0);
                var p1 = line.GetEndPoint(1);

                pDict.Add(ProjCornerPoint.LeftBack, p0 + dirPlnZnp * halfHeight);
                pDict.Add(ProjCornerPoint.RightBack, p0 - dirPlnZnp * halfHeight);

                pDict.Add(ProjCornerPoint.LeftFront, p1 + dirPlnZnp * halfHeight);
                pDict.Add(ProjCornerPoint.RightFront, p1 - dirPlnZnp * halfHeight);
                return pDict;
            }
        }

        /// <summary>
        /// Decides whether all given points lie on one side of axis when viewed along projVec. The
        /// axis and points are projected onto a plane through the axis origin with normal projVec,
        /// and each point's shortest vector to the projected axis is taken. The points are
        /// one-sided when all non-zero vectors point the same way. A zero vector marks a point on
        /// the axis: allowOnAxis true ignores it, false makes the result false, and if every point
        /// is on the axis the result is allowOnAxis itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool OnOneSide(
            XYZ projVec, Line axis, IEnumerable<XYZ> ls, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");

            if (projVec.IsParallelTo(axis.Direction))
            {
                // 投影方向和轴线方向平行，无法判断
                throw new InvalidOperationException("投影向量与轴线平行。");
            }

            using (var plne = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(projVec, axis.Origin))
            using (var linp = axis.Project(plne))
            {
                // vecSet is a deferred query, so All, First and the loop each recompute the
                // projections. All three run inside the using block, while the plane and projected
                // line are still alive.
                var vecSet = from a in ls
                             let pa = a.Project(plne)
                             let pka = pa.ShortestVectorTo(linp)
                             select pka;

                // any0 is true only when every vector is zero, the one case where no reference
                // side exists.
                var any0 = vecSet.All(a => a.IsZeroLength());

                if (any0)
                {
                    return allowOnAxis;
                }

                var v0 = vecSet.First(a => !a.IsZeroLength());

                foreach (var v2 in vecSet)
                {
                    if (v2.IsZeroLength())
                    {
                        if (allowOnAxis)
                        {
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // Example: with the axis along X at y=1, points at y=3 and y=5 give vectors
                    // pointing the same way and pass. Points at y=3 and y=-1 give opposite vectors
                    // and fail.
                    if (!v2.IsSameDirectionAs(v0)) { return false; }
                }

                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool OnOneSide(
            XYZ projVec, Line axis, Line l, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");
            if (projVec.IsParallelTo(axis.Direction))
            { throw new InvalidOperationException("投影向量与轴线平行。"); }

            // A line counts as one-sided when both of its end points are.
            XYZ[] pointsInLine = { l.GetEndPoint(0), l.GetEndPoint(1) };
            return OnOneSide(projVec, axis, pointsInLine, allowOnAxis);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool OnOneSide(
            XYZ projVec, Line axis, IEnumerable<Line> ls, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");
            if (projVec.IsParallelTo(axis.Direction))
            { throw new InvalidOperationException("投影向量与轴线平行。"); }

            // 取出全部端点！
            var points = new List<XYZ>();
            // The end points of all lines are pooled, so the lines together must lie on one common
            // side.
            foreach (var each in ls)
            {
                points.Add(each.GetEndPoint(0));
                points.Add(each.GetEndPoint(1));
            }
            return OnOneSide(projVec, axis, points, allowOnAxis);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool OnTwoSides(
            XYZ projVec, Line axis, Line l1, Line l2, bool allowOnAxis = true)
        {
            projVec.AssertNotZeroVector("projVec");
            if (projVec.IsParallelTo(axis.Direction))
            { throw new InvalidOperationException("投影向量与轴线平行。"); }
            var r1 = OnOneSide(projVec, axis, l1, allowOnAxis);
            var r2 = OnOneSide(projVec, axis, l2, allowOnAxis);
            var rt = OnOneSide(projVec, axis, new Line[2] { l1, l2 }, allowOnAxis);
            // Each line lies on one side but the two do not share a side, so l1 and l2 lie on
            // opposite sides of axis.
            return r1 && r2 && !rt;
        }

        /// <summary>
        /// 按弯向的方向，求管线自身的前后端面和左右侧面。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<RevitOrient, Plane> GenSelfFourPlanes(
            MEPCurve elem, RevitOrient bendOrient, SizeType st)
        {
            elem.AssertRegularMep();
            bendOrient.AssertSideOrient();

            // The side offset uses the size across the bend: bending Left or Right takes the Top
            // size, and bending Top or Bottom takes the Left size.
            var orientForSizeChange = RevitOrient.Front;
            if (bendOrient == RevitOrient.Left || bendOrient == RevitOrient.Right)
                orientForSizeChange = RevitOrient.Top;
            else if (bendOrient == RevitOrient.Top || bendOrient == RevitOrient.Bottom)
                orientForSizeChange = RevitOrient.Left;

            XYZ dirFront = elem.GetSelfDirection(RevitOrient.Front);
            XYZ dirBend = elem.GetSelfDirection(bendOrient);
            // cross is perpendicular to both the bend direction and the run. The Left and Right
            // planes sit on either side of the midpoint along this axis at half the chosen size,
            // for example 0.4 each way for a size of 0.8.
            XYZ cross = dirBend.CrossProduct(dirFront).Normalize();

            var halfUdSize = elem.GetSizeBySelfOrient(orientForSizeChange, st) / 2;

            XYZ ptOri;
            XYZ ptNml;

            var dict = new Dictionary<RevitOrient, Plane>();
            ptOri = elem.GetLine().GetEndPoint(0);
            ptNml = dirFront;
            // The start-point plane is stored under Back, facing along the run. The end-point
            // plane is stored under the Front key, facing back along the run.
            dict.Add(RevitOrient.Back, RevitCommon.PlaneRevit.CreateByNormalAndOrigin(ptNml, ptOri));

            ptOri = elem.GetLine().GetEndPoint(1);
            ptNml = -dirFront;
            dict.Add(RevitOrient.Front, RevitCommon.PlaneRevit.CreateByNormalAndOrigin(ptNml, ptOri));

            // 左面是“弯头”弯向的那一面。
            ptOri = elem.Midpoint() + cross * halfUdSize;
            // Each side plane's normal points back toward the axis, as do the two end planes'
            // normals, so all four planes face the inside of the curve.
            ptNml = -cross;
            dict.Add(RevitOrient.Left, RevitCommon.PlaneRevit.CreateByNormalAndOrigin(ptNml, ptOri));

            ptOri = elem.Midpoint() - cross * halfUdSize;
            ptNml = cross;
            dict.Add(RevitOrient.Right, RevitCommon.PlaneRevit.CreateByNormalAndOrigin(ptNml, ptOri));

            return dict;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<RevitOrient, Plane> GenSurveyFourPlanes(
            MEPCurve elem, RevitOrient sideOrient, SizeType st)
        {
            elem.AssertRegularMep();
            sideOrient.AssertSideOrient();

            // Builds the same inward-facing four-plane box as GenSelfFourPlanes, but oriented by
            // survey directions. The end planes sit at the end points lying in the survey front
            // and back directions, and the side planes are offset from the midpoint along survey
            // Left and Right.
            var line = elem.GetLine();
            var mid = elem.Midpoint();
            var front = elem.SurveyFront();
            var back = -front;
            var surTop = elem.GetSurveyDirection(RevitOrient.Top);
            var surBottom = elem.GetSurveyDirection(RevitOrient.Bottom);
            var surLeft = elem.GetSurveyDirection(RevitOrient.Left);
            var surRight = elem.GetSurveyDirection(RevitOrient.Right);

            double surSize = double.MinValue;
            if (elem.IsRound())
            {
                surSize = elem.GetDiameter(st) / 2;
            }
            else
            {
                // For a non-round section, the half size across survey Left/Right depends on how
                // the section is turned. If survey Top is the curve's own Top or Bottom, half the
                // width applies; if survey Top is its own Left or Right, half the height applies.
                // A 0.6 by 0.4 duct is therefore offset 0.3 in the first case and 0.2 in the
                // second.
                var selfTopOrient = elem.GetSelfSideOrient(surTop);
                if (selfTopOrient == RevitOrient.Top || selfTopOrient == RevitOrient.Bottom)
                {
                    surSize = elem.GetWidth(st) / 2;
                }
                else if (selfTopOrient == RevitOrient.Left || selfTopOrient == RevitOrient.Right)
                {
                    surSize = elem.GetHeight(st) / 2;
                }
                else
                {
                    throw Common.ExceptionHelper.ArgumentOutOfRange("selfOrientBySurveyTop", selfTopOrient.ToString());
                }
            }

            var dict = new Dictionary<RevitOrient, Plane>();

            var pointF = line.GetEndPointByDirection(front);
            var planeF = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(-front, pointF);
            dict.Add(RevitOrient.Front, planeF);

            var pointB = line.GetEndPointByDirection(back);
            var planeB = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(-back, pointB);
            dict.Add(RevitOrient.Back, planeB);

            var planeL = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(-surLeft, mid + surLeft * surSize);
            dict.Add(RevitOrient.Left, planeL);

            var planeR = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(-surRight, mid + surRight * surSize);
            dict.Add(RevitOrient.Right, planeR);

            return dict;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        internal static List<Plane> GenTwoSidePlanes(
            MEPCurve mainElem, XYZ sideVector, SizeType st)
        {
            mainElem.AssertRegularMep();
            sideVector.AssertNotZeroVector("sideVector");

            var mainCurveDir = mainElem.GetSelfDirection(RevitOrient.Front);
            if (sideVector.IsParallelTo(mainCurveDir))
            {
                throw new InvalidOperationException("法向量与管线中心线平行，不能求出“左右”侧边平面");
            }
            // sideNormal is perpendicular to both sideVector and the run, and the two planes bound
            // the solid from either side along it.
            var sideNormal = sideVector.CrossProduct(mainCurveDir).Normalize();

            // 若是管线图元，只设置计算隔热和保温，其他的只求管线图元本身。
            Solid mostRough = null;
            // With Outside size, the insulation solid is measured when the curve has insulation,
            // and the curve's own solid otherwise.
            if (st == SizeType.Outside)
            {
                var insu = mainElem.GetInsulation();
                mostRough = insu?.GetUnionSolid() ?? mainElem.GetUnionSolid();
            }
            else
            {
                mostRough = mainElem.GetUnionSolid();
            }
            // 沿着这个方向最左侧和最右侧的点！
            var pair = mostRough.ClosestFarthestPoints(sideNormal, 100);

            // p0 faces along sideNormal at the first extreme point, and p1 faces against it at the
            // second.
            var p0 = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(sideNormal, pair.First);
            var p1 = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(-sideNormal, pair.Second);

            return new List<Plane>() { p0, p1 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        internal static List<Plane> GenTwoEndPlanes(
            MEPCurve mainElem)
        {
            mainElem.AssertRegularMep();
            var mainCurve = mainElem.GetLine();
            var p0 = mainCurve.GetEndPoint(0);
            var p1 = mainCurve.GetEndPoint(1);
            // The start-to-end vector serves as the normal, so the start plane faces toward the
            // end and the end plane faces toward the start.
            var sideVector = p1 - p0;
            var p0Plane = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(sideVector, p0);
            var p1Plane = RevitCommon.PlaneRevit.CreateByNormalAndOrigin(-sideVector, p1);

            return new List<Plane>() { p0Plane, p1Plane };
        }
    }
}
