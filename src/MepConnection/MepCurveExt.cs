/*
 * Extension-method facade over MEPCurve and sequences of MEPCurve. Most members forward unchanged
 * to MepCurveUtils, and NoInlining keeps each wrapper as its own JIT frame. Two members carry
 * their own logic. BreakMepCurve validates the break point and splits a straight curve through
 * RevitCommon's BreakCurve. It re-fetches the original element if the split invalidated it, then
 * returns the two pieces ordered from the original start to the original end. CopyMepCurve fills
 * in missing end points from the reference curve before delegating the copy.
 */
namespace MepConnection
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Autodesk.Revit.DB;
    using Common;
    using RevitCommon;
    using Wintellect.PowerCollections;

    using Opt = RevitCommon.ElementExt;
    using Ext = RevitCommon.MEPCurveExt;

    public static class MepCurveExt
    {
        /// <summary>
        /// 按风管，电缆桥架，电缆线管排序
        /// Pay attention : C# LinQ defered execution of order#
        /// </summary>
        /// <param name="elems"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static IEnumerable<MEPCurve> StandardOrder(this IEnumerable<MEPCurve> elems,
            SizeType sizeType = SizeType.Outside)
        {
            return MepCurveUtils.StandardOrder(elems, sizeType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static IEnumerable<Element> Connect(this IEnumerable<MEPCurve> elems, 
            double climbAngle = Math.PI / 2)
        {
            return MepCurveUtils.Connect(elems, climbAngle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static WidthOrHeight GetWidthOrHeight(this MEPCurve elem, XYZ dir)
        {
            return MepCurveUtils.GetWidthOrHeight(elem, dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static TapOrTee GetTapOrTee(this MEPCurve elem)
        {
            return MepCurveUtils.GetTapOrTee(elem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static Connector GetEndConnector(this MEPCurve elem, XYZ dir)
        {
            return MepCurveUtils.GetEndConnector(elem, dir);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static Connector GetEndConnector(this MEPCurve elem, int index)
        {
            return MepCurveUtils.GetEndConnector(elem, index);
        }

        #region 判断管路情况
        /// <summary>
        /// All three centre checks take a SizeType that defaults to Outside, the same default
        /// StandardOrder uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static bool IsCenterL(this MEPCurve elem1, MEPCurve elem2, 
            SizeType st = SizeType.Outside)
        {
            return MepCurveUtils.IsCenterL(elem1, elem2, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static bool IsCenterT(this MEPCurve master, MEPCurve slave, 
            SizeType st = SizeType.Outside)
        {
            return MepCurveUtils.IsCenterT(master, slave, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static bool IsCenterCross(this MEPCurve elem1, MEPCurve elem2, 
            SizeType st = SizeType.Outside)
        {
            return MepCurveUtils.IsCenterCross(elem1, elem2, st);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void RemoveTransition(this MEPCurve elem)
        {
            MepCurveUtils.RemoveTransition(elem);
        }

        /// <summary>
        /// Splits a straight MEPCurve at an interior point and returns both pieces as a pair. The
        /// piece touching the original start point always comes first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<MEPCurve, MEPCurve> BreakMepCurve(this MEPCurve elem1, XYZ breakPoint)
        {
            // throw exeption if not a regular mep curve
            elem1.AssertRegularMep();
            breakPoint.AssertNotNull(nameof(breakPoint));

            var curve1 = elem1.GetLine();
            // Both conditions are rejected: a point off the centre line, and a point exactly at
            // either end point. Either one throws InvalidOperationException before the document is
            // touched.
            if (!curve1.Contains(breakPoint) || 
                curve1.IsEndPoint(breakPoint))
            {
                throw new InvalidOperationException("打断点不在要打断的直管线图元中心线段内");
            }

            // The id, document and original end points are captured before the split, because
            // BreakCurve may invalidate elem1 or move its ends.
            ElementId id = elem1.Id;
            Document doc = elem1.Document;

            XYZ curve1Ep0 = curve1.GetEndPoint(0);
            XYZ curve1Ep1 = curve1.GetEndPoint(1);

            var elem = Ext.BreakCurve(elem1, breakPoint);

            // 可能需要重新获取数据
            if (!elem1.IsValidObject)
            {
                // A stale wrapper is replaced by looking the element up again by its id, so the
                // geometry read below reflects the split.
                elem1 = (MEPCurve)doc.GetElement(id);
            }            
            
            var ePair = new Pair<MEPCurve, MEPCurve>(elem1, elem);

            Line curve = elem1.GetLine();
            Line curveOld = elem.GetLine();

            XYZ ep0 = curve.GetEndPoint(0);
            XYZ ep1 = curve.GetEndPoint(1);

            XYZ epOld0 = curveOld.GetEndPoint(0);
            XYZ epOld1 = curveOld.GetEndPoint(1);

            // Case 1: elem1 kept the start side. Example: an original 0–10 line broken at 4 gives
            // elem1 0–4 and elem 4–10, and the pair (elem1, elem) is returned.
            bool validation1 = ep1.IsAlmostEqualTo(epOld0) &&
                               curve1Ep0.IsAlmostEqualTo(ep0) &&
                               curve1Ep1.IsAlmostEqualTo(epOld1);
            if (validation1)
            {
                return ePair;
            }

            // Case 2: the new element took the start side, so the pair is swapped to keep the
            // start-to-end order.
            bool validation2 = epOld1.AlmostEquals(ep0) &&
                               curve1Ep0.IsAlmostEqualTo(epOld0) &&
                               curve1Ep1.IsAlmostEqualTo(ep1);
            if (validation2)
            {
                return new Pair<MEPCurve, MEPCurve>(elem, elem1);
            }

            // Reached only when neither layout reproduces the original end points. The split has
            // already been made in the document by then.
            throw new Exception("BreakMepCurve: 打断之后的管线与初始管线的始末端不重合");
        }

        /// <summary>
        /// 将MepCurve延长到extend，方向是direction
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="direction"></param>
        /// <param name="extend"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Extend(this MEPCurve elem, XYZ direction, double extend)
        {
            return MepCurveUtils.Extend(elem, direction, extend);
        }

        /// <summary>
        /// 根据传入的XYZ进行延长
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static bool Extend(this MEPCurve elem, XYZ extend)
        {
            return MepCurveUtils.ExtendMepCurve(elem, extend);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static bool Shrink(this MEPCurve elem, XYZ shrink)
        {
            return MepCurveUtils.ShrinkMepCurve(elem, shrink);
        }

        /// <summary>
        /// find a none round duct form elements
        /// </summary>
        /// <param name="elems"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static MEPCurve GetNonRound(this IEnumerable<MEPCurve> elems)
        {
            return MepCurveUtils.GetNonRound(elems);
        }

        /// <summary>
        /// 原管路类型的管路新实例
        /// </summary>
        /// <param name="refer"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve CopyMepCurve(this MEPCurve refer,
            XYZ p0 = null, XYZ p1 = null)
        {
            // If either point is missing, both come from the reference curve, so a single supplied
            // point is discarded and the copy spans refer's full length. The temporary Curve is
            // disposed once its end points are read.
            if (p0 == null || p1 == null)
            {
                using (var curve = refer.GetCurve())
                {
                    p0 = curve.GetEndPoint(0);
                    p1 = curve.GetEndPoint(1);
                }
            }
            return MepCurveUtils.CopyMepCurve(refer, p0, p1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve CopyMepCurve(this MEPCurve refer, Line l)
        {
            // The line must be non-null and bound. Its two end points are passed to the overload
            // above, so no fallback to refer's geometry applies.
            l.AssertNotNull(nameof(l));
            l.AssertBound(nameof(l));

            return refer.CopyMepCurve(l.GetEndPoint(0), l.GetEndPoint(1));
        }

        /// <summary>
        /// 将MepCurve自身的旋转角设置成refer的旋转角
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="refer"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static void CopySelfRotation(
            this MEPCurve elem, MEPCurve refer)
        {
            MepCurveUtils.CopySelfRotation(elem, refer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        internal static Dictionary<RevitOrient, Plane>
            GenSelfFourPlanes(this MEPCurve elem, RevitOrient bendOrient, SizeType st)
        {
            return MepCurveUtils.GenSelfFourPlanes(elem, bendOrient, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        internal static Dictionary<RevitOrient, Plane>
            GenSurveyFourPlanes(this MEPCurve elem, RevitOrient sideOrient, SizeType st)
        {
            return MepCurveUtils.GenSurveyFourPlanes(elem, sideOrient, st);
        }

        /// <summary>
        /// 管路侧边法平面，顺序按照SideOrient定义，对应管路直管和水平偏移两种情况
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        [DebuggerStepThrough]
        public static List<Plane> GenTwoSidePlanes(this MEPCurve mainElem,
            XYZ sideVector, SizeType st)
        {
            return MepCurveUtils.GenTwoSidePlanes(mainElem, sideVector, st);
        }

        /// <summary>
        /// 管路端部法平面（起点/终点）
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        [Obsolete]
        public static List<Plane> GenTwoEndPlanes(this MEPCurve mainElem)
        {
            return MepCurveUtils.GenTwoEndPlanes(mainElem);
        }
    }

}
