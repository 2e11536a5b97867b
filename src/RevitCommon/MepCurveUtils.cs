/*
 * Static helpers for Revit MEP curves, such as ducts, pipes and other MEPCurve elements: they
 * measure section size, compare centerlines, intersect a curve with a line, refresh a family
 * instance and break a curve in two. Several measuring methods first swap an insulation or lining
 * element for its host curve, so the size is read from the host. Breaking hands ducts and pipes to
 * the platform's MechanicalUtils and PlumbingUtils. Other curves go through Criteria, which sorts
 * the connections on each side of the break point; the lighter side's curve copy and fittings are
 * then rebuilt with the private connector helpers further down. The class holds no state, and the
 * break methods change the document, so they need an open transaction.
 */
#define USE_STATIC_CACdHE

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;

using Common;

using System.Runtime.CompilerServices;
using Wintellect.PowerCollections;


namespace RevitCommon
{
    public static class MepCurveUtils
    {
#pragma warning disable IDE0060 // SelfRoughness 删除未使用的参数
        /// <summary>
        /// Round curves return their diameter whatever the flag says. For rectangular ones,
        /// diagonal gives the section diagonal, otherwise the larger side: width 3 and height 4
        /// give 5 with diagonal and 4 without.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetSelfRoughness(MEPCurve elem, SizeType st, bool diagonal)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");

            // An insulation or lining element is replaced by its host, so the size measured is
            // that of the curve it wraps.
            if (elem is InsulationLiningBase)
                elem = (elem as InsulationLiningBase).GetHost();

            if (elem.IsRound())
                return elem.GetDiameter(st);

            var w = elem.GetWidth(st);
            var h = elem.GetHeight(st);
            if (diagonal)
                return Math.Sqrt(w * w + h * h);
            else
                return new double[] { w, h }.Max();
        }

        /// <summary>
        /// 由法向求管线自身矩形管和圆管的粗度。相当于求管线在给定向量方向的投影。
        /// 法向向量必须与以管线方向向量为法向量的平面共面。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetSelfRoughness(MEPCurve e, SizeType st, XYZ nml)
        {
            e.AssertNotNullAndValid("e");
            if (e is InsulationLiningBase)
                e = (e as InsulationLiningBase).GetHost();
            // The host swap happens before the regular-curve check, so insulation passes whenever
            // its host is a regular curve.
            e.AssertRegularMep();
            nml.AssertNotZeroVector("nml");

            // A normal parallel to the curve axis would make both cross products below zero
            // vectors, and they could not be normalized into section axes.
            if (e.GetDirectionVector().IsParallelTo(nml, Constants.AngleTolerance))
                throw new InvalidOperationException("管线图元与向量平行，无法测量管线在向量上的投影粗度。");

            var od = e.GetSelfDirection(RevitOrient.Front);
            // The first axis is the part of nml that lies across the curve, since (od × nml) × od
            // removes nml's component along od; the second axis is perpendicular to both od and
            // nml.
            XYZ w = od.CrossProduct(nml).CrossProduct(od).Normalize();
            XYZ h = od.CrossProduct(nml).Normalize();

            var llong = e.GetSectionSize(w, h, st);

            // Only the second component of the section size measured along these two axes is
            // returned.
            return llong.Item2;
        }
#pragma warning restore IDE0060 // SelfRoughness 删除未使用的参数

