/*
 * Stores a circle as a center, a direction vector and a positive radius, and answers geometric
 * questions by mapping points into a local frame. GetTransform builds that frame from Center and
 * the three basis properties derived from Normal, and Contains and both ExpandToContain overloads
 * all invert it. Center and Radius change only through ExpandToContain and ApplyTransform, which
 * mutate the instance in place; Clone goes back through the constructor, so its checks run again.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    ///     表示 3D 圆的描述。
    /// </summary>
    public class Circle3D : ICloneable
    {
        /// <param name="center">圆心。</param>
        /// <param name="normal">向量。但它并不是圆嵌套的平面法向量。</param>
        /// <param name="radius">半径。</param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="center" /> 是 <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///     <paramref name="normal" /> 是零向量。
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     <paramref name="radius" /> 非正。
        /// </exception>
        public Circle3D(XYZ center, XYZ normal, double radius)
        {
            center.AssertNotNull("center");
            normal.AssertNotZeroVector("normal");

            // A zero or negative radius is rejected here, so every instance starts with Radius
            // above zero, and the expanding methods only ever add to it.
            if (!radius.IsPositive())
            {
                throw new ArgumentOutOfRangeException("radius");
            }

            Center = center;
            Normal = normal;
            Radius = radius;
        }

        /// <summary>
        ///     获取圆心。
        /// </summary>
        public XYZ Center { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        ///     获取向量。但它并不是圆所嵌套的平面的法向量。
        /// </summary>
        public XYZ Normal { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        ///     获取半径。
        /// </summary>
        public double Radius { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        /// <summary>
        ///     获取圆的直径。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDiameter()
        {
            // For example, a radius of 2.5 gives a diameter of 5.
            return Radius * 2;
        }

        /// <summary>
        ///     获取圆所在平面的 X 轴方向，绝对正交于 <see cref="Circle3D.Normal" />。
        /// </summary>
        public XYZ BasisX => Normal.GetSectionBasisX();

        /// <summary>
        ///     获取圆所在平面的 Z 轴方向，绝对正交于 <see cref="Circle3D.Normal" />。
        /// </summary>
        public XYZ BasisY => Normal.GetSectionBasisZ();

        /// <summary>
        ///     获取圆所在平面的 Z轴方向，与 <see cref="Circle3D.Normal" /> 反向。
        /// </summary>
        public XYZ BasisZ => -Normal.Normalize();

        /// <summary>
        ///     获取局部坐标系到世界坐标系下的坐标转换。是线性转换。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Transform GetTransform()
        {
            // Origin is Center and the axes come from BasisX, BasisY and BasisZ, so
            // Inverse.OfPoint turns a world point into coordinates relative to the circle, with
            // the third coordinate measured along BasisZ.
            var trf = Transform.Identity;
            trf.Origin = Center;
            trf.BasisX = BasisX;
            trf.BasisY = BasisY;
            trf.BasisZ = BasisZ;

            return trf;
        }

        /// <summary>
        ///     判断点是否在圆内，包括边上和内部。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(XYZ point, double tolerance = Constants.Epsilon)
        {
            point.AssertNotNull("point");

            // The local vector keeps its component along BasisZ, so a point off the plane has that
            // offset counted against the radius as well.
            XYZ inLocal = GetTransform().Inverse.OfPoint(point);

            return inLocal.GetLength().LessOrEqual(Radius, tolerance);
        }

        /// <summary>
        ///     获取圆所在的平面。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Plane GetPlane()
        {
            // The plane is built from the same origin and in-plane axes that GetTransform uses.
            return PlaneRevit.CreateByOriginAndBasis(Center, BasisX, BasisY);
        }

        /// <summary>
        ///     获取圆心所在的，以 <see cref="Circle3D.Normal" /> 为方向的直线。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line GetCenterLine()
        {
            // The line is unbounded and passes through Center along Normal as given, not along
            // BasisZ.
            return Line.CreateUnbound(Center, Normal);
        }

        /// <summary>
        ///     扩大以包含给定点。在保持圆心不变的情况下，同时扩大半径。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExpandToContain(XYZ point)
        {
            point.AssertNotNull("point");

            Transform trf = GetTransform();

            XYZ inLocal = trf.Inverse.OfPoint(point);
            // Dropping the local Z projects the point onto the circle's plane, so its height above
            // or below the plane never causes growth.
            inLocal = new XYZ(inLocal.X, inLocal.Y, 0.0);
            double length = inLocal.GetLength();
            // A projected point already within the radius leaves the circle unchanged.
            if (length.LessOrEqual(Radius))
            {
                return;
            }

            // 计算：扩大的量。
            double expandingValue = (length - Radius) / 2;

            // 半径自动扩大。
            Radius += expandingValue;

            // 平移圆心。
            XYZ localTranslation = inLocal.Normalize() * expandingValue;
            // The grown circle must reach both the old far edge and the new point, so it grows by
            // half the gap and the center moves the same amount toward the point. Example: radius
            // 2, point 6 away in the plane: expansion 2, radius 4, center moves 2 toward it, so
            // the circle spans from -2 to 6 along that line.
            Center = trf.OfPoint(localTranslation);
        }

        /// <param name="circle">要包含的圆。</param>
        /// <exception cref="ArgumentNullException"><paramref name="circle" /> 是 <c>null</c>.</exception>
        /// <exception cref="ArgumentException"><paramref name="circle" /> 与当前面不平行。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExpandToContain(Circle3D circle)
        {
            circle.AssertNotNull("circle");

            // Only circles whose Normal is parallel to this one are accepted, so both lie in
            // parallel planes and the in-plane projection below is meaningful.
            if (!Normal.IsParallelTo(circle.Normal))
            {
                throw new ArgumentException("圆必须与当前面平行。");
            }

            Transform trf = GetTransform();

            XYZ inLocal = trf.Inverse.OfPoint(circle.Center);
            inLocal = new XYZ(inLocal.X, inLocal.Y, 0.0);
            // Distance to the other center plus its radius is the farthest reach of the other
            // circle in that direction. Example: radius 3, other center at local (4,0), radius 1:
            // length 5.
            double length = inLocal.GetLength() + circle.Radius;
            if (length.LessOrEqual(Radius))
            {
                return;
            }

            // 计算：扩大的量。
            double expandingValue = (length - Radius) / 2;

            // 半径自动扩大。
            Radius += expandingValue;

            // 平移圆心。
            XYZ localTranslation = inLocal.Normalize() * expandingValue;
            // Continuing the example: expansion (5-3)/2 = 1, radius becomes 4 and the center moves
            // to local (1,0), so the circle spans -3 to 5 and covers both circles.
            Center = trf.OfPoint(localTranslation);
        }

        /// <summary>
        ///     应用该转换使得圆发生形变。
        /// </summary>
        /// <param name="transform">坐标转换。</param>
        /// <exception cref="ArgumentNullException"><paramref name="transform" /> 是 <c>null</c>.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransform(Transform transform)
        {
            transform.AssertNotNull("transform");

            // OfVector leaves out the translation part of the transform, so Normal only rotates or
            // scales while Center is fully moved; Radius is not scaled even if the transform
            // scales.
            Normal = transform.OfVector(Normal);
            Center = transform.OfPoint(Center);

            // Radius保持不变。
        }

        /// <summary>
        ///     实现 <see cref="ICloneable" /> 接口。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object ICloneable.Clone()
        {
            // The explicit interface member forwards to the typed Clone.
            return Clone();
        }

        /// <summary>
        ///     返回该实例的克隆。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Circle3D Clone()
        {
            // Going through the constructor means the copy's arguments are validated again.
            return new Circle3D(Center, Normal, Radius);
        }
    }
}
