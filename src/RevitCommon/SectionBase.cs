/*
 * Holds the placement shared by the duct sections: Center, a NormalDirection that defaults to the
 * Z axis, and a TopDirection that fixes how the section is rolled about its axis. GetRollAngle and
 * SetRollAngle convert between TopDirection and an angle. That angle is measured from the X axis
 * when the normal is vertical, and from GetSectionBasisZ of the normal otherwise. The subclasses
 * read the angle to compute their extents and outlines.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;

namespace RevitCommon
{
    public abstract class SectionBase : ISection, ICloneable
    {
        /// <summary>
        /// 初始化截面, 法线默认沿Z轴.
        /// </summary>
        protected SectionBase()
        {
            // TopDirection gets no default here, so it must be assigned, or set through
            // SetRollAngle, before GetRollAngle or any method that calls it runs.
            NormalDirection = XYZ.BasisZ;
        }

        /// <summary>
        /// 获取或设置截面的类型.
        /// </summary>
        public DuctShape Shape { get; protected set; }

        /// <summary>
        /// 获取或设置截面的中心坐标.
        /// </summary>
        public XYZ Center { get; set; }

        /// <summary>
        /// 获取或设置垂直于截面的单位向量.
        /// </summary>
        public XYZ NormalDirection { get; set; }

        /// <summary>
        /// 确定此截面绕其轴线旋转的角度.
        /// </summary>
        public double GetRollAngle()
        {
            if (NormalDirection.IsVertical(Constants.AngleTolerance))
            {
                // For a vertical normal the angle is measured from the X axis. SetRollAngle uses
                // the same reference, so the two agree.
                return XYZ.BasisX.AngleOnPlaneTo(TopDirection, NormalDirection);
            }
            var v0 = XyzExtensions.GetSectionBasisZ(NormalDirection);
            return v0.AngleOnPlaneTo(TopDirection, NormalDirection);
        }

        /// <summary>
        /// 设置截面以轴线为中心旋转的角度.
        /// </summary>
        public void SetRollAngle(double angle)
        {
            // Rotates the reference direction about NormalDirection by angle to produce
            // TopDirection, so NormalDirection must be set first. Changing the normal afterwards
            // leaves TopDirection unchanged.
            var transform = Transform.CreateRotation(NormalDirection, angle);
            if (NormalDirection.IsVertical(Constants.AngleTolerance))
            {
                TopDirection = transform.OfVector(XYZ.BasisX);
            }
            else
            {
                TopDirection = transform.OfVector(XyzExtensions.GetSectionBasisZ(NormalDirection));
            }
        }

        /// <summary>
        /// 获取或设置向上的单位方向向量.
        /// </summary>
        public XYZ TopDirection { get; set; }

        /// <summary>
        /// 获取此截面的长轴是否与其同心截面的长轴垂直.
        /// </summary>
        public abstract bool IsLongitudinal();

        /// <summary>
        /// 获取截面在绕其轴线旋转以后以水平线为基准的最大水平延伸量.
        /// 此数值用于调整其空间放置位置.
        /// </summary>
        public abstract double GetRegularWidth();

        /// <summary>
        /// 获取截面以水平线为基准的最大竖直延伸量
        /// </summary>
        public abstract double GetRegularHeight();

        /// <summary>
        /// 获取截面的面积大小.
        /// </summary>
        public abstract double GetArea();

        /// <summary>
        /// 获取截面中心线上的, 以两向量构成的面为截面的, 截面尺寸.
        /// </summary>
        /// <param name="vector1">不可为null的指定方向向量1</param>
        /// <param name="vector2">不可为null的指定方向向量2</param>
        public abstract Tuple<double, double, double, double, double> GetSectionSizeOn(XYZ vector1, XYZ vector2);

        /// <summary>
        /// 获得表示截面外形的<see cref="CurveLoop"/>.
        /// </summary>
        public abstract CurveLoop GetCurveLoop();
        /// <summary>
        /// The shown subclasses return an axis-aligned rectangle of their regular extents at roll
        /// 0, grown by expand on each side.
        /// </summary>
        public abstract CurveLoop GetRegularCurveLoop(double expand = 0);

        /// <summary>
        /// 克隆一个具有同样属性的截面。
        /// </summary>
        public abstract object Clone();
    }
}
