/*
 * Models a rectangular duct cross-section by Width and Height in its own plane, placed and rolled
 * through SectionBase. The regular extents come from the rectangle's diagonals turned by the roll
 * angle. The outlines are built by CreationUtils from either the rolled rectangle or its
 * axis-aligned bounding box. GetSectionSizeOn applies the same corner rule to the in-plane angles
 * of two cutting directions, then stretches the spans by how those directions tilt against the
 * section normal.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 定义平面中的矩形风管截面
    /// 试图用Length和Width描述矩形風管的參數, 只存储在XY平面中的参数. 其他属性则由此而来.
    /// 默认的截面坐标系为全局坐标系.
    /// </summary>
    public class RectSection : SectionBase
    {
        /// <summary>
        /// 初始化截面类型
        /// </summary>
        public RectSection()
        {
            Width = double.NaN;
            Height = double.NaN;
            Shape = DuctShape.Rect;
        }

        public RectSection(double width, double height)
        {
            // Unlike the oval and round sections, this constructor stores the sizes without any
            // range check.
            Width = double.NaN;
            Height = double.NaN;
            Shape = DuctShape.Rect;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Copies shape and placement as well as the sizes, so the result of Clone matches the
        /// original.
        /// </summary>
        protected RectSection(RectSection other)
        {
            Width = double.NaN;
            Height = double.NaN;
            Shape = other.Shape;
            Center = other.Center;
            NormalDirection = other.NormalDirection;
            TopDirection = other.TopDirection;
            Width = other.Width;
            Height = other.Height;
        }

        /// <summary>
        /// 获取此截面在XY平面中的水平跨距
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 获取此截面在XY平面中的垂直跨距
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 此截面的长轴是否与同心截面的高度平行?
        /// 若当且仅当Height大于Width时为真.
        /// </summary>
        public override bool IsLongitudinal()
        {
            return Height > Width;
        }

        /// <summary>
        /// 获取此截面的对角线距离.
        /// </summary>
        public double GetDiagonal()
        {
            // For 800 by 400 this is √(640,000 + 160,000), about 894.4.
            return Math.Sqrt(Width*Width + Height*Height);
        }

        /// <summary>
        /// 获取此截面的以水平为基准的最大水平跨度
        /// </summary>
        public override double GetRegularWidth()
        {
            // The two diagonals sit at ±theta from the section's own width axis. After rolling by
            // tr, each reaches the diagonal times |cos(tr ± theta)| horizontally, and the larger
            // reach is the bounding width. For 800 by 400, theta is about 0.4636 rad: roll 0 gives
            // 894.4 × 0.894 = 800, and a quarter turn gives 894.4 × sin theta, about 400.
            var theta = Math.Atan2(Height, Width);
            var diagonal = GetDiagonal();
            var tr = GetRollAngle();
            var w1 = diagonal*Math.Cos(tr + theta);
            var w2 = diagonal*Math.Cos(tr - theta);
            return Math.Max(Math.Abs(w1), Math.Abs(w2));
        }

        /// <summary>
        /// 获取此截面的以水平为基准的最大垂直跨度
        /// </summary>
        public override double GetRegularHeight()
        {
            // Uses the same rule with sine: 800 by 400 at roll 0 gives 894.4 × sin(0.4636), about
            // 400.
            var theta = Math.Atan2(Height, Width);
            var diagonal = GetDiagonal();
            var tr = GetRollAngle();
            var w1 = diagonal*Math.Sin(tr + theta);
            var w2 = diagonal*Math.Sin(tr - theta);
            return Math.Max(Math.Abs(w1), Math.Abs(w2));
        }

        /// <summary>
        /// 获取此截面的空间面积.
        /// </summary>
        public override double GetArea()
        {
            return Width*Height;
        }

        /// <summary>
        /// 获取此截面中心线上的, 以两向量构成的面为截面的, 截面尺寸.
        /// </summary>
        /// <param name="vector1">截向量1</param>
        /// <param name="vector2">截向量2</param>
        /// <returns>截面在此两截向量张成的平面上的正投影的四周长度线段.</returns>
        public override Tuple<double, double, double, double, double> GetSectionSizeOn(XYZ vector1, XYZ vector2)
        {
            if (vector1 == null)
            {
                throw new ArgumentNullException("vector1");
            }

            if (vector2 == null)
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.IsParallelTo(vector2, Constants.AngleTolerance))
            {
                throw new ArgumentException("两向量不能共线。");
            }

            // 理论矩形边界垂直风管, 需要计算出截面到望天边界的距离
            var pn = vector1.CrossProduct(vector2);
            if (pn.IsPerpendicularTo(NormalDirection, Constants.AngleTolerance))
            {
                throw new ArgumentException("截向量构成的面不能与截面垂直。");
            }

            var parallelNormal = vector1.CrossProduct(vector2);
            var v0 = parallelNormal.CrossProduct(vector1);
            var v1 = (-parallelNormal).CrossProduct(vector2);
            var ups = TopDirection;
            var i1 = ups.AngleOnPlaneTo(v0, NormalDirection);
            var j1 = ups.AngleOnPlaneTo(v1, NormalDirection);
            // Here da is the full diagonal, not a straight length as in the oval. el and t repeat
            // the regular width and height rule with i1 as the roll angle; em and tm do the same
            // with j1.
            var da = GetDiagonal();
            var theta = Math.Atan2(Height, Width);
            var el1 = da*Math.Abs(Math.Cos(i1 + theta));
            var el2 = da*Math.Abs(Math.Cos(i1 - theta));
            var el = Math.Max(el1, el2);
            var t1 = da*Math.Abs(Math.Sin(i1 + theta));
            var t2 = da*Math.Abs(Math.Sin(i1 - theta));
            var t = Math.Max(t1, t2);
            var el3 = da*Math.Abs(Math.Cos(j1 + theta));
            var el4 = da*Math.Abs(Math.Cos(j1 - theta));
            var em = Math.Max(el3, el4);
            var t3 = da*Math.Abs(Math.Sin(j1 + theta));
            var t4 = da*Math.Abs(Math.Sin(j1 - theta));
            var tm = Math.Max(t3, t4);

            // 第二步, 把截面在垂直于截向量的平面上的截面錐度换算到截面本身上
            var i0 = NormalDirection.AngleOnPlaneTo(vector1, v0.Normalize());
            var j0 = NormalDirection.AngleOnPlaneTo(v0, vector1.Normalize());
            var a = NormalDirection.AngleOnPlaneTo(vector2, v1.Normalize());
            var b = NormalDirection.AngleOnPlaneTo(v1, vector2.Normalize());
            var l1 = el/Math.Abs(Math.Sin(i0));
            var w1 = t/Math.Abs(Math.Sin(j0));
            var l2 = em/Math.Abs(Math.Sin(a));
            var w2 = tm/Math.Abs(Math.Sin(b));
            // 求截面在特定截面上的投影.
            var ydir = XyzExtensions.GetSectionBasisZ(NormalDirection);
            var xdir = NormalDirection.CrossProduct(ydir);
            var flatA = xdir.RotateTo(ydir, theta);
            var flatB = xdir.RotateTo(ydir, -theta);

            var elA = flatA.AngleTo(parallelNormal);
            var elB = flatB.AngleTo(parallelNormal);
            var ell = Math.Min(Math.Abs(Math.Sin(elA)), Math.Abs(Math.Sin(elB)));
            var height = da/ell;

            return Tuple.Create(l1, w1, l2, w2, height);
        }

        /// <summary>
        /// 获得表示截面外形的<see cref="CurveLoop"/>.
        /// </summary>
        public override CurveLoop GetCurveLoop()
        {
            var rot = GetRollAngle();
            return CreationUtils.CreateRectLoop(Center, Width, Height, NormalDirection, rot);
        }

        /// <summary>
        /// Builds the bounding rectangle at roll 0 with expand added on each side, so its size is
        /// regular width + 2 × expand by regular height + 2 × expand.
        /// </summary>
        public override CurveLoop GetRegularCurveLoop(double expand = 0)
        {
            var regw = GetRegularWidth();
            var regh = GetRegularHeight();
            return CreationUtils.CreateRectLoop(Center, regw + expand*2, regh + expand*2, NormalDirection, 0);
        }

        /// <summary>
        /// 克隆一个具有同样属性的截面。
        /// </summary>
        public override object Clone()
        {
            return new RectSection(this);
        }
    }
}
