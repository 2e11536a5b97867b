/*
 * Models a bounded rectangle in 3D by a center, a unit X direction, a unit normal and full edge
 * lengths, deriving the Y and Z axes from those on every read. Feature points, corners, the
 * supporting plane and the axis line come straight from this frame. Containment and the
 * ExpandToContain overloads map input into the local frame from GetTransform and compare local X
 * and Y against half sizes. Expanding grows a size by how far the input passes a side and shifts
 * Center by half that amount, keeping the opposite side fixed. ApplyTransform and the expand
 * methods mutate the instance; Clone goes through the validating constructor.
 */
using System;
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using Debug = System.Diagnostics.Debug;
using Common;

namespace RevitCommon
{
    /// <summary>
    ///  在欧氏三维空间中表示一个矩形。
    /// </summary>
    public class Rectangle3D : ICloneable
    {
        /// <summary>
        /// 假定矩形有一个面积，以由Center和BasisX构成的线为X轴，
        /// 以由Center和BasisY组成的线为Y轴，Z轴或Normal为法线
        /// 构成坐标系统。
        /// </summary>
        /// <param name="center"></param>
        /// <param name="dirX"></param>
        /// <param name="normalDir"></param>
        /// <param name="sizeX"></param>
        /// <param name="sizeY"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle3D(XYZ center, XYZ dirX, XYZ normalDir, double sizeX, double sizeY)
        {
            #region 参数检测

            center.AssertNotNull("center");
            dirX.AssertNotNull("dirX");
            normalDir.AssertNotNull("normalDir");
            if (dirX.IsZeroLength() || normalDir.IsZeroLength())
            {
                throw new ArgumentException("dirX 和 normalDir 不能为零向量。");
            }
            // SizeX and SizeY are full edge lengths; feature points and containment use half of
            // each.
            if (!sizeX.GreaterThan(0) || !sizeY.GreaterThan(0))
            {
                throw new ArgumentOutOfRangeException("sizeX 和 sizeY 尺寸不是正数。");
            }
            // Perpendicularity keeps BasisX, BasisY and Normal mutually orthogonal, which
            // GetTransform and the local-coordinate checks rely on.
            if (!dirX.IsPerpendicularTo(normalDir))
            {
                throw new ArgumentException("dirX 和 normalDir 不垂直。");
            }

            #endregion --参数检测
            Center = center;
            //单位化了
            BasisX = dirX.Normalize();
            Normal = normalDir.Normalize();
            //考虑尺寸
            SizeX = sizeX * BasisX.GetLength();
            SizeY = sizeY * BasisY.GetLength();
        }

        /// <summary>
        /// 中心点
        /// </summary>
        public XYZ Center
        {
            // Center is moved in place by the ExpandToContain overloads and by ApplyTransform.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// 法线
        /// </summary>
        public XYZ Normal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// X轴
        /// </summary>
        public XYZ BasisX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Y轴
        /// </summary>
        public XYZ BasisY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Recomputed on every read from BasisX and Normal, so it follows ApplyTransform.
                // With BasisX (1,0,0) and Normal (0,0,1), it is (0,-1,0).
                return BasisX.CrossProduct(Normal);
            }
        }

