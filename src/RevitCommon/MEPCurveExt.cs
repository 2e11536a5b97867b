/*
 * Extension methods on Revit MEPCurve elements (ducts, flex ducts, pipes, flex pipes, conduits,
 * cable trays) answer orientation, section size, geometry and connector questions, and make a few
 * edits such as resizing and swapping width with height. Many methods only forward to helpers such
 * as MepCurveUtils, MepSelfRotationUtils, MepCurveSectionUtils and ConnectorUtils. The others
 * dispatch on the concrete element type to duct, pipe, conduit or cable tray helpers.
 * GetSelfDirection combines the curve direction with the element's own top vector, and
 * GetSelfRotateAngle, GetSelfTransform, GetSectionLoop and GetOBB are built on it. The size and
 * swap methods change the document and call Regenerate, so they have to run inside an open Revit
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Common;
using Wintellect.PowerCollections;

namespace RevitCommon
{
    using Mep;

    /// <summary>
    /// MEPCurve扩展。
    /// </summary>
    public static class MEPCurveExt
    {
        #region InsulationLiningBase

        /// <summary>
        /// 取得保温层对应的主体图元。
        /// </summary>
        /// <param name="il">保温层。</param>
        /// <returns>主体管线图元。</returns>
        public static MEPCurve GetHost(this InsulationLiningBase il)
        {
            return MepCurveUtils.GetInsulationLiningHost(il);
        }

        #endregion

        #region 基本方法

        /// <summary>
        /// 将管线从某点处打断成两段。breakPoint默认为MEPCurve的Location.Curve的中点。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="breakPoint">断点。</param>
        /// <returns>打断形成的新图元。</returns>
        public static MEPCurve BreakCurve(this MEPCurve elem, XYZ breakPoint)
        {
            return MepCurveUtils.BreakCurve(elem, breakPoint);
        }

        #region Self 返回自身朝向的方向

        /// <summary>
        /// 取得指定朝向的方向。
        /// </summary>
        /// <param name="elem">电气图元。</param>
        /// <param name="orient">朝向枚举。</param>
        /// <returns>指定朝向的方向向量。</returns>
        public static XYZ GetSelfDirection(this MEPCurve elem, RevitOrient orient)
        {
            elem.AssertNotNull("elem");
            // Both checks run before any direction is computed, so a null element or one that
            // fails AssertRegularMep throws here and no orientation case is reached.
            elem.AssertRegularMep();

            // Front and Back come from the curve direction alone. Top and Bottom come from the
            // element's own top vector. Left and Right are cross products of those two, so they
            // depend on both being defined.
            switch (orient)
            {
                case RevitOrient.Top:
                    return MepSelfRotationUtils.GetSelfTop(elem);
                case RevitOrient.Bottom:
                    // Bottom is the exact negation of the top vector, so it has the same length as
                    // the Top result; only the Front, Back, Left and Right results are explicitly
                    // normalized.
                    return -MepSelfRotationUtils.GetSelfTop(elem);
                case RevitOrient.Front:
                    return elem.GetDirectionVector().Normalize();
                case RevitOrient.Back:
                    return -(elem.GetDirectionVector().Normalize());
                case RevitOrient.Left:
                    // Left is Top × Front. For an element running along +X with top +Z, Z × X =
                    // +Y, which is the left side when looking along the element with the top up.
                    return MepSelfRotationUtils.GetSelfTop(elem).CrossProduct(elem.GetDirectionVector()).Normalize();
                case RevitOrient.Right:
                    // Right is Front × Top, the reverse cross product of Left. With the same +X
                    // element and +Z top, X × Z = −Y, so Left and Right always point opposite
                    // ways.
                    return elem.GetDirectionVector().CrossProduct(MepSelfRotationUtils.GetSelfTop(elem)).Normalize();
                default:
                    // Any enum value other than the six sides, for example a combined or undefined
                    // value, ends here. The exception text is only the literal word "orient".
                    throw new ArgumentException("orient");
            }
        }

        /// <summary>
        /// 获取MEPCurve的四个侧面方向。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static Dictionary<RevitOrient, XYZ> GetSelfDirections(this MEPCurve elem)
        {
            // Only the four side directions are collected; Front and Back are left out. Each entry
            // calls GetSelfDirection separately, so the element's checks and its top-vector lookup
            // run once per key. The keys are distinct, so Add cannot throw for a duplicate.
            var result = new Dictionary<RevitOrient, XYZ>();
            result.Add(RevitOrient.Top, elem.GetSelfDirection(RevitOrient.Top));
            result.Add(RevitOrient.Bottom, elem.GetSelfDirection(RevitOrient.Bottom));
            result.Add(RevitOrient.Left, elem.GetSelfDirection(RevitOrient.Left));
            result.Add(RevitOrient.Right, elem.GetSelfDirection(RevitOrient.Right));
            return result;
        }

        /// <summary>
        /// 获取指定朝向的中心平面。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="orient">朝向。</param>
        /// <returns>中心平面。</returns>
        public static Plane GetSelfCenterPlane(this MEPCurve elem, RevitOrient orient)
        {
            // The plane passes through the element's midpoint and its normal is the requested side
            // direction. For Front or Back the normal is the axis itself, so the result is the
            // cross-section plane halfway along the element.
            elem.AssertRegularMep();
            XYZ normal = elem.GetSelfDirection(orient);
            XYZ origin = elem.Midpoint();
            return PlaneRevit.CreateByNormalAndOrigin(normal, origin);
        }

        #endregion

        #region 获取 宽/高 方向

        /// <summary>
        /// 获取给定向量在MEPCurve局部坐标系内的朝向。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="dir">方向。</param>
        /// <returns></returns>
        public static RevitOrient GetSelfSideOrient(this MEPCurve elem, XYZ dir)
        {
            return MepSelfRotationUtils.GetSelfSideOrient(elem, dir);
        }

        /// <summary>
        /// 获取管线的宽/高方向向量。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="vector">方向向量。</param>
        /// <returns></returns>
        public static XYZ GetSideVector(this MEPCurve elem, XYZ vector)
        {
            return MepSelfRotationUtils.GetSideVector(elem, vector);
        }

        /// <summary>
        /// 当管线有可能为圆风管时，考虑圆风管的情形，此时返回管线自身的Top方向。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static XYZ GetRoundSideVector(this MEPCurve elem, XYZ vector)
        {
            return MepSelfRotationUtils.GetRoundSideVector(elem, vector);
        }

        #endregion

        #region IsSelfVertical / IsSelfParallel / IsOrthogonalTo

        /// <summary>
        /// 判断自身是否和自身的Orient一致。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="t">管线图元的坐标变换，若为null，则根据管线图元自己算出来。</param>
        /// <returns></returns>
        public static bool IsSelfOrthogonal(this MEPCurve elem, Transform t = null)
        {
            return MepSelfRotationUtils.IsSelfOrthogonal(elem, t, null);
        }

        /// <summary>
        /// 获取两个MEPCurve之间的关系。
        /// </summary>
        /// <param name="main"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool IsOrthogonalTo(this MEPCurve main, MEPCurve other)
        {
            return MepSelfRotationUtils.IsOrthogonal(main, other);
        }

        #endregion

        #region GetWidth / SetWidth / GetHeight / SetHeight

        /// <summary>
        /// 获取宽度。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="st">尺寸类型。</param>
        /// <returns>宽度。</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentValidityException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static double GetWidth(this MEPCurve elem, SizeType st)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");
            elem.AssertNotRoundSection("elem");

            // The value stays 0 only if a branch below fails to assign it, and the positivity
            // check then rejects it.
            double value = 0;

            // Ducts and flex ducts both go through DuctUtil, which receives the size type. Cable
            // trays read their Width property directly, so st makes no difference for them.
            if (elem is Duct || elem is FlexDuct)
            {
                value = DuctUtil.GetDuctWidth(elem, st);
            }
            else if (elem is CableTray)
            {
                value = (elem as CableTray).Width;
            }
            else
            {
                // Any other MEPCurve type is rejected. The second argument is the exception
                // message, so it carries the type name rather than a parameter name.
                throw new ArgumentOutOfRangeException("elem", elem.GetType().Name);
            }

            // A width of zero or below is treated as corrupt data rather than returned. The
            // message holds the type name, element id, size type and value, for example "Duct -
            // 12345 的宽度(Nominal)是无效值：0".
            if (!value.IsPositive())
            {
                throw new InvalidOperationException(
                    elem.GetType().Name + " - " + elem.Id + " 的宽度(" + st + ")是无效值：" + value);
            }

            return value;
        }

        /// <summary>
        /// 设置宽度。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="width">宽度值。</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentValidityException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static void SetWidth(this MEPCurve elem, double width)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");
            // Round sections are rejected before dispatch because they have a diameter and no
            // width; SetDiameter handles them.
            elem.AssertNotRoundSection("elem");

            // The width is forwarded unchanged. This method has no range check, unlike GetWidth,
            // which rejects non-positive values only when they are read back.
            if (elem is Duct || elem is FlexDuct)
            {
                DuctUtil.SetDuctWidth(elem, width);
            }
            else if (elem is CableTray)
            {
                CableTrayUtil.SetWidth(elem as CableTray, width);
            }
            else
            {
                throw new ArgumentOutOfRangeException("elem", elem.GetType().Name);
            }
        }

        /// <summary>
        /// 取得高度。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="st">尺寸类型。</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentValidityException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static double GetHeight(this MEPCurve elem, SizeType st)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");
            elem.AssertNotRoundSection("elem");

            double value = 0;

            // Same dispatch as GetWidth. Cable trays read Height directly and ignore st.
            if (elem is Duct || elem is FlexDuct)
            {
                value = DuctUtil.GetDuctHeight(elem, st);
            }
            else if (elem is CableTray)
            {
                value = (elem as CableTray).Height;
            }
            else
            {
                throw new ArgumentOutOfRangeException("elem", elem.GetType().Name);
            }

            // As with width, a zero or negative height throws InvalidOperationException instead of
            // being returned to the caller.
            if (!value.IsPositive())
            {
                throw new InvalidOperationException(
                    elem.GetType().Name + " - " + elem.Id + " 的高度(" + st + ")是无效值：" + value);
            }

            return value;
        }

        /// <summary>
        /// 设置高度。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="height">高度值。</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentValidityException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static void SetHeight(this MEPCurve elem, double height)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");
            elem.AssertNotRoundSection("elem");

            // The type pattern switch sends each typed element to its own helper. Duct and
            // FlexDuct both end in DuctUtil.SetDuctHeight, but through separate cases. Any other
            // type, including types with no height, throws.
            switch (elem)
            {
                case Duct duct:
                    DuctUtil.SetDuctHeight(duct, height);
                    break;
                case FlexDuct flexDuct:
                    DuctUtil.SetDuctHeight(flexDuct, height);
                    break;
                case CableTray cableTray:
                    CableTrayUtil.SetHeight(cableTray, height);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("elem", elem.GetType().Name);
            }
        }

        #endregion

        #region GetDiameter / SetDiameter

        /// <summary>
        /// 取得直径。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="sizeType">尺寸类型。</param>
        /// <returns></returns>
        public static double GetDiameter(this MEPCurve elem, SizeType sizeType)
        {
            elem.AssertNotNull("elem");
            // Unlike the width and height accessors, this method does not call AssertValidElement.
            // It requires a round section, and that check runs before the type dispatch.
            elem.AssertRoundSection("elem");

            double value = 0;

            // Each round-capable type has its own helper. Pipes, flex pipes and conduits use their
            // own utilities, while both duct kinds share DuctUtil.
            switch (elem)
            {
                case Duct duct:
                    value = DuctUtil.GetDuctDiameter(duct, sizeType);
                    break;
                case FlexDuct flexDuct:
                    value = DuctUtil.GetDuctDiameter(flexDuct, sizeType);
                    break;
                case Pipe pipe:
                    value = PipeUtil.GetPipeDiameter(pipe, sizeType);
                    break;
                case FlexPipe flexPipe:
                    value = FlexPipeUtils.GetDiameter(flexPipe, sizeType);
                    break;
                case Conduit conduit:
                    value = ConduitUtils.GetDiameter(conduit, sizeType);
                    break;
                default:
                    // Element types outside the five cases end up here. The message quotes the
                    // size type, although the rejected value is the element's type.
                    throw new NotSupportedException($"不支持的尺寸类型：{sizeType}。");
            }

            return value;
        }

        /// <summary>
        /// 获取圆形截面管线的开口口径。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="sizeType">尺寸类型。</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public static double GetDiameterForOpening(this MEPCurve elem, SizeType sizeType)
        {
            elem.AssertNotNull("elem");
            elem.AssertRoundSection("elem");

            double value = 0;

            // Ducts give the same diameter as GetDiameter. Pipes, flex pipes and conduits switch
            // to their ForOpening helpers, so for those types this can differ from GetDiameter.
            switch (elem)
            {
                case Duct duct:
                    value = DuctUtil.GetDuctDiameter(duct, sizeType);
                    break;
                case FlexDuct flexDuct:
                    value = DuctUtil.GetDuctDiameter(flexDuct, sizeType);
                    break;
                case Pipe pipe:
                    value = PipeUtil.GetPipeDiameterForOpening(pipe, sizeType);
                    break;
                case FlexPipe flexPipe:
                    value = FlexPipeUtils.GetDiameterForOpening(flexPipe, sizeType);
                    break;
                case Conduit conduit:
                    value = ConduitUtils.GetDiameterForOpening(conduit, sizeType);
                    break;
                default:
                    // An unsupported element type ends with NotSupportedException here.
                    // GetDiameterForOpening2 throws ArgumentOutOfRangeException in the same case.
                    throw new NotSupportedException($"不支持的尺寸类型：{sizeType}。");
            }

            return value;
        }

        /// <summary>
        /// 获取开口口径（Opening2）。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="st">尺寸类型。</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentValidityException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static double GetDiameterForOpening2(this MEPCurve elem, SizeType st)
        {
            elem.AssertNotNull("elem");
            elem.AssertRoundSection("elem");

            double value = 0;

            // The helper calls match GetDiameterForOpening case by case. Only the if/else form and
            // the exception thrown for unsupported types differ.
            if (elem is Duct duct)
            {
                value = DuctUtil.GetDuctDiameter(duct, st);
            }
            else if (elem is FlexDuct flexDuct)
            {
                value = DuctUtil.GetDuctDiameter(flexDuct, st);
            }
            else if (elem is Pipe pipe)
            {
                value = PipeUtil.GetPipeDiameterForOpening(pipe, st);
            }
            else if (elem is FlexPipe flexPipe)
            {
                value = FlexPipeUtils.GetDiameterForOpening(flexPipe, st);
            }
            else if (elem is Conduit conduit)
            {
                value = ConduitUtils.GetDiameterForOpening(conduit, st);
            }
            else
            {
                throw new ArgumentOutOfRangeException("elem", elem.GetType().Name);
            }

            return value;
        }

        /// <summary>
        /// 设置直径。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="diameter">直径值。</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentValidityException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static void SetDiameter(this MEPCurve elem, double diameter)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");
            elem.AssertRoundSection("elem");

            // Ducts and flex ducts take the diameter through DuctUtil. Pipes and flex pipes share
            // PipeUtil.SetPipeNominalDiameter and are passed as plain MEPCurve. Conduits are cast
            // and set through ConduitUtils, so the value is applied as a nominal size for pipes
            // and conduits.
            if (elem is Duct || elem is FlexDuct)
            {
                DuctUtil.SetDuctDiameter(elem, diameter);
            }
            else if (elem is Pipe || elem is FlexPipe)
            {
                PipeUtil.SetPipeNominalDiameter(elem, diameter);
            }
            else if (elem is Conduit)
            {
                ConduitUtils.SetNominalDiameter(elem as Conduit, diameter);
            }
            else
            {
                throw new ArgumentOutOfRangeException("elem", elem.GetType().Name);
            }
        }

        #endregion

        #region GetSectionShape / IsRound

        /// <summary>
        /// 获取管线截面形状。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static DuctShape GetSectionShape(this MEPCurve elem)
        {
            return MepSelfRotationUtils.GetConnectorShape(elem);
        }

        /// <summary>
        /// 判定管线是否为圆形截面。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static bool IsRound(this MEPCurve elem)
        {
            elem.AssertNotNullAndValid("elem");

            // Pipes, flex pipes and conduits count as round without their section shape being
            // queried. Cable trays never count as round. Only ducts and flex ducts read the shape.
            if (elem is Pipe || elem is FlexPipe || elem is Conduit)
            {
                return true;
            }

            if (elem is CableTray)
            {
                return false;
            }

            if (elem is Duct || elem is FlexDuct)
            {
                var shape = elem.GetSectionShape();

                return shape == DuctShape.Round;
            }

            // Reached only for an MEPCurve subtype outside the six handled here, so callers such
            // as GetOBB and the swap methods throw for unknown types instead of guessing.
            throw new InvalidOperationException("传入的图元不是一个管线图元");
        }

        #endregion

        #region 获取指定方向的截面宽高

        /// <summary>
        /// 获取指定方向的宽高。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="v1">方向。</param>
        /// <param name="v2">方向。</param>
        /// <param name="st">尺寸类型。</param>
        /// <returns>(result, w, h, p1, p2)。</returns>
        public static Tuple<double, double, double, double, double> GetSectionSize(this MEPCurve elem, XYZ v1, XYZ v2, SizeType st)
        {
            // The section is built once for the size type and then measured along v1 and v2. The
            // returned tuple is whatever ISection.GetSectionSizeOn produces.
            var section = elem.GetSection(st);
            return section.GetSectionSizeOn(v1, v2);
        }

        #endregion

        /// <summary>
        /// 根据传入的方向，获取该方向对应的管线尺寸。
        /// 例如传入Front/Back轴，可以获得沿着管线方向看，管线的宽/高。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="orient">朝向枚举。</param>
        /// <param name="st">尺寸类型。</param>
        /// <returns></returns>
        public static double GetSizeBySelfOrient(this MEPCurve elem, RevitOrient orient, SizeType st)
        {
            return MepCurveUtils.GetSizeBySelfOrient(elem, orient, st);
        }

        /// <summary>
        /// 获取管线的前方方向。
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static XYZ SurveyFront(this MEPCurve elem)
        {
            return MepSelfRotationUtils.SurveyFront(elem);
        }

        /// <summary>
        /// 获取管道SideOrient方向的向量。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="sideOrient">方向枚举。</param>
        /// <returns></returns>
        public static XYZ GetSurveyDirection(this MEPCurve elem, RevitOrient sideOrient)
        {
            return MepSelfRotationUtils.GetSurveyDirection(elem, sideOrient);
        }

        /// <summary>
        /// 判断两个管线的连接处是否是其中一个MEPCurve的宽度。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool IsWidthConnect(this MEPCurve elem, MEPCurve other)
        {
            // The two axes span a plane, and their cross product is its normal. Crossing that
            // normal with this element's axis gives the in-plane direction perpendicular to this
            // element, which is the side the other element meets it from.
            var centerline = elem.GetLine();
            var otherLine = other.GetLine();
            var dir = centerline.Direction.CrossProduct(otherLine.Direction);
            var normal = dir.CrossProduct(centerline.Direction);

            var elemRight = elem.GetSelfDirection(RevitOrient.Right);
            var elemTop = elem.GetSelfDirection(RevitOrient.Top);
            // True when that approach direction is closer to this element's Right axis than to its
            // Top axis. Example: this element along +X with top +Z and the other along +Y give dir
            // = Z and normal = Z × X = +Y. That is 0° from Right (−Y, acute angle) and 90° from
            // Top, so the result is true. Equal angles give false.
            double angle01 = normal.AcuteAngleTo(elemRight);
            double angle02 = normal.AcuteAngleTo(elemTop);
            return angle01 < angle02;
        }

        /// <summary>
        /// 获取MEPCurve自身看的旋转角度。
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public static double GetSelfRotateAngle(this MEPCurve elem)
        {
            var line = elem.GetLine();
            var vector = elem.GetSelfDirection(RevitOrient.Top);

            double angle = 0.0;
            // The angle needs a fixed reference perpendicular to the axis. For a vertical element
            // (axis × Z is zero) Z lies along the axis and cannot be used, so world X becomes the
            // reference.
            if (line.Direction.CrossProduct(XYZ.BasisZ).IsZeroLength())
            {
                // AngleOnPlaneTo measures from the reference to the top vector about the axis,
                // counter-clockwise by the right-hand rule, in the range 0 to 2π.
                angle = XYZ.BasisX.AngleOnPlaneTo(vector, line.Direction);
            }
            else
            {
                // Non-vertical element: the angle is measured from world Z. Example: axis +X with
                // top −Y. Turning Z about X by π/2 gives −Y, so the angle is π/2. A top of +Z
                // gives 0.
                angle = XYZ.BasisZ.AngleOnPlaneTo(vector, line.Direction);
            }

            return angle;
        }

        /// <summary>
        /// 获取管线的截面CurveLoop。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="sizeType">截面尺寸类型。此参数可指定以内壁尺寸还是外壁尺寸还是保温尺寸构造截面外缘。</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static CurveLoop GetSectionLoop(this MEPCurve elem, SizeType sizeType = SizeType.Outside)
        {
            if (elem == null)
            {
                throw new ArgumentNullException(nameof(elem));
            }

            var line = elem.GetLine();
            // GetLine can return null, for example when the element has no straight location line.
            // That is reported as a bad argument rather than passed on as a null loop.
            if (line == null)
            {
                throw new ArgumentException(nameof(elem));
            }

            // The rotation angle turns the section profile about the axis so that it lines up with
            // the element's own top rather than with world axes.
            double angle = elem.GetSelfRotateAngle();
            DuctShape sectionShape = elem.GetSectionShape();
            CurveLoop loop = null;

            switch (sectionShape)
            {
                // Round: radius is half the diameter for the chosen size type, e.g. 0.5 gives
                // 0.25. The loop is centered on line.Origin, which for a bound line is its start
                // point, not the element's midpoint.
                case DuctShape.Round:
                    var diameter = elem.GetDiameter(sizeType);
                    var radius = diameter / 2;
                    loop = CreationUtils.CreateCircleLoop(line.Origin, radius, line.Direction, angle);
                    break;
                // Rect and Oval both need width and height. The variables declared in the Rect
                // case are in scope for the whole switch, so the Oval case reuses them.
                case DuctShape.Rect:
                    var width = elem.GetWidth(sizeType);
                    var height = elem.GetHeight(sizeType);
                    loop = CreationUtils.CreateRectLoop(line.Origin, width, height, line.Direction, angle);
                    break;
                case DuctShape.Oval:
                    width = elem.GetWidth(sizeType);
                    height = elem.GetHeight(sizeType);
                    loop = CreationUtils.CreateOvalLoop(line.Origin, width, height, line.Direction, angle);
                    break;
                default:
                    // Any other shape value from GetSectionShape has no profile builder and
                    // throws.
                    throw new ArgumentOutOfRangeException("sectionShape");
            }

            return loop;
        }

        /// <summary>
        /// 获取管线截面。
        /// </summary>
        /// <param name="mepCurve">管线图元。</param>
        /// <param name="sizeType">尺寸类型。</param>
        /// <returns></returns>
        public static ISection GetSection(this MEPCurve mepCurve, SizeType sizeType)
        {
            return MepCurveSectionUtils.GetSection(mepCurve, sizeType);
        }

        /// <summary>
        /// 获取用于开口的管线截面。
        /// </summary>
        /// <param name="mepCurve">管线图元。</param>
        /// <param name="sizeType">尺寸类型。</param>
        /// <returns></returns>
        public static ISection GetSectionForOpening(this MEPCurve mepCurve, SizeType sizeType)
        {
            return MepCurveSectionUtils.GetSectionForOpening(mepCurve, sizeType);
        }

        /// <summary>
        /// 获取管线的Rectangle形式的截面CurveLoop。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="expand">扩大值。</param>
        /// <param name="sizeType">截面尺寸类型。此参数可指定以内壁尺寸还是外壁尺寸还是保温尺寸构造截面外缘。</param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static CurveLoop GetSectionRegularRect(this MEPCurve elem, double expand = 0, SizeType sizeType = SizeType.Outside)
        {
            // Only elements that pass IsRegularMep get a section; anything else throws
            // ArgumentException with the text "elem". GetOBB returns null for the same case.
            if (!elem.IsRegularMep())
            {
                throw new ArgumentException("elem");
            }

            ISection section = elem.GetSection(sizeType);
            // expand is passed to the section, which grows the rectangular loop by that amount.
            // The default of 0 keeps the bare section.
            CurveLoop loop = section.GetRegularCurveLoop(expand);
            return loop;
        }

        /// <summary>
        /// 以GetSectionRegularRect获取到的截面loop形成实体。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="expand">扩大值。</param>
        /// <param name="sizeType">截面尺寸类型。此参数可指定以内壁尺寸还是外壁尺寸还是保温尺寸构造截面外缘。</param>
        /// <returns></returns>
        public static Solid GetRegularRectSolid(this MEPCurve elem, double expand = 0, SizeType sizeType = SizeType.Outside)
        {
            // The loop from GetSectionRegularRect is swept along the axis direction for the full
            // axis length, starting from wherever the section places the loop. A non-regular
            // element throws inside that call before any geometry is created.
            CurveLoop loop = elem.GetSectionRegularRect(expand, sizeType);
            IList<CurveLoop> loops = new List<CurveLoop> { loop };
            Line axis = elem.GetLine();
            XYZ extrusionDirection = axis.Direction;
            double len = axis.Length;
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(loops, extrusionDirection, len);
            return solid;
        }

        #region IsHorizontal / IsVertical

        /// <summary>
        /// 判断管线图元是否是水平的。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="view">视图。</param>
        /// <returns></returns>
        public static bool IsHorizontal(this MEPCurve elem, View view = null)
        {
            elem.AssertNotNullAndValid("elem");

            // Elements that fail IsRegularMep count as not horizontal and do not throw.
            if (elem.IsRegularMep())
            {
                // A null or deleted view falls back to world Z. With a live view, horizontal means
                // perpendicular to its view direction, that is, lying in the view plane.
                XYZ v = view != null && view.IsValidObject ? view.ViewDirection : XYZ.BasisZ;

                return elem.GetDirectionVector().IsPerpendicularTo(v);
            }

            return false;
        }

        /// <summary>
        /// 判断管线图元是否是直立的。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="view">视图。</param>
        /// <returns></returns>
        public static bool IsVertical(this MEPCurve elem, View view = null)
        {
            elem.AssertNotNullAndValid("elem");

            if (elem.IsRegularMep())
            {
                // Vertical is judged against the same reference. With a live view it means running
                // along the view direction, so in a view looking down Z a vertical riser appears
                // end-on.
                XYZ v = view != null && view.IsValidObject ? view.ViewDirection : XYZ.BasisZ;

                return elem.GetDirectionVector().IsParallelTo(v);
            }

            return false;
        }

        #endregion

        #region GetSelfTransform / GetDirectionVector

        /// <summary>
        /// 获取MEPCurve的方向向量。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static XYZ GetDirectionVector(this MEPCurve elem)
        {
            return MepCurveUtils.GetDirectionVector(elem);
        }

        /// <summary>
        /// 判断两个管线的“中心线”是否平行。
        /// 中心线是指管线的中点添加方向向量的无限线。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="other">另一个管线图元。</param>
        /// <param name="angleToler">角度误差。</param>
        /// <returns></returns>
        public static bool IsCenterParallelTo(this MEPCurve elem, MEPCurve other, double angleToler = Constants.AngleTolerance)
        {
            return MepCurveUtils.IsCenterParallel(elem, other, angleToler);
        }

        /// <summary>
        /// 判断两个管线的“中心线”是否垂直。
        /// 中心线是指管线的中点添加方向向量的无限线。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="other">另一个管线图元。</param>
        /// <param name="angleToler">角度误差。</param>
        /// <returns></returns>
        public static bool IsCenterPerpendicularTo(this MEPCurve elem, MEPCurve other, double angleToler = Constants.AngleTolerance)
        {
            return MepCurveUtils.IsCenterPerpendicular(elem, other, angleToler);
        }

        /// <summary>
        /// 判断两个管线的“中心线”是否共线。
        /// 中心线是指管线的中点添加方向向量的无限线。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public static bool IsCenterCollinearTo(this MEPCurve elem, MEPCurve other)
        {
            return MepCurveUtils.IsCenterCollinear(elem, other);
        }

        /// <summary>
        /// 判断两个管线是否“中心L连接”。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [Obsolete("迁移")]
        public static bool IsCenterL(this MEPCurve elem, MEPCurve other)
        {
            return MepCurveUtils.IsCenterL(elem, other);
        }

        /// <summary>
        /// 判断两个管线是否“中心T连接”。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [Obsolete("迁移")]
        public static bool IsCenterT(this MEPCurve elem, MEPCurve other)
        {
            return MepCurveUtils.IsCenterT(elem, other);
        }

        /// <summary>
        /// 判断两个管线是否“中心十字连接”。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [Obsolete("迁移")]
        public static bool IsCenterCross(this MEPCurve elem, MEPCurve other)
        {
            return MepCurveUtils.IsCenterCross(elem, other);
        }

        #endregion

        #region Mid 取得管线点/管线中点

        /// <summary>
        /// 获取管线的中点。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static XYZ Midpoint(this MEPCurve elem)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");

            // The curve is disposed when the block ends. The sum of the two endpoints is a new
            // XYZ, so the returned point is still usable afterwards.
            using (Curve curve = elem.GetCurve())
            {
                // Average of the two endpoints: (0,0,0) and (10,0,4) give (5,0,2). For a curve
                // that is not straight this is the chord midpoint, not the point halfway along the
                // curve.
                return (curve.GetEndPoint(0) + curve.GetEndPoint(1)) / 2;
            }
        }

        #endregion

        /// <summary>
        /// 获取自身坐标系向量。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static Transform GetSelfTransform(this MEPCurve elem)
        {
            // Non-regular elements throw here, but a regular element without a straight line
            // returns null instead of throwing.
            if (!elem.IsRegularMep())
            {
                throw new ArgumentException("elem");
            }

            Line line = elem.GetLine();
            if (line == null)
            {
                return null;
            }

            XYZ dir = line.Direction;
            XYZ org = line.Origin;

            // The section's X axis starts from GetSectionBasisX for the axis and is turned about
            // the axis by the self rotation angle. Only the rotation's vector part is used, so the
            // rotation center is irrelevant.
            double rotateAngle = elem.GetSelfRotateAngle();
            Transform tR = Transform.CreateRotation(dir, rotateAngle);
            Transform tT = Transform.CreateTranslation(org);
            // The frame is placed at the axis start with Y along the element. X is the rotated
            // section basis, and Z is X × Y, so the three axes form a right-handed frame.
            tT.BasisX = tR.OfVector(dir.GetSectionBasisX()).Normalize();
            tT.BasisY = dir.Normalize();
            tT.BasisZ = tT.BasisX.CrossProduct(tT.BasisY).Normalize();

            return tT;
        }

        /// <summary>
        /// 获取管线MEPCurve的外包围盒。
        /// </summary>
        /// <param name="elem">管线MEPCurve图元。</param>
        /// <param name="sizeType">大小类型。</param>
        /// <param name="expand">扩大值。</param>
        /// <returns></returns>
        public static BoundingBoxXYZ GetOBB(this MEPCurve elem, SizeType sizeType = SizeType.Insulation, double expand = 0)
        {
            // Non-regular elements return null here rather than throwing, unlike GetSelfTransform.
            if (!elem.IsRegularMep())
            {
                return null;
            }

            double width, height;
            if (elem.IsRound())
            {
                // expand is added on both sides of each dimension: a 0.5 diameter with expand 0.1
                // gives 0.7. Round sections use the diameter for both width and height. The
                // default size type is Insulation, so any insulation thickness the helpers report
                // is included.
                width = height = elem.GetDiameter(sizeType) + (expand * 2);
            }
            else
            {
                width = elem.GetWidth(sizeType) + (expand * 2);
                height = elem.GetHeight(sizeType) + (expand * 2);
            }

            double length = elem.GetLength();
            // The box is built in local coordinates and placed in the model by assigning the
            // element's own transform. The box axes therefore follow the element's axis and
            // rotation, not the world axes.
            BoundingBoxXYZ boundingBox = CreationUtils.CreateBoundingBox(width, height, length);
            boundingBox.Transform = elem.GetSelfTransform();

            return boundingBox;
        }

        /// <summary>
        /// 获取外接圆直径。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="sizeType">大小类型。</param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static double GetCircumDiameter(this MEPCurve elem, SizeType sizeType)
        {
            // Circumscribed diameter is the smallest circle enclosing the section. For a rectangle
            // this is the diagonal: width 3 and height 4 give √(9 + 16) = 5.
            switch (elem.GetSectionShape())
            {
                case DuctShape.Round:
                    return elem.GetDiameter(sizeType);
                case DuctShape.Rect:
                    return Math.Sqrt(Math.Pow(elem.GetWidth(sizeType), 2) + Math.Pow(elem.GetHeight(sizeType), 2));
                case DuctShape.Oval:
                    // The larger side is returned for an oval. For example, width 2 and
                    // height 1 give 2.
                    return Math.Max(elem.GetWidth(sizeType), elem.GetHeight(sizeType));
                default:
                    // Any shape other than Round, Rect or Oval throws with no message.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 获取内切圆直径。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="sizeType"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static double GetIncircleDiameter(this MEPCurve elem, SizeType sizeType)
        {
            // Inscribed diameter is the largest circle fitting inside the section. Rectangles and
            // ovals both use the shorter side: 3 by 4 gives 3.
            switch (elem.GetSectionShape())
            {
                case DuctShape.Round:
                    return elem.GetDiameter(sizeType);
                case DuctShape.Rect:
                case DuctShape.Oval:
                    return Math.Min(elem.GetWidth(sizeType), elem.GetHeight(sizeType));
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 获取管线的绝对粗糙度。如果有保温层，则会从保温层加载数据。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="sizeType">尺寸类型，该尺寸类型在有保温的情况下只用作为coeff值决策时的选择。</param>
        /// <param name="diagonal">是否考虑对角线长度，若为true，则最大对角线等于max(w,h)*sqrt(2)。</param>
        /// <returns></returns>
        public static double GetSelfRoughness(this MEPCurve elem, SizeType sizeType, bool diagonal = false)
        {
            return MepCurveUtils.GetSelfRoughness(elem, sizeType, diagonal);
        }

        /// <summary>
        /// 获取管片的绝对粗糙度。
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="st"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static double GetSelfRoughness(this MEPCurve elem, SizeType st, XYZ normal)
        {
            return MepCurveUtils.GetSelfRoughness(elem, st, normal);
        }

        #region SwapWidthHeightAndRotate

        /// <summary>
        /// 交换矩形风管宽度和高度。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <exception cref="ArgumentException">此异常在元素参数是一个null引用时引发。</exception>
        /// <exception cref="NotSupportedException">此异常在元素参数是一个不支持的类型时引发。</exception>
        /// <returns>是否交换成功。</returns>
        public static bool SwapWidthHeightAndRotate(this MEPCurve elem)
        {
            elem.AssertNotNull("elem");

            // Unlike the other validity checks in this class, this one throws
            // NotSupportedException. Round sections return false below instead of throwing.
            if (!elem.IsRegularMep())
            {
                throw new NotSupportedException("elem");
            }

            if (elem.IsRound())
            {
                return false;
            }

            Document doc = elem.Document;

            // The rotation only happens after a real swap. Round sections and equal sides return
            // false with the element unchanged.
            if (elem.SwapWidthHeight())
            {
                // The axis line is read after SwapWidthHeight has regenerated the document, so the
                // rotation uses the current location.
                Line line = elem.GetLine();
                // Quarter turn (π/2 radians) about the element's own axis. A 400 by 200 section
                // swapped to 200 by 400 is turned so that its longer side lies along the direction
                // it had before the swap.
                elem.Location.Rotate(line, 90.0 / 180.0 * Math.PI);
                // Regenerate so that the rotated location and geometry are current for whatever
                // the caller reads next.
                doc.Regenerate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// 交换矩形风管宽度和高度。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <exception cref="ArgumentNullException">elem has null values.</exception>
        /// <exception cref="NotSupportedException">elem has unsupported types.</exception>
        /// <returns>是否交换成功。</returns>
        /// <exception cref="ArgumentException"></exception>
        public static bool SwapWidthHeight(this MEPCurve elem)
        {
            elem.AssertNotNull("elem");

            if (!elem.IsRegularMep())
            {
                throw new NotSupportedException("elem");
            }

            if (elem.IsRound())
            {
                return false;
            }

            Document doc = elem.Document;
            // Nominal sizes are swapped whatever size type callers use elsewhere, so insulation or
            // lining thickness is not moved between the sides here.
            double width = elem.GetWidth(SizeType.Nominal);
            double height = elem.GetHeight(SizeType.Nominal);

            // Equal sides within tolerance mean the swap would change nothing, so it is skipped
            // and false tells callers such as SwapWidthHeightAndRotate not to rotate.
            if (width.AlmostEquals(height))
            {
                return false;
            }

            // Each setter repeats the null, validity and round checks. The old width was saved
            // before the first call, so the second call still gets the original value.
            elem.SetWidth(height);
            elem.SetHeight(width);
            // Regenerate so the new dimensions show up in geometry and parameters read later in
            // the same transaction.
            doc.Regenerate();
            return true;
        }

        #endregion

        #region 相交计算

        /// <summary>
        /// 取得管线图元的低点高点。
        /// </summary>
        /// <param name="elem">电气图元。</param>
        /// <param name="tran">用于比较的Transform。</param>
        /// <returns>按照给出的坐标转换关系，管线务必具有Z值不同的端点。函数输出的XYZ1定义为较低的端点，XYZ2定义为较高的端点。</returns>
        public static Pair<XYZ, XYZ> GetLowerHigherEnd(this MEPCurve elem, Transform tran = null)
        {
            elem.AssertNotNull("elem");
            elem.AssertValidElement("elem");

            using (Curve curve = elem.GetCurve())
            {
                XYZ p1 = curve.GetEndPoint(0);
                XYZ p2 = curve.GetEndPoint(1);

                // With a transform, the Z comparison happens in that coordinate system and the
                // returned points are the transformed ones, not model coordinates.
                if (tran != null)
                {
                    p1 = tran.OfPoint(p1);
                    p2 = tran.OfPoint(p2);
                }

                // Equal Z within tolerance counts as "first is lower", so a horizontal element
                // returns its start point first. Example: start Z = 1 and end Z = 3 give (start,
                // end).
                if (p1.Z.AlmostEquals(p2.Z) || p1.Z.LessThan(p2.Z))
                {
                    return Pair.Create(p1, p2);
                }

                // First endpoint strictly higher, e.g. start Z = 3 and end Z = 1, so the pair is
                // reversed to (end, start).
                if (p1.Z.GreaterThan(p2.Z))
                {
                    return Pair.Create(p2, p1);
                }

                // Reached only when neither comparison holds, for example when a coordinate is
                // NaN.
                throw new InvalidOperationException("GetLowerHigherEnd");
            }
        }

        /// <summary>
        /// 返回给定MEPCurve和Line相交的结果。
        /// </summary>
        /// <param name="elem">大类型MEPCurve。</param>
        /// <param name="line">相交线段。</param>
        /// <returns>返回一个 KeyValuePair 集合。KeyValuePair.Key是交点，KeyValuePair.Value是相交面。</returns>
        public static IEnumerable<KeyValuePair<XYZ, Face>> MepCurveIntersectLine(this MEPCurve elem, Line line)
        {
            return MepCurveUtils.MepCurveIntersectLine(elem, line);
        }

        /// <summary>
        /// 给出某个方向，判断MEP图元的哪两个面是与该方向垂直的。
        /// </summary>
        /// <param name="elem">大类型MEPCurve。</param>
        /// <param name="vector">方向向量。</param>
        /// <param name="hitPnts">两个端面上的碰撞点。</param>
        /// <returns></returns>
        public static IEnumerable<Face> SideFacesByVector(this MEPCurve elem, XYZ vector, out IEnumerable<XYZ> hitPnts)
        {
            return MepSelfRotationUtils.SideFacesByVector(elem, vector, out hitPnts);
        }

        #endregion

        #endregion

        #region 连接器计算

        /// <summary>
        /// 取得管道类型。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <returns></returns>
        public static MEPCurveType GetMepCurveType(this MEPCurve elem)
        {
            return MepCurveUtils.GetMepCurveType(elem);
        }

        /// <summary>
        /// 获取MEPCurve的连接器。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="connType">连接器类型。</param>
        /// <returns></returns>
        public static IList<Connector> GetConnectors(this MEPCurve elem, ConnectorType connType = ConnectorType.Curve | ConnectorType.End | ConnectorType.MasterSurface)
        {
            // The default mask combines Curve, End and MasterSurface connectors. Passing
            // ConnectorType.End alone limits the list to the end connectors, as
            // GetLowerHigherConnector does.
            return ConnectorUtils.GetMepConnectors(elem, connType);
        }

        /// <summary>
        /// 获取MEPCurve已经Used的连接器。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="connType">连接器类型。</param>
        /// <returns></returns>
        public static IList<Connector> GetUsedConnectors(this MEPCurve elem, ConnectorType connType = ConnectorType.Curve | ConnectorType.End | ConnectorType.MasterSurface)
        {
            return ConnectorUtils.GetUsedConnectors(elem, connType);
        }

        /// <summary>
        /// 获取MEPCurve未Used的连接器。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="connType">连接器类型。</param>
        /// <returns></returns>
        public static IList<Connector> GetUnusedConnectors(this MEPCurve elem, ConnectorType connType = ConnectorType.Curve | ConnectorType.End | ConnectorType.MasterSurface)
        {
            return ConnectorUtils.GetUnusedConnectors(elem, connType);
        }

        /// <summary>
        /// 获取指定点处的连接器。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="point">指定点。</param>
        /// <param name="connType">连接器类型。</param>
        /// <param name="tolerance">容差。</param>
        /// <returns></returns>
        public static Connector GetConnectorAt(this MEPCurve elem, XYZ point, ConnectorType connType = ConnectorType.Curve | ConnectorType.End | ConnectorType.MasterSurface, double tolerance = Constants.Epsilon)
        {
            return ConnectorUtils.GetConnectorAt(elem, point, connType, tolerance);
        }

        /// <summary>
        /// 取得距离指定点最近的连接件。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="point">指定点。</param>
        /// <param name="connType">连接器类型。</param>
        /// <returns></returns>
        public static Connector GetConnectorCloseTo(this MEPCurve elem, XYZ point, ConnectorType connType = ConnectorType.Curve | ConnectorType.End | ConnectorType.MasterSurface)
        {
            return ConnectorUtils.GetConnectorCloseTo(elem, point, connType);
        }

        /// <summary>
        /// 取得指定方向上的连接件。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="vector">方向向量。</param>
        /// <param name="connType">连接器类型。</param>
        /// <returns></returns>
        public static Connector GetConnectorByVector(this MEPCurve elem, XYZ vector, ConnectorType connType = ConnectorType.Curve | ConnectorType.End | ConnectorType.MasterSurface)
        {
            return ConnectorUtils.GetConnectorByVector(elem, vector, connType);
        }

        /// <summary>
        /// 获取连接两个平行的MEPCurve的连接器。
        /// </summary>
        /// <param name="elem">管线图元。</param>
        /// <param name="other">另一个管线图元。</param>
        /// <param name="angleTolerance">角度容差。</param>
        /// <returns></returns>
        public static Pair<Connector, Connector> GetParallelConnectorPair(this MEPCurve elem, MEPCurve other, double angleTolerance = Constants.AngleTolerance)
        {
            return ConnectorUtils.GetParallelConnectorPair(elem, other, angleTolerance);
        }

        /// <summary>
        /// 取得管线图元的具有最低点坐标的连接器和最高点坐标的连接器。
        /// </summary>
        /// <param name="elem">电气图元。</param>
        /// <returns>低点高点。</returns>
        public static Pair<Connector, Connector> GetLowerHigherConnector(this MEPCurve elem)
        {
            // Endpoints are compared in model coordinates because no transform is passed. Equal Z
            // heights put the curve's start point first.
            Pair<XYZ, XYZ> ends = elem.GetLowerHigherEnd(); // 取得坐标
            XYZ lowerEnd = ends.First;
            XYZ higherEnd = ends.Second;

            // Only end connectors are considered. Each end is matched to the connector whose
            // origin is nearest to it, so connector order in the list does not decide the result.
            var connectors = elem.GetConnectors(ConnectorType.End);
            // OrderBy is stable, so equal distances keep the list order. With no end connectors
            // both results are null. With a single end connector it is returned as both low and
            // high.
            Connector low = connectors.OrderBy(x => x.Origin.DistanceTo(lowerEnd), DoubleComparer.Default).FirstOrDefault();
            Connector high = connectors.OrderBy(x => x.Origin.DistanceTo(higherEnd), DoubleComparer.Default).FirstOrDefault();

            return Pair.Create(low, high);
        }
        #endregion
    }
}
