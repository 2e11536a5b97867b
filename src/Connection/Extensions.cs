/*
 * Exposes connection helpers as extension methods on Connector, FamilyInstance, MEPCurve and
 * collections of MEPCurve, so call sites can write elem.Extend(...) instead of a static call. Most
 * methods forward their arguments unchanged to MepCurveUtils or FamilyInstanceUtils, which hold
 * the logic. BreakMepCurve is the exception: it splits a straight curve and works out which piece
 * keeps the original start. The CopyMepCurve overloads also differ, filling in or checking the end
 * points before forwarding. BreakMepCurve changes the document, so Revit requires it to run inside
 * an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Wintellect.PowerCollections;

namespace Connection
{
    public static class ConnectorExt
    {
        /// <summary>
        /// 将（已经连接的）管线连接件连接到其他的管线图元
        /// </summary>
        /// <param name="oldCurveConn">原有的某个管线端头的连接件</param>
        /// <param name="newElem">将替换原有管线被连接的新管线图元</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReconnectCurve(this Connector oldCurveConn, MEPCurve newElem)
        {
            MepCurveUtils.ReconnectCurve(oldCurveConn, newElem);
        }
    }

    public static class FamilyInstanceExt
    {
        /// <summary>
        /// 是不是晚间设备实例
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTransition(this FamilyInstance fi)
        {
            return FamilyInstanceUtils.IsTransition(fi);
        }

        /// <summary>
        /// 是不是连接了晚间设备实例
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasTransition(this FamilyInstance fi)
        {
            return FamilyInstanceUtils.HasTransition(fi);
        }

        /// <summary>
        /// 数数这个设备图元有几个晚间设备图元
        /// </summary>
        /// <param name="fi"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int CountTransition(this FamilyInstance fi)
        {
            return FamilyInstanceUtils.CountTransition(fi);
        }
    }

    public static class MepCurveExt
    {
        /// <summary>
        /// Connect 一组 MEPCurve， 其内部自动判断连接是否合乎情理
        /// 例如 赋值等径弯头还是小管径管道等等。返回值为新创建的
        /// 构件的列表。
        /// </summary>
        /// <param name="elems"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> Connect(this IEnumerable<MEPCurve> elems, double angle = Math.PI / 2)
        {
            // The default angle is in radians, so Math.PI / 2 means 90 degrees.
            return MepCurveUtils.Connect(elems, angle);
        }

        /// <summary>
        /// 获得宽高
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="dir">elem方向</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static WidthOrHeight GetWidthOrHeight(this MEPCurve elem, XYZ dir)
        {
            return MepCurveUtils.GetWidthOrHeight(elem, dir);
        }

        /// <summary>
        /// 判断管线连接件到底是弯头还是三通
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TapOrTee GetTapOrTee(this MEPCurve elem)
        {
            return MepCurveUtils.GetTapOrTee(elem);
        }

        /// <summary>
        /// 获得管道/风管/电缆的连接件 - 带方向
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="dir">连接件方向</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetEndConnector(this MEPCurve elem, XYZ dir)
        {
            return MepCurveUtils.GetEndConnector(elem, dir);
        }

        /// <summary>
        /// 获得管道/风管的连接件 - 带索引
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="index">0或1</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetEndConnector(this MEPCurve elem, int index)
        {
            // Unlike the XYZ overload above, this picks the connector by its position instead of
            // by the direction it faces.
            return MepCurveUtils.GetEndConnector(elem, index);
        }

        /// <summary>
        /// DebuggerStepThrough keeps the debugger from stopping inside this one-line forwarder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerStepThrough]
        public static bool IsCenterL(this MEPCurve elem1, MEPCurve elem2, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
        {
            return MepCurveUtils.IsCenterL(elem1, elem2, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCenterT(this MEPCurve master, MEPCurve slave, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
        {
            return MepCurveUtils.IsCenterT(master, slave, st);
        }

        /// <summary>
        /// IsCenterL, IsCenterT and IsCenterCross all default to SizeType.Outside as the size
        /// basis, and pass it through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCenterCross(this MEPCurve elem1, MEPCurve elem2, RevitCommon.SizeType st = RevitCommon.SizeType.Outside)
        {
            return MepCurveUtils.IsCenterCross(elem1, elem2, st);
        }

        /// <summary>
        /// 移除管线的晚间设备
        /// </summary>
        /// <param name="elem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveTransition(this MEPCurve elem)
        {
            MepCurveUtils.RemoveTransition(elem);
        }

        /// <summary>
        /// 在断点处一分为二
        /// 能自解释的就不要再用注释了
        /// </summary>
        /// <param name="elem1"></param>
        /// <param name="breakPoint"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pair<MEPCurve, MEPCurve> BreakMepCurve(this MEPCurve elem1, XYZ breakPoint)
        {
            // 各种确保 直管线
            elem1.AssertRegularMep();
            // These guards and the bound check below all run before BreakCurve, so a rejected call
            // leaves the document unchanged.
            breakPoint.AssertNotNull(nameof(breakPoint));
            var line0 = elem1.GetLine();
            // A break point outside the bounded centre line is rejected here with
            // InvalidOperationException, before any change is made.
            if (!line0.BoundContains(breakPoint))
            {
                throw new InvalidOperationException("打断点不在要打断的直管线图元中心线段内");
            }

            // 确保begPoint在start, endPoint在end
            ElementId startId = elem1.Id;
            Document document = elem1.Document;
            // The original end points are recorded so the two pieces can be matched back to them
            // after the split.
            XYZ oldElemStartPoint = line0.GetEndPoint(0);
            XYZ oldElemEndPoint = line0.GetEndPoint(1);

            //【不可逆操作区】：从此处开始操作过程不可逆，执行不成功则导致模型无法
            MEPCurve newCreatedElem = elem1.BreakCurve(breakPoint);
            //为了确保成功，UnionGroup类似有这种问题，每次都重新获取该构件，确保构件最新【严重教训】
            if (!elem1.IsValidObject)
            {
                // Reading GetLine from an invalidated element would throw in Revit, so the element
                // is looked up again by the Id saved before the split.
                elem1 = (MEPCurve)document.GetElement(startId);
            }
            var broken = elem1.GetLine();
            var created = newCreatedElem.GetLine();
            // Example: the original runs from A=(0,0,0) to B=(10,0,0) with a break at P=(4,0,0).
            // If elem1 now runs from A to P and the new curve from P to B, this branch returns
            // them in that order. The next branch handles the reverse split, so First is always
            // the piece starting at A and Second the piece ending at B.
            if (broken.GetEndPoint(1).IsAlmostEqualTo(created.GetEndPoint(0)) && oldElemStartPoint.IsAlmostEqualTo(broken.GetEndPoint(0)) && oldElemEndPoint.IsAlmostEqualTo(created.GetEndPoint(1)))
            {
                return new Pair<MEPCurve, MEPCurve>(elem1, newCreatedElem);
            }
            else if (created.GetEndPoint(1).EqualsTo(broken.GetEndPoint(0)) && oldElemStartPoint.IsAlmostEqualTo(created.GetEndPoint(0)) && oldElemEndPoint.IsAlmostEqualTo(broken.GetEndPoint(1)))
            {
                return new Pair<MEPCurve, MEPCurve>(newCreatedElem, elem1);
            }
            else
            {
                // Reached when neither layout matches the recorded end points. The split has
                // already happened when this throws, so only rolling back the surrounding
                // transaction restores the original curve.
                throw new Exception("BreakMepCurve: 打断之后的管线与初始管线的始末端不重合");
            }
        }

        /// <summary>
        /// 单方向延长
        /// <para>自动处理管径/宽高不一致的问题</para>
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="direction">延长方向，不需要是单位向量</param>
        /// <param name="extend">延长距离</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Extend(this MEPCurve elem, XYZ direction, double extend)
        {
            return MepCurveUtils.Extend(elem, direction, extend);
        }

        /// <summary>
        /// 延长管线
        /// <para>自动处理管径/宽高不一致的问题</para>
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="extend">延长到</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Extend(this MEPCurve elem, XYZ extend)
        {
            // Unlike the overload above, this takes a target point instead of a direction and
            // distance, and forwards to ExtendMepCurve.
            return MepCurveUtils.ExtendMepCurve(elem, extend);
        }

        /// <summary>
        /// 缩短
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="shrink"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Shrink(this MEPCurve elem, XYZ shrink)
        {
            // Takes a point, like the point overload of Extend, and forwards to ShrinkMepCurve.
            return MepCurveUtils.ShrinkMepCurve(elem, shrink);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve GetNonRound(this IEnumerable<MEPCurve> elems)
        {
            return MepCurveUtils.GetNonRound(elems);
        }

        /// <summary>
        /// 拷贝管线图元
        /// </summary>
        /// <param name="refer">参照图元</param>
        /// <param name="p0">重新绘制此管线图元的始点</param>
        /// <param name="p1">重新绘制此管线图元的终点</param>
        /// <returns>新绘制的管线图元</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve CopyMepCurve(this MEPCurve refer, XYZ p0 = null, XYZ p1 = null)
        {
            // Both points are replaced when either one is null. A call that gives only p0
            // therefore ignores it and copies refer along its own curve.
            if (p0 == null || p1 == null)
            {
                // The Curve from GetCurve is disposed once both end points have been read.
                using (Curve c = refer.GetCurve())
                {
                    p0 = c.GetEndPoint(0);
                    p1 = c.GetEndPoint(1);
                }
            }

            return MepCurveUtils.CopyMepCurve(refer, p0, p1);
        }

        /// <summary>
        /// 拷贝管线图元
        /// </summary>
        /// <param name="refer">参照图元</param>
        /// <param name="l">以此直线图元重新绘制管线图元</param>
        /// <returns>新绘制的管线图元</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MEPCurve CopyMepCurve(this MEPCurve refer, Line l)
        {
            // The line must be bound, because Revit only defines GetEndPoint on a bound curve.
            // Both checks run before anything is created.
            l.AssertNotNull(nameof(l));
            l.AssertBound(nameof(l));
            return MepCurveUtils.CopyMepCurve(refer, l.GetEndPoint(0), l.GetEndPoint(1));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopySelfRotation(this MEPCurve elem, MEPCurve refer)
        {
            MepCurveUtils.CopySelfRotation(elem, refer);
        }

        #region TEST

        #region 测试晚间设备补偿

        /// <summary>
        /// These plane generators are internal, so only code inside this assembly can call them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<RevitCommon.RevitOrient, Plane> GenSelfFourPlanes(this MEPCurve elem, RevitCommon.RevitOrient bendOrient, RevitCommon.SizeType st)
        {
            return MepCurveUtils.GenSelfFourPlanes(elem, bendOrient, st);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Dictionary<RevitCommon.RevitOrient, Plane> GenSurveyFourPlanes(this MEPCurve elem, RevitCommon.RevitOrient sideOrient, RevitCommon.SizeType st)
        {
            return MepCurveUtils.GenSurveyFourPlanes(elem, sideOrient, st);
        }

        #endregion

        #endregion
    }

    public static class SolidExt
    {
    }
}