        /// <summary>
        /// 重置族实例，通过设置重复的族类型。
        /// </summary>
        /// <param name="instance">族实例。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RefreshInstance(FamilyInstance instance)
        {
            // Swapping to another type of the same family and straight back resets the instance
            // while leaving it with its original type. Returns false, without changing anything,
            // when the family has no other type.
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            // 记录族的类型
            var oldFamilySym = instance.Symbol;

            // 筛选族相似的族类型。
            var col = new FilteredElementCollector(instance.Document);
            // The exclusion filter drops the current type, so te is a sibling type of the same
            // family, or null if the family has only one type.
            var te = col.WherePasses(new FamilySymbolFilter(oldFamilySym.Family.Id)).
                WherePasses(new ExclusionFilter(new List<ElementId>() { oldFamilySym.Id })).FirstElement() as FamilySymbol;
            if (te != null)
            {
                instance.Symbol = te;
                // This must come last, so that the instance ends with the type it had on entry.
                instance.Symbol = oldFamilySym;
                return true;
            }
            else
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurve GetInsulationLiningHost(InsulationLiningBase il)
        {
            il.AssertNotNullAndValid("il");
            var elem = il.Document.GetElement(il.HostElementId);
            // A host that does not resolve, that is not an MEPCurve, or that is itself insulation
            // or lining yields null.
            if (elem is MEPCurve && !(elem is InsulationLiningBase))
                return elem as MEPCurve;
            else
                return null;
        }

        /// <summary>
        /// 测试一管线图元与直线在3维空间的几何求交结果。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="line">3维空间射线。</param>
        /// <returns>与管线图元的几何交点。交点可能无法映射到图元上。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<KeyValuePair<XYZ, Face>> MepCurveIntersectLine(MEPCurve elem, Line line)
        {
            elem.AssertValidElement("elem");
            line.AssertNotNull("line");

            if (elem is InsulationLiningBase)
                elem = (elem as InsulationLiningBase).GetHost();

            // Fine detail with references computed, so each returned Face carries a reference the
            // caller can use.
            Options geoOption = new Options()
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine,
                IncludeNonVisibleObjects = false,
            };

            var gs = elem.get_Geometry(geoOption);
            var pc = new PointDirectionComparer(line.Direction);
            var pnts = new List<KeyValuePair<XYZ, Face>>();
            foreach (var item in gs)
            {
                if (item != null)
                {
                    // Only solids directly in the element's geometry are tested; geometry nested
                    // in instances and non-solid objects are skipped.
                    if (item is Solid && item.IsElementGeometry)
                    {
                        foreach (Face face in (item as Solid).Faces)
                        {
                            // Each face is intersected on its own, so a point on an edge shared by
                            // two faces is listed once for each face.
                            var sc = face.Intersect(line, out var ira);
                            if (ira != null && ira.Size > 0)
                            {
                                var pc1 = new List<XYZ>();
                                foreach (IntersectionResult pi in ira)
                                {
                                    var xyz = pi?.XYZPoint;
                                    if (xyz != null)
                                    {
                                        pnts.Add(new KeyValuePair<XYZ, Face>(xyz, face));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Points are ordered by PointDirectionComparer built on the line's direction, and the
            // array is built right away, so the geometry is read only once.
            return pnts.OrderBy(x => x.Key, pc).ToArray();
        }


        /// <summary>
        /// 获取MEP管线图元类型。
        /// </summary>
        /// <param name="elem">MEP管线图元。</param>
        /// <returns>MEP管线类型。若类型不存在返回null。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MEPCurveType GetMepCurveType(MEPCurve elem)
        {
            elem.AssertNotNullAndValid("elem");

            // The type is read from the host when given insulation or lining; an invalid type id,
            // or a type that is not an MEPCurveType, gives null.
            if (elem is InsulationLiningBase)
                elem = (elem as InsulationLiningBase).GetHost();

            var sid = elem.GetTypeId();
            if (sid != null && sid != ElementId.InvalidElementId)
            {
                var sym = elem.Document.GetElement(sid);
                return sym is MEPCurveType ? sym as MEPCurveType : null;
            }
            else
                return null;
        }



        /// <summary>
        /// Returns the vector from the start point to the end point without normalizing it: a curve
        /// from (0,0,0) to (10,0,0) gives (10,0,0). The result is null when the location is not a
        /// bound curve. Insulation is not swapped for its host here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ GetDirectionVector(MEPCurve elem)
        {
            elem.AssertNotNullAndValid("elem");

            if (elem.Location is LocationCurve)
            {
                var lc = (elem.Location as LocationCurve).Curve;
                if (lc != null && lc.IsBound)
                {
                    return lc.GetEndPoint(1) - lc.GetEndPoint(0);
                }
                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 是否是中心线平行。
        /// </summary>
        /// <param name="elem1">构件1。</param>
        /// <param name="elem2">构件2。</param>
        /// <param name="angleToler">角度容差。</param>
        /// <returns>true——中心线平行，false——中心线不平行或无法识别。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterParallel(MEPCurve elem1, MEPCurve elem2, double angleToler)
        {
            elem1.AssertNotNullAndValid("elem1");
            elem2.AssertNotNullAndValid("elem2");
            // A zero or negative tolerance falls back to Constants.AngleTolerance. The same rule
            // applies in IsCenterPerpendicular.
            if (angleToler <= 0)
            {
                angleToler = Constants.AngleTolerance;
            }

            // Curves that fail IsRegularMep give false rather than throwing.
            if (elem1.IsRegularMep() && elem2.IsRegularMep())
            {
                var v1 = GetDirectionVector(elem1);
                var v2 = GetDirectionVector(elem2);

                return v1.IsParallel(v2, angleToler);
            }

            return false;
        }


        /// <summary>
        /// 是否是中心线垂直。
        /// </summary>
        /// <param name="elem1">构件1。</param>
        /// <param name="elem2">构件2。</param>
        /// <param name="angleToler">角度容差。</param>
        /// <returns>true——中心线垂直，false——中心线不垂直或无法识别。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterPerpendicular(MEPCurve elem1, MEPCurve elem2, double angleToler)
        {
            elem1.AssertNotNullAndValid("elem1");
            elem2.AssertNotNullAndValid("elem2");
            if (angleToler <= 0)
            {
                angleToler = Constants.AngleTolerance;
            }

            if (elem1.IsRegularMep() && elem2.IsRegularMep())
            {
                var v1 = GetDirectionVector(elem1);
                var v2 = GetDirectionVector(elem2);

                return v1.IsPerpendicular(v2, angleToler);
            }

            return false;
        }


        /// <summary>
        /// 是否是中心线共线。
        /// </summary>
        /// <param name="elem1">构件1。</param>
        /// <param name="elem2">构件2。</param>
        /// <returns>true——中心线共线，false——中心线不共线或无法识别。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCenterCollinear(MEPCurve elem1, MEPCurve elem2)
        {
            elem1.AssertNotNullAndValid("elem1");
            elem2.AssertNotNullAndValid("elem2");

            // Collinearity uses the fixed Constants.Epsilon tolerance and has no tolerance
            // parameter; non-regular curves give false.
            return elem1.IsRegularMep() && elem2.IsRegularMep() && elem1.GetLine().IsCollinearTo(elem2.GetLine(), Constants.Epsilon);
        }


        /// <summary>
        /// Marked obsolete; like IsCenterT and IsCenterCross, it returns false for non-regular
        /// curves and otherwise defers to the line relation test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCenterL(MEPCurve elem1, MEPCurve elem2)
        {
            elem1.AssertNotNullAndValid("elem1");
            elem2.AssertNotNullAndValid("elem2");

            return elem1.IsRegularMep() && elem2.IsRegularMep()
                && elem1.GetLine().IsL(elem2.GetLine());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCenterT(MEPCurve elem1, MEPCurve elem2)
        {
            elem1.AssertNotNullAndValid("elem1");
            elem2.AssertNotNullAndValid("elem2");

            return elem1.IsRegularMep() && elem2.IsRegularMep()
                && elem1.GetLine().IsT(elem2.GetLine());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("迁移")]
        internal static bool IsCenterCross(MEPCurve elem1, MEPCurve elem2)
        {
            elem1.AssertNotNullAndValid("elem1");
            elem2.AssertNotNullAndValid("elem2");

            return elem1.IsRegularMep() && elem2.IsRegularMep()
                && elem1.GetLine().IsCross(elem2.GetLine());
        }

        #region 几何尺寸
        /// <summary>
        /// Front and Back run along the curve axis, so they return its length. Top and Bottom
        /// return the section height, Left and Right the width, and a round curve returns its
        /// diameter for all four. Any other orientation throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetSizeBySelfOrient(MEPCurve elem, RevitOrient sideOrient, SizeType st)
        {

            elem.AssertRegularMep();

            switch (sideOrient)
            {
                case RevitOrient.Front:
                case RevitOrient.Back:
                    return elem.GetLength();
                case RevitOrient.Top:
                case RevitOrient.Bottom:
                case RevitOrient.Left:
                case RevitOrient.Right:
                    if (elem.IsRound())
                        return elem.GetDiameter(st);
                    if (sideOrient == RevitOrient.Top || sideOrient == RevitOrient.Bottom)
                        return elem.GetHeight(st);
                    else
                        return elem.GetWidth(st);
                default:
                    throw ExceptionHelper.ArgumentOutOfRange("sideOrient", sideOrient.ToString());
            }
        }
        #endregion 几何尺寸

        #region 打断

        /// <summary>
        /// 打断管线图元。
        /// </summary>
        /// <param name="document">项目文档。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ElementId BreakCurve(Document document, ElementId elemId, XYZ ptBreak)
        {
            document.AssertNotNull("document");
            elemId.AssertNotNull("elemId");
            ptBreak.AssertNotNull("ptBreak");

            var elem = document.GetElement(elemId);
            // Ducts and pipes use the platform break calls; any other element is cast to MEPCurve
            // and broken by the overload below, and its new element's id is returned, or null when
            // that overload returns null.
            if (elem is Duct)
                return Autodesk.Revit.DB.Mechanical.MechanicalUtils.BreakCurve(document, elemId, ptBreak);
            else if (elem is Pipe)
                return Autodesk.Revit.DB.Plumbing.PlumbingUtils.BreakCurve(document, elemId, ptBreak);
            else
            {
                var r = BreakCurve(elem as MEPCurve, ptBreak);
                return r?.Id;
            }
        }

        /// <summary>
        /// 打断一个管线图元，返回打断后另一个管线图元。
        /// 支持非风管、水管打断，使用底层API实现。
        /// </summary>
        /// <param name="elem">风/水/电管/线图元。</param>
        /// <param name="ptBreak">一个打断点，会在管线上投影，管线图元上距离投影点近的构件会保留。</param>
        /// <returns>若打断成功返回另一个管线图元，失败返回null。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve BreakCurve(MEPCurve elem, XYZ ptBreak)
        {
            // The break point is projected onto the curve's line, and the projection must fall
            // strictly between the end points.
            ptBreak.AssertNotNull("ptBreak");
            elem.AssertRegularMep();

            var baseLine = elem.GetLine();
            var ptBreakPro = baseLine.UnboundProject(ptBreak);
            // p1 . . . . . p2
            if (!baseLine.Contains(ptBreakPro)
                || baseLine.IsEndPoint(ptBreakPro))
                throw new ArgumentException("给定的打断点投影不在管线内。");

            var doc = elem.Document;
            IList<Tuple<Connector, Connector, Element, Connector, Connector>> fittings;
            IList<Tuple<Connector, Connector, Element>> adjacents;

            // Ducts and pipes are broken by the platform; an invalid returned id becomes null.
            if (elem is Duct)
            {
                var id = Autodesk.Revit.DB.Mechanical.MechanicalUtils.BreakCurve(doc, elem.Id, ptBreakPro);
                if (!id.IsValid())
                    return null;
                return doc.GetElement(id) as MEPCurve;
            }
            else if (elem is Pipe)
            {
                var id = Autodesk.Revit.DB.Plumbing.PlumbingUtils.BreakCurve(elem.Document, elem.Id, ptBreakPro);
                if (!id.IsValid())
                    return null;
                return doc.GetElement(id) as MEPCurve;
            }

            // Connections are gathered on both sides of the break: index 0 covers the span from
            // the break to end 0, and index 1 the span to end 1.
            fittings = Criteria(elem, out adjacents, ptBreakPro, 0);
            var fittings1 = Criteria(elem, out var adjacents1, ptBreakPro, 1);

            int e1, e0;
            IList<Tuple<Connector, Connector, Element>> adjacentsO;
            IList<Tuple<Connector, Connector, Element, Connector, Connector>> fittingsO;
            // The side with fewer adjacent elements, then with fewer fittings on a tie, is the one
            // moved to the copy; e1 names its end. Example: 2 adjacents toward end 0 and 1 toward
            // end 1 skip the first two branches, so e1 = 1 and side 1's lists are used. A full tie
            // also picks side 1.
            if (adjacents.Count < adjacents1.Count)
            {
                e0 = 1;
                e1 = 0;
                adjacentsO = adjacents;
                fittingsO = fittings;
            }
            else if (adjacents.Count == adjacents1.Count && fittings.Count < fittings1.Count)
            {
                e0 = 1;
                e1 = 0;
                adjacentsO = adjacents;
                fittingsO = fittings;
            }
            else
            {
                e0 = 0;
                e1 = 1;
                adjacentsO = adjacents1;
                fittingsO = fittings1;
            }

            var ids = new List<ElementId>() { elem.Id };
            foreach (var pf in fittingsO)
            {
                ids.Add(pf.Item3.Id);
            }
            // The curve and every fitting on the chosen side are copied in one call with a zero
            // offset; the copied ids come back in no set order, so the copied curve is looked up
            // among them.
            var dupIdsNe = ElementTransformUtils.CopyElements(elem.Document, ids, XYZ.Zero).ToList();

            // 储存分支附属件
            var deatt = new List<Tuple<XYZ, Element, Connector, Connector>>();
            foreach (var item in fittingsO)
            {
                // For each fitting, this keeps its tap point on the curve, the fitting itself, its
                // onward connector and the connector on the element beyond it; the copied fitting
                // is later found by that tap point.
                deatt.Add(Tuple.Create(item.Item1.Origin, item.Item3, item.Item4, item.Item5));
            }

            var p0 = baseLine.GetEndPoint(e0);
            var p1 = baseLine.GetEndPoint(e1);

            // x . . . . p->
            var eNeN = dupIdsNe.First(id => elem.Document.GetElement(id) is MEPCurve);
            var mopNew = elem.Document.GetElement(eNeN) as MEPCurve;

            // On the copy, the connector at p0 will be moved to the break point, and the one at p1
            // keeps the moved side's end connection.
            var conne0 = mopNew.GetConnectorAt(p0);
            var conne1 = mopNew.GetConnectorAt(p1);
            var p0aTuple = elem.GetAdjacentAt(p1);

            var connectors = fittingsO.Select(x => x.Item1).ToList();
            if (p0aTuple != null) connectors.Add(p0aTuple.Item2);

            // The original curve is cut loose from the moved side's fittings and from whatever
            // joins it at p1, before any geometry changes.
            DisconnectConnectors(connectors);

            var ads = adjacentsO.Select(x => x.Item1).ToList();
            DisconnectConnectors(ads);

            // 修改孤建的几何信息
            var endP = ConnectorUtils.GetConnectorAt(elem, p1, ConnectorType.Physical | ConnectorType.BlankEnd, Constants.ShortCurveTolerance);
            // The original's p1 end and the copy's p0 end both move to the break point, so the
            // original spans p0 to the break and the copy spans the break to p1.
            if (endP != null) endP.Origin = ptBreakPro;
            conne0.Origin = ptBreakPro;

            // 连接完好的附属件
            if (p0aTuple != null)
            {
                var p0aC = p0aTuple.Item3;
                // If the stored connector on the neighbour is no longer valid, one is found on the
                // neighbour curve facing opposite the copy's end direction.
                if (!p0aC.IsValidObject)
                {
                    var mop = p0aTuple.Item1 as MEPCurve;
                    p0aC = mop.GetConnectorByVector(-conne1.BasisZ());
                }
                conne1.ConnectTo(p0aC);
            }

            foreach (var item in deatt)
            {
                var op = item.Item1;

                var rr = MepElementUtil.GetAdjacentAt(mopNew, op);
                var ppp = GetConnectorsOnAdjacent(rr.Item1, op);

                // The original fitting is deleted, and the copied fitting's connector farther from
                // the tap point is joined to the element beyond it, when that connector exists.
                doc.Delete(item.Item2.Id);
                if (item.Item4 != null)
                {
                    ppp.Item3.ConnectTo(item.Item4);
                }
            }

            return mopNew;
        }

        /// <summary>
        /// Collects the connections on the curve's Curve and BlankEnd connectors whose projection
        /// lies strictly between point and the chosen end. Example: a curve from x=0 to x=10, point
        /// x=4 and index 1 count a tap at x=7 but not at x=2 or x=4. Family instances become
        /// fitting tuples with their onward connectors; other owners go to adjacents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IList<Tuple<Connector, Connector, Element, Connector, Connector>> Criteria(MEPCurve mepElem, out IList<Tuple<Connector, Connector, Element>> adjacents, XYZ point, int endPointIndex)
        {
            mepElem.AssertNotNull("mepElem");
            point.AssertNotNull("point");
            if (endPointIndex != 0 && endPointIndex != 1)
                throw ExceptionHelper.ArgumentOutOfRange("endPointIndex", endPointIndex);

            var pBase = mepElem.GetLine();
            if (!pBase.Contains(point) || pBase.IsEndPoint(point))
                throw new ArgumentException("给定点不在管线构件的基线内部。", "point");

            var pRelaFit = new List<Tuple<Connector, Connector, Element, Connector, Connector>>();
            adjacents = new List<Tuple<Connector, Connector, Element>>();
            //get owner mep(duct/pipe/cable) connectors
            var conns = mepElem.GetMepConnectors(ConnectorType.Curve | ConnectorType.BlankEnd);
            var ownId = mepElem.Id;

            var lss = Line.CreateBound(point, pBase.GetEndPoint(endPointIndex));// sp->ep
            foreach (var conn in conns)
            {
                //投影
                var pro = pBase.UnboundProject(conn.Origin);
                if (!lss.Contains(pro) || lss.IsEndPoint(pro))
                    continue;
                //所有已经连接的连接件都连接到一个构件
                var connsRef = conn.AllRefs;
                foreach (Connector connRef in connsRef)
                {
                    // Only connected End connectors on other elements count; refs back to the
                    // curve itself are skipped.
                    if (connRef.ConnectorType != ConnectorType.End ||
                        !connRef.IsConnected) //电线无链接
                        continue;

                    var element = connRef.Owner;
                    if (element.Id == ownId)
                        continue;

                    if (element is FamilyInstance)
                    {
                        // The onward pair is looked up here so the fitting can be rejoined after
                        // it is copied and the original deleted.
                        var tc = GetConnectedConnectors(element, mepElem);
                        pRelaFit.Add(Tuple.Create(conn, connRef, element, tc.First, tc.Second));
                    }
                    else
                    {
                        adjacents.Add(Tuple.Create(conn, connRef, element));
                    }
                }
            }
            return pRelaFit;
        }

        /// <summary>
        /// 寻找与一个<see cref="Connector"/>连接的另一端的附属构件的连接件。
        /// </summary>
        /// <param name="fitting"><see cref="FamilyInstance"/>附属构件</param>
        /// <param name="host">附属构件托管的管线。</param>
        /// <returns>一对互相连接的<see cref="Connector"/></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Pair<Connector, Connector> GetConnectedConnectors(Element fitting, MEPCurve host)
        {
            host.AssertNotNullAndValid("host");
            fitting.AssertNotNullAndValid("fitting");

            //更底层：先获取所有链接，再过滤，再筛选独一无二的。
            var mepConns = fitting.GetMepConnectors(ConnectorType.End);
            var hostId = host.Id;
            var fittingId = fitting.Id;

            foreach (var mepConn in mepConns)
            {
                //所有已经连接的连接件都连接到一个构件
                var connsRef = mepConn.AllRefs;
                foreach (Connector elemConn in connsRef)
                {
                    var element = elemConn.Owner;
                    var elemId = element.Id;

                    if (elemId == hostId)
                        continue;

                    if (elemId == fittingId)
                        continue;

                    var rc = elemConn.IsLogical() ? null : elemConn;
                    return Pair.Create(mepConn, rc);
                }
            }
            return Pair.CreateDefault<Connector, Connector>();
        }

        /// <summary>
        /// 取消连接连接件
        /// </summary>
        /// <param name="connector">连接件。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisconnectConnector(Connector connector)
        {
            connector.AssertNotNull("connector");

            var own = connector.Owner;
            // A connector with no owner is left untouched.
            if (own == null)
                return;

            var connsRef = connector.AllRefs;//连接到此构件的所有连接件
            foreach (Connector elemConn in connsRef)
            {
                //跳过同一构件
                var element = elemConn.Owner;
                var elemId = element.Id;
                if (elemId == own.Id)
                    continue;

                // Only physical, connected refs on other elements are disconnected; logical links
                // and the owner's own connectors stay.
                if (elemConn.IsPhysical() && elemConn.IsConnected)
                {
                    connector.DisconnectFrom(elemConn);//将此连接件和其引用的连接件断连接
                }
            }
        }


        /// <summary>
        /// 取消连接连接件
        /// </summary>
        /// <param name="connectors">连接件集合。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisconnectConnectors(ICollection<Connector> connectors)
        {
            connectors.AssertNotNull("connectors");

            // Each connector is handled on its own by DisconnectConnector, so an empty collection
            // does nothing.
            foreach (var con in connectors)
            {
                DisconnectConnector(con);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Tuple<Connector, Element, Connector> GetConnectorsOnAdjacent(Element elem, XYZ point)
        {
            elem.AssertNotNull("elem");
            point.AssertNotNull("point");

            // Only the first two End connectors are compared, so the element must have at least
            // two.
            var fitting = elem as FamilyInstance;
            var conns = elem.GetMepConnectors(ConnectorType.End).ToList();

            Connector fittingConnectorToMove;
            Connector fittingConnectorFixed;
            var d1 = conns[0].Origin.DistanceTo(point);
            var d2 = conns[1].Origin.DistanceTo(point);
            // The connector nearer the point is returned first as the one to move, and the other
            // as fixed. Example: distances 1.5 and 3 pick conns[0] to move, and a tie also picks
            // conns[0].
            if (d1 <= d2)
            {
                fittingConnectorToMove = conns[0];
                fittingConnectorFixed = conns[1];
            }
            else
            {
                fittingConnectorToMove = conns[1];
                fittingConnectorFixed = conns[0];
            }
            return Tuple.Create(fittingConnectorToMove, fittingConnectorToMove.Owner, fittingConnectorFixed);
        }
        #endregion 打断
    }
}
