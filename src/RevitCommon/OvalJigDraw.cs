/*
 * Draws an oval preview with optional crossing diagonals. The shape is built around the origin
 * from Width and Height, then placed by the inherited transform plus the cursor position.
 * SetBasePoint uses either the unrotated size or, when BaseOnBoundingBox is set, the axis-aligned
 * extents of the shape rotated by Angle. JigDrawBase.OnUpdatePosition calls CreateJig on each
 * cursor move, and each call returns new Revit curve elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 表示椭圆的 <see cref="JigDrawRegularBase"/> 的实现类。
    /// </summary>
    public class OvalJigDraw : RectJigDraw
    {
        /// <summary>
        /// 使用 <see cref="JigDrawRegularBase"/> 创建 <see cref="OvalJigDraw"/>
        /// 类型的新实例。
        /// </summary>
        /// <param name="view">绘图视图。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public OvalJigDraw( View view )
            : base(view)
        {
        }

        #region ReSharper disable InconsistentNaming

        /// <summary>
        /// 获取 <see cref="Height"/> 是否大于 <see cref="Width"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsUpright()
        {
            return Height > Width;
        }

        /// <summary>
        /// 获取较短的边长。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetMinEdgeLength()
        {
            // Returns the smaller of Width and Height; with equal sides Height is returned.
            if(!IsUpright())
            {
                return Height;
            }
            else
            {
                return Width;
            }
        }

        /// <summary>
        /// 获取优化后的边长。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double GetOptimizeEdgeLength()
        {
            // Zero when the sides are equal, so the rotated extents below reduce to the short edge
            // at any angle.
            return Math.Abs(Width - Height);
        }

        #endregion ReSharper restore InconsistentNaming

        /// <summary>
        /// 设置  <see cref="JigDrawBase.BasePoint"/> 的坐标。
        /// </summary>
        /// <param name="rectPosition">描述基点与对象的位置关系。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetBasePoint( RectPosition rectPosition )
        {
            if(!BaseOnBoundingBox)
            {
                // Angle has no effect on the base point in this mode.
                BasePoint = CalculateBasePoint(rectPosition, Width, Height);
            }
            else
            {
                // 1.计算边长差和最短边长。
                double optimizeEdgeLength = GetOptimizeEdgeLength();
                double lineLengthForWidth = 0;
                double lineLengthForHeight = 0;
                double minEdgeLength1OrR2 = GetMinEdgeLength();

                // 2.计算旋转后的偏移量。
                if(IsUpright())
                {
                    // Upright means the long side lies along Y before rotation, so sin feeds the
                    // width extent and cos the height extent.
                    lineLengthForWidth = minEdgeLength1OrR2 + optimizeEdgeLength * Math.Abs(Math.Sin(Angle));
                    lineLengthForHeight = minEdgeLength1OrR2 + optimizeEdgeLength * Math.Abs(Math.Cos(Angle));
                }
                else
                {
                    // Example: Width 4, Height 2, Angle 0 gives extents 2+2·1=4 and 2+2·0=2; at
                    // Angle π/2 they swap to 2 and 4.
                    lineLengthForWidth = minEdgeLength1OrR2 + optimizeEdgeLength * Math.Abs(Math.Cos(Angle));
                    lineLengthForHeight = minEdgeLength1OrR2 + optimizeEdgeLength * Math.Abs(Math.Sin(Angle));
                }

                // The rotated extents take the place of Width and Height in the same base point
                // calculation.
                BasePoint = CalculateBasePoint(rectPosition, lineLengthForWidth, lineLengthForHeight);
            }
        }

        /// <summary>
        /// 创建椭圆环。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<Curve> CreateLines()
        {
            List<Curve> lines = new List<Curve>();

            // 主体线
            CurveLoop ovelCurveLoop = CreationUtils.CreateBasisOvalLoop(Width, Height, XYZ.BasisX, XYZ.BasisY);
            // The oval outline comes first in the list, the diagonals after it.
            lines.AddRange(ovelCurveLoop);

            // 两个对角线
            if( ShowDiagonal )
            {
                double xFromDiagonalLine;
                double yFromDiagonalLine;
                // The diagonals span half the side difference along the long axis and half the
                // short side across it. Example: Width 6, Height 2 gives x 2 and y 1, so the lines
                // run (-2,1)→(2,-1) and (2,1)→(-2,-1).
                if( Width > Height )
                {
                    xFromDiagonalLine = (Width - Height) / 2;
                    yFromDiagonalLine = Height / 2;
                }
                else
                {
                    // With equal sides y is zero, so both diagonals lie on the X axis, one
                    // reversed.
                    xFromDiagonalLine = Width / 2;
                    yFromDiagonalLine = (Height - Width) / 2;
                }
                Line line1 = Line.CreateBound(new XYZ(-xFromDiagonalLine, yFromDiagonalLine, 0), new XYZ(xFromDiagonalLine, -yFromDiagonalLine, 0));
                Line line2 = Line.CreateBound(new XYZ(+xFromDiagonalLine, yFromDiagonalLine, 0), new XYZ(-xFromDiagonalLine, -yFromDiagonalLine, 0));
                lines.Add(line1);
                lines.Add(line2);
            }

            return lines;
        }

        /// <summary>
        /// 创建描述椭圆的曲线元素。
        /// </summary>
        /// <param name="position">移动到的坐标。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IList<CurveElement> CreateJig( XYZ position )
        {
            // Curves are rebuilt from the current Width, Height and ShowDiagonal on every call.
            IList<Curve> curves = CreateLines();
            Transform transform = CreateTransform();
            // Adding the cursor position to the origin moves the whole shape to the cursor without
            // changing the basis.
            transform.Origin += position;

            List<Curve> newCurves = curves.Select(a => a.CreateTransformed(transform)).ToList();
            // Each curve becomes a model or detail curve through CreateCurveElem; the caller
            // stores these elements and deletes them on the next move or stop.
            return newCurves.Select(CreateCurveElem).ToList();
        }

        /// <summary>
        /// 创建 <see cref="OvalJigDraw"/> 类型的新实例。
        /// </summary>
        /// <param name="view">绘图视图。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OvalJigDraw Create( View view )
        {
            return new OvalJigDraw(view);
        }
    }
}