        /// <summary>
        /// Z轴
        /// </summary>
        public XYZ BasisZ
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Negating Normal makes BasisX × BasisY equal BasisZ, a right-handed frame for
                // GetTransform; in the example above, (1,0,0) × (0,-1,0) = (0,0,-1).
                return -Normal.Normalize();
            }
        }

        /// <summary>
        /// X维度描述
        /// </summary>
        public double SizeX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Y维度描述
        /// </summary>
        public double SizeY
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// 获得对角线的长度。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDiagonalLength()
        {
            // A 3 by 4 rectangle gives 5.
            return Math.Sqrt(SizeX * SizeX + SizeY * SizeY);
        }

        /// <summary>
        /// 获取指定类型的位置坐标。
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ GetFeaturePoint(RectPosition position)
        {
            switch (position)
            {
                case RectPosition.Center:
                    return Center;
                case RectPosition.MinX:
                    // Offsets are half sizes along the unit bases. Center (0,0,0), BasisX (1,0,0),
                    // Normal (0,0,1), SizeX 4 and SizeY 2 give MaxX (2,0,0), and MaxX_MaxY
                    // (2,-1,0) because BasisY is (0,-1,0).
                    return (Center - BasisX * SizeX / 2.0);
                case RectPosition.MaxX:
                    return (Center + BasisX * SizeX / 2.0);
                case RectPosition.MinY:
                    return (Center - BasisY * SizeY / 2.0);
                case RectPosition.MaxY:
                    return (Center + BasisY * SizeY / 2.0);
                case RectPosition.MinX_MinY:
                    return (Center - BasisX * SizeX / 2 - BasisY * SizeY / 2);
                case RectPosition.MinX_MaxY:
                    return (Center - BasisX * SizeX / 2 + BasisY * SizeY / 2);
                case RectPosition.MaxX_MinY:
                    return (Center + BasisX * SizeX / 2 - BasisY * SizeY / 2);
                case RectPosition.MaxX_MaxY:
                    return (Center + BasisX * SizeX / 2 + BasisY * SizeY / 2);
                default:
                    throw new ArgumentException("position");
            }
        }

        /// <summary>
        /// 获得矩形的4个角的坐标，依次为右上角，左上角，左下角，右下角。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XYZ[] GetCornerPoints()
        {
            // Consecutive entries share an edge, so the four points go once around the rectangle;
            // ExpandToContain(Rectangle3D) walks them.
            return new[]
            {
                GetFeaturePoint(RectPosition.MaxX_MaxY),
                GetFeaturePoint(RectPosition.MinX_MaxY),
                GetFeaturePoint(RectPosition.MinX_MinY),
                GetFeaturePoint(RectPosition.MaxX_MinY),
            };
        }

        
        /// <summary>
        /// Builds the local frame with origin Center. The bases are orthonormal, so Inverse maps a
        /// world point to coordinates along BasisX, BasisY and BasisZ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Transform GetTransform()
        {
            var trs = Transform.Identity;
            trs.Origin = Center;
            trs.BasisX = BasisX;
            trs.BasisY = BasisY;
            trs.BasisZ = BasisZ;
            return trs;
        }

        /// <summary>
        /// 返回一个值。该值指示指定的点是否在矩形区域内。
        /// 如果矩形包含该点则为 true；否则为 false。
        /// </summary>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(XYZ point, double tolerance=Constants.Epsilon)
        {
            point.AssertNotNull("point");
            // Only local X and Y are tested, so a point off the plane counts when its projection
            // falls inside. With SizeX 4 and SizeY 2, local (1.9, 0.8, 7) is contained and (2.5,
            // 0, 0) is not.
            var relativeCord = GetTransform().Inverse.OfPoint(point);
            return (Math.Abs(relativeCord.X)
                .LessOrEqual(SizeX / 2, tolerance))
                && (Math.Abs(relativeCord.Y).LessOrEqual(SizeY / 2,tolerance));
        }

        /// <summary>
        /// 通过矩形本身的定位属性创建平面。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Plane GetPlane()
        {
            // BasisX × BasisY works out to BasisZ, the opposite of Normal.
            return PlaneRevit.CreateByOriginAndBasis(Center, BasisX, BasisY);
        }

        /// <summary>
        /// 获得矩形中心点的投影线。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Line GetCenterLine()
        {
            // Unbound line through Center along Normal, perpendicular to the rectangle.
            return Line.CreateUnbound(Center, Normal);
        }

        /// <summary>
        /// 扩展矩形来包含指定点。
        /// </summary>
        /// <param name="point"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExpandToContain(XYZ point)
        {
            point.AssertNotNull("point");

            //求解相对于当前坐标系的坐标。
            var trs = GetTransform();

            //转换到矩形的局部坐标系
            var relativeCord = trs.Inverse.OfPoint(point);

            //判断有指定点是否在矩型内部。
            double deltaX = 0;//坐标偏移量
            var halfSizeX = SizeX / 2;
            double deltaY = 0;
            // Grows by the overshoot and moves the center by half of it, so the opposite side
            // stays where it was. SizeX 4 and local x 5 give off 3, SizeX 7 and deltaX 1.5, and
            // the new X range is −2 to 5.
            if (relativeCord.X > halfSizeX)
            {
                double off = relativeCord.X - halfSizeX;
                SizeX = SizeX + off;
                deltaX = off / 2;
            }
            else if (relativeCord.X < -halfSizeX)
            {
                // Mirror case for the negative side: deltaX is negative, moving the center toward
                // the point.
                var off = -halfSizeX - relativeCord.X;
                SizeX = SizeX + off;
                deltaX = -off / 2;
            }

            var halfSizeY = SizeY / 2;
            // Y is handled the same way with its own half size; a point already inside leaves both
            // deltas at 0 and the center unchanged.
            if (relativeCord.Y > halfSizeY)
            {
                var off = relativeCord.Y - halfSizeY;
                SizeY = SizeY + off;
                deltaY = off / 2;
            }
            else if (relativeCord.Y < -halfSizeY)
            {
                var off = -halfSizeY - relativeCord.Y;
                SizeY = SizeY + off;
                deltaY = -off / 2;
            }
            //转换后新中心点位置
            var localCenter = new XYZ(deltaX, deltaY, 0);
            // The shift is given in local coordinates with z 0, and trs still holds the old frame,
            // so the new center stays in the rectangle's plane and any local Z of the point is
            // ignored.
            Center = trs.OfPoint(localCenter);
        }

        /// <summary>
        /// 扩展矩形来包含指定的矩形。
        /// </summary>
        /// <param name="rect"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExpandToContain(Rectangle3D rect)
        {
            rect.AssertNotNull("rect");
            foreach (var p in rect.GetCornerPoints())
            {
                // Each call recomputes the frame from the updated Center, so the corners are added
                // one after another, and corners off this plane contribute only their in-plane
                // coordinates.
                ExpandToContain(p);
            }
        }


        /// <summary>
        /// 扩展矩形来包含指定的圆。圆的法向量必须是当前矩形的法向量的平行，否则扩展会出现错误。
        /// 假设矩形足够大可以将圆完全包裹起来。
        /// </summary>
        /// <param name="circle"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExpandToContain(Circle3D circle)
        {
            circle.AssertNotNull("circle");
            //先判平行性
            if(!this.Normal.IsParallelTo(circle.Normal))
            {
                // The ±Radius extents used below are the circle's exact reach along BasisX and
                // BasisY only when it lies parallel to the rectangle, so other circles are
                // rejected.
                throw new ArgumentException("圆必须与当前面平行。");
            }

            //转换到当前矩形坐标下求解。
            var trs = GetTransform();
            var center = trs.Inverse.OfPoint(circle.Center);
            //判断有指定点是否在矩型内部。
            double deltaX = 0;//坐标偏移量
            double deltaY = 0;
            //求圆轮廓的4个边上的点的坐标。
            var maxX = center.X + circle.Radius;
            var halftSizeX = SizeX / 2;
            if (maxX > halftSizeX)
            {
                var off = maxX - halftSizeX;
                SizeX = SizeX + off;
                deltaX = off / 2;
            }
            var minX = center.X -circle.Radius;
            if (minX < -halftSizeX)
            {
                var off = -halftSizeX - minX;
                SizeX = SizeX + off;
                deltaX = -off / 2;
            }

            var maxY = center.Y + circle.Radius;
            var halfSizeY = SizeY / 2;
            // Each side works like the point case, using the circle's extreme local coordinate.
            // SizeY 2, circle local center y 0.5 and Radius 1 give maxY 1.5, off 0.5, SizeY 2.5
            // and deltaY 0.25, so Y now spans −1 to 1.5, while minY −0.5 needs no change.
            if (maxY > halfSizeY)
            {
                var off = maxY - halfSizeY;
                SizeY = SizeY + off;
                deltaY = off / 2;
            }
            var minY = center.Y - circle.Radius;
            if (minY < -halfSizeY)
            {
                var off = -halfSizeY - minY;
                SizeY = SizeY + off;
                deltaY = -off / 2;
            }
            var localCenter = new XYZ(deltaX, deltaY, 0);
            // As in the point overload, the local shift maps through the old frame, keeping the
            // new center in the plane.
            Center = trs.OfPoint(localCenter);
        }

        /// <summary>
        /// 应用变换矩阵，变换矩形的位置。
        /// </summary>
        /// <param name="transform"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ApplyTransform(Transform transform)
        {
            transform.AssertNotNull("transform");
            // Only BasisX, Normal and Center are stored, so BasisY and BasisZ derive from them and
            // follow automatically; SizeX and SizeY are left unchanged.
            this.BasisX = transform.OfVector(BasisX);
            this.Normal = transform.OfVector(Normal);
            this.Center = transform.OfPoint(Center);
        }

        #region ICloneable Members


        /// <summary>
        /// 复制一个新实例。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// 复制一个新实例。
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle3D Clone()
        {          
            // Goes through the constructor, so the copy is validated and its bases are normalized
            // again.
            return new Rectangle3D(this.Center,this.BasisX,this.Normal,this.SizeX,this.SizeY);
        }

        #endregion -- ICloneable Members
    }   
}
