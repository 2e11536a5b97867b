/*
 * Models a flat-oval duct cross-section by its Width and Height in the section's own plane. The
 * shorter of the two sizes is the diameter of the round ends, and their difference is the straight
 * length between them. The placement inherited from SectionBase (Center, NormalDirection,
 * TopDirection) gives a roll angle. GetRegularWidth, GetRegularHeight and the curve loops use that
 * roll angle to produce axis-aligned extents and outlines. GetSectionSizeOn combines the same
 * diameter and straight length with the angles of two cutting directions to size the cut made by
 * their plane.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 定义平面中的扁圆风管截面
    /// 试图用Length和Width描述扁圆風管的參數, 只存储在XY平面中的参数. 其他属性则由此而来.
    /// 默认的截面坐标系为全局坐标系.
    /// </summary>
    public class OvalSection : SectionBase
    {
        /// <summary>
        /// 初始化截面类型
        /// </summary>
        public OvalSection()
        {
            // Both sizes stay NaN until they are set, so any size derived from a section built
            // this way comes out NaN.
            Width = double.NaN;
            Height = double.NaN;
            Shape = DuctShape.Oval;
        }

        public OvalSection(double width, double height)
        {
            Width = double.NaN;
            Height = double.NaN;
            // The width is checked before the height, so when both are invalid the exception names
            // width.
            if (!width.IsPositive()) {
                throw new ArgumentOutOfRangeException("width");
            }

            if (!height.IsPositive()) {
                throw new ArgumentOutOfRangeException("height");
            }

            Shape = DuctShape.Oval;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Copies the shape and placement as well as the sizes, so a clone matches the original in
        /// every property.
        /// </summary>
        protected OvalSection(OvalSection other)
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
        /// 获取此截面在XY平面中的水平跨距(按长轴方向)
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// 获取此截面在XY平面中的垂直跨距(按短轴方向)
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// 此截面的长轴是否与同心截面的高度平行?
        /// 若当且仅当Height大于Width时为真.
        /// </summary>
        public override bool IsLongitudinal()
        {
            // Equal sizes count as not longitudinal. Diameter then returns Height, which equals
            // Width, and the straight length is zero, so the section is a plain circle.
            return Height > Width;
        }

        /// <summary>
        /// 获取此截面的短轴距离(直径).
        /// </summary>
        public double Diameter
        {
            // This is always the shorter side: 800 by 400 gives 400, and 400 by 800 (longitudinal)
            // also gives 400.
            get { return IsLongitudinal() ? Width : Height; }
        }

        /// <summary>
        /// 获取此截面的半径
        /// </summary>
        public double GetRadius()
        {
            return Diameter / 2.0;
        }

        /// <summary>
        /// 获取此截面的直边长度(长轴与短轴之差).
        /// </summary>
        public double GetFlatLen()
        {
            // Abs keeps this non-negative whichever side is longer; 800 by 400 gives 400.
            return Math.Abs(Width - Height);
        }

        /// <summary>
        /// 获取此截面的以水平为基准的最大水平跨度
        /// </summary>
        public override double GetRegularWidth()
        {
            var rollAngle = GetRollAngle();
            // The round ends add the diameter in every direction, and the flat part adds its
            // length times |cos roll|, or |sin roll| when the section is longitudinal. For 800 by
            // 400 at roll 0 this gives 400 + 400 = 800.
            var factor = IsLongitudinal() ? Math.Abs(Math.Sin(rollAngle)) : Math.Abs(Math.Cos(rollAngle));
            return Diameter + GetFlatLen()*factor;
        }

        /// <summary>
        /// 获取此截面的以水平为基准的最大垂直跨度
        /// </summary>
        public override double GetRegularHeight()
        {
            // Mirrors GetRegularWidth with sine and cosine swapped. For 800 by 400, roll 0 gives
            // 400 + 400 × 0 = 400, and a quarter turn gives 400 + 400 = 800.
            var rollAngle = GetRollAngle();
            var factor = IsLongitudinal() ? Math.Abs(Math.Cos(rollAngle)) : Math.Abs(Math.Sin(rollAngle));
            return Diameter + GetFlatLen() * factor;
        }

        /// <summary>
        /// 获取此截面的空间面积.
        /// </summary>
        public override double GetArea()
        {
            // The two half-round ends together make one full circle, plus the rectangle between
            // them. For 800 by 400 this is π × 400² / 4 + 400 × 400, about 125,664 + 160,000 =
            // 285,664.
            return
                Math.PI*Diameter*Diameter/4.0 +
                Diameter*GetFlatLen();
        }

        /// <summary>
        /// 获取此截面中心线上的, 以两向量构成的面为截面的, 截面尺寸.
        /// </summary>
        /// <param name="vector1">截向量1</param>
        /// <param name="vector2">截向量2</param>
        /// <returns>截面在此两截向量张成的平面上的正投影的四周长度线段.</returns>
        public override Tuple<double, double, double, double, double> GetSectionSizeOn(XYZ vector1, XYZ vector2)
        {
            if (vector1 == null) {
                throw new ArgumentNullException("vector1");
            }

            if (vector2 == null) {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.IsParallelTo(vector2, Constants.AngleTolerance)) {
                throw new ArgumentException("两向量不能共线。");
            }

            // 理论矩形边界垂直风管, 需要计算出截面到望天边界的距离
            var pn = vector1.CrossProduct(vector2);
            if (pn.IsPerpendicularTo(NormalDirection, Constants.AngleTolerance)) {
                throw new ArgumentException("截向量构成的面不能与截面垂直。");
            }

            // v0 and v1 lie in the cutting plane, v0 perpendicular to vector1 and v1 perpendicular
            // to vector2. i1 and j1 measure them from TopDirection around the section normal, so
            // they play the part of a roll angle below.
            var parallelNormal = vector1.CrossProduct(vector2);
            var v0 = parallelNormal.CrossProduct(vector1);
            var v1 = (-parallelNormal).CrossProduct(vector2);
            var ups = TopDirection;
            var i1 = ups.AngleOnPlaneTo(v0, NormalDirection);
            var j1 = ups.AngleOnPlaneTo(v1, NormalDirection);
            var da = GetFlatLen();

            var el1 = 0.0;
            var t1 = 0.0;
            var el2 = 0.0;
            var t2 = 0.0;
            // el1 and t1 apply the GetRegularWidth and GetRegularHeight rules with i1 in place of
            // the roll angle; el2 and t2 do the same with j1.
            if (IsLongitudinal())
            {
                el1 = Diameter + da*Math.Abs(Math.Sin(i1));
                t1 = Diameter + da*Math.Abs(Math.Cos(i1));
                el2 = Diameter + da*Math.Abs(Math.Sin(j1));
                t2 = Diameter + da*Math.Abs(Math.Cos(j1));
            }
            else
            {
                el1 = Diameter + da*Math.Abs(Math.Cos(i1));
                t1 = Diameter + da*Math.Abs(Math.Sin(i1));
                el2 = Diameter + da*Math.Abs(Math.Cos(j1));
                t2 = Diameter + da*Math.Abs(Math.Sin(j1));
            }
            // 第二步, 把截面在垂直于截向量的平面上的截面錐度换算到截面本身上
            var i0 = NormalDirection.AngleOnPlaneTo(vector1, v0.Normalize());
            var j0 = NormalDirection.AngleOnPlaneTo(v0, vector1.Normalize());
            var a = NormalDirection.AngleOnPlaneTo(vector2, v1.Normalize());
            var b = NormalDirection.AngleOnPlaneTo(v1, vector2.Normalize());
            var l1 = el1/Math.Abs(Math.Sin(i0));
            var w1 = t1/Math.Abs(Math.Sin(j0));
            var l2 = el2/Math.Abs(Math.Sin(a));
            var w2 = t2/Math.Abs(Math.Sin(b));

            // 求截面在特定截面上的投影.
            var d = Math.Sqrt(Width*Width + Height*Height);
            var theta = Math.Atan2(Height, Width);
            var ydir = XyzExtensions.GetSectionBasisZ(NormalDirection);
            var xdir = NormalDirection.CrossProduct(ydir);
            var flatA = xdir.RotateTo(ydir, theta);
            var flatB = xdir.RotateTo(ydir, -theta);

            var elA = flatA.AngleTo(parallelNormal);
            var elB = flatB.AngleTo(parallelNormal);
            // Taking the smaller |sin| of the two diagonal angles to parallelNormal yields the
            // larger of the two possible heights d / |sin|.
            var ell = Math.Min(Math.Abs(Math.Sin(elA)), Math.Abs(Math.Sin(elB)));
            var height = d/ell;

            return Tuple.Create(l1, w1, l2, w2, height);
        }

        /// <summary>
        /// 获得表示截面外形的<see cref="CurveLoop"/>.
        /// </summary>
        public override CurveLoop GetCurveLoop()
        {
            var rot = GetRollAngle();
            return CreationUtils.CreateOvalLoop(Center, Width, Height, NormalDirection, rot);
        }

        /// <summary>
        /// Gives an axis-aligned rectangle of the regular extents at roll 0, grown by expand on
        /// every side. 800 by 400 at roll 0 with expand 50 gives 900 by 500.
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
            return new OvalSection(this);
        }
    }
}
