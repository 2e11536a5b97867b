/*
 * Shared base for colliders whose width-by-height cross-section is swept along the base line. The
 * constructor validates the section sizes and the horizontal axis. Both diameters are derived from
 * width and height. The oriented box is built once from the line and axis, then cached in the base
 * class's Obb.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    public abstract class ObbColliderBase : ColliderBase
    {
        private readonly double _width;

        private readonly double _height;

        private readonly XYZ _basisX;

        /// <summary>
        /// 初始化 <see cref="ObbColliderBase"/> 类的新实例，所提供的线将成为碰撞器的基线。
        /// </summary>
        /// <param name="line">碰撞器的基线。</param>
        /// <param name="width">截面宽度。</param>
        /// <param name="height">截面高度。</param>
        /// <param name="basisX">截面在三维模型中水平向的单位轴。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ObbColliderBase(Line line, double width, double height, XYZ basisX)
            : base(line)
        {
            // Width and height must be positive beyond Epsilon, and basisX must be a unit vector
            // perpendicular to the line, so that it and the line direction can serve as box axes.
            if (!width.IsPositive(Constants.Epsilon))
            {
                throw new ArgumentOutOfRangeException(nameof(width));
            }
            if (!height.IsPositive(Constants.Epsilon))
            {
                throw new ArgumentOutOfRangeException(nameof(height));
            }
            if (!basisX.GetLength().AlmostEquals(1, Constants.Epsilon))
            {
                throw new ArgumentOutOfRangeException(nameof(basisX));
            }
            if (!basisX.IsPerpendicularTo(line.Direction, Constants.AngleTolerance))
            {
                throw new ArgumentException(nameof(basisX));
            }
            _width = width;
            _height = height;
            _basisX = basisX;
        }

        /// <summary>
        /// 获取截面宽度。
        /// </summary>
        public double Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _width; }
        }

        /// <summary>
        /// 获取截面高度。
        /// </summary>
        public double Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _height; }
        }

        /// <summary>
        /// 获取截面在三维模型中水平向的单位轴。
        /// </summary>
        public XYZ BasisX
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _basisX; }
        }

        /// <summary>
        /// 获取碰撞器的外径。
        /// </summary>
        /// <returns>碰撞器的外径。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override double GetCircumdiameter()
        {
            // The circumscribed diameter is the section's diagonal: a 3 by 4 section gives sqrt(9
            // + 16) = 5.
            return Math.Sqrt(this.Width * this.Width + this.Height * this.Height);
        }

        /// <summary>
        /// 获取碰撞器的内径。
        /// </summary>
        /// <returns>碰撞器的内径。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override double GetIndiameter()
        {
            // The inscribed diameter is the smaller side, which is 3 for the same section.
            return Math.Min(this.Width, this.Height);
        }

        /// <summary>
        /// 获取碰撞器的有向包围盒。
        /// </summary>
        /// <returns>碰撞器的有向包围盒。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override BoundingBoxXYZ GetOBB()
        {
            // Only the first call builds the box; later calls, including GetSolid in subclasses
            // that use it, get the same object.
            if (this.Obb != null)
            {
                return this.Obb;
            }
            var length = this.BaseLine.Length;
            this.Obb = CreationUtils.CreateBoundingBox(this.Width, this.Height, length);
            // The box frame has its origin at the base line's origin, X along the section's
            // horizontal axis and Y along the line. Z is X crossed with the line direction, which
            // makes Z perpendicular to both.
            var transform = Transform.CreateTranslation(this.BaseLine.Origin);
            transform.BasisX = this.BasisX;
            transform.BasisY = this.BaseLine.Direction;
            transform.BasisZ = this.BasisX.CrossProduct(this.BaseLine.Direction);
            this.Obb.Transform = transform;

            return this.Obb;
        }
    }
}
