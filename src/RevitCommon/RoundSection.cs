/*
 * Models a circular duct cross-section by its diameter alone, so no extent depends on the roll
 * angle. Placement matters only for where the outline sits and for GetSectionSizeOn. That method
 * follows the same steps as the rectangular and oval versions, but the diameter stands in for
 * every in-plane extent. The height comes from the angle between the cutting plane and the
 * section.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;
using static System.Math;

namespace RevitCommon
{
    /// <summary>
    /// 定义平面中的圆风管截面.
    /// </summary>
    public class RoundSection : SectionBase
    {
        /// <summary>
        /// 初始化截面类型.
        /// </summary>
        public RoundSection()
        {
            // Diameter stays NaN until set, so the area and extents of a section built this way
            // are NaN.
            Diameter = double.NaN;
            Shape = DuctShape.Round;
        }

        /// <summary>
        /// 以指定的直径初始化截面.
        /// </summary>
        /// <param name="diameter">此截面的直径.</param>
        public RoundSection(double diameter)
        {
            Diameter = double.NaN;
            if (!diameter.IsPositive())
            {
                throw new ArgumentOutOfRangeException("diameter", diameter.ToString(), "实例化RoundSection时传入无效的直径");
            }

            Shape = DuctShape.Round;
            Diameter = diameter;
        }

        protected RoundSection(RoundSection other)
        {
            Diameter = double.NaN;
            Shape = other.Shape;
            Center = other.Center;
            NormalDirection = other.NormalDirection;
            TopDirection = other.TopDirection;
            Diameter = other.Diameter;
        }

        /// <summary>
        /// 获取此截面的半径.
        /// </summary>
        public double Radius
        {
            get { return Diameter/2.0; }
        }

        /// <summary>
        /// 获取此截面的直径.
        /// </summary>
        public double Diameter { get; set; }
        
        /// <summary>
        /// 圆形风管的截面没有长轴方向, 一定返回false.
        /// </summary>
        public override bool IsLongitudinal()
        {
            return false;
        }
        
        /// <summary>
        /// 获取圆形管道的水平跨距.
        /// </summary>
        public override double GetRegularWidth()
        {
            // Rolling a circle changes nothing, so both regular extents are simply the diameter.
            return Diameter;
        }

        /// <summary>
        /// 获取圆形管道的垂直跨距.
        /// </summary>
        public override double GetRegularHeight()
        {
            return Diameter;
        }

        /// <summary>
        /// 获取圆形管截面的面积.
        /// </summary>
        public override double GetArea()
        {
            return PI*Diameter*Diameter/4.0;
        }

        /// <summary>
        /// 获取截面经过指定方向(垂直于两向量)的投影后的长轴长度.
        /// </summary>
        /// <param name="vector1">不可为null的指定方向向量1</param>
        /// <param name="vector2">不可为null的指定方向向量2</param>
        public override Tuple<double, double, double, double, double> GetSectionSizeOn(XYZ vector1, XYZ vector2)
        {
            vector1.AssertNotNull("vector1");
            vector2.AssertNotNull("vector2");

            // 产生两个方向向量的必要条件:
            // 1. 向量不共线
            // 2. 向量确定的平面与管道截面不垂直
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

            // d0 and d1 lie in the cutting plane, d0 perpendicular to vector1 and d1 perpendicular
            // to vector2. They serve as the axes for measuring how each vector and each d tilts
            // from the normal.
            var d0 = vector1.CrossProduct(vector2).CrossProduct(vector1);
            var d1 = vector2.CrossProduct(vector1).CrossProduct(vector2);
            var ag0 = NormalDirection.AngleOnPlaneTo(vector1, d0.Normalize());
            var ag1 = NormalDirection.AngleOnPlaneTo(vector2, d1.Normalize());
            var ag2 = NormalDirection.AngleOnPlaneTo(d0, vector1.Normalize());
            var ag3 = NormalDirection.AngleOnPlaneTo(d1, vector2.Normalize());
            // A circle spans its diameter in every in-plane direction, so only the tilt stretches
            // it. A direction lying in the section plane gives sin 1 and the plain diameter.
            var l1 = Diameter/Abs(Sin(ag0));
            var w1 = Diameter/Abs(Sin(ag2));
            var l2 = Diameter/Abs(Sin(ag1));
            var w2 = Diameter/Abs(Sin(ag3));
            // e is the acute angle between the cutting-plane normal and the section normal. For
            // diameter 400, e = 0 gives 400, and e = 60° gives 400 / 0.5 = 800. The perpendicular
            // check above keeps e short of 90° within tolerance.
            var e = pn.AcuteAngleTo(NormalDirection);
            var h = Diameter/Cos(e);
            return Tuple.Create(l1, w1, l2, w2, h);
        }

        /// <summary>
        /// 获得表示截面外形的<see cref="CurveLoop"/>.
        /// </summary>
        public override CurveLoop GetCurveLoop()
        {
            return CreationUtils.CreateCircleLoop(Center, Radius, NormalDirection, 0);
        }

        public override CurveLoop GetRegularCurveLoop(double expand = 0)
        {
            // Builds a square of side Diameter + 2 × expand; diameter 400 with expand 50 gives 500
            // by 500.
            return CreationUtils.CreateRectLoop(Center, Diameter + expand*2, Diameter + expand*2, NormalDirection, 0);
        }

        /// <summary>
        /// 克隆一个具有同样属性的截面。
        /// </summary>
        public override object Clone()
        {
            return new RoundSection(this);
        }
    }
}
