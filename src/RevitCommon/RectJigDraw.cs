/*
 * Builds the curve elements of a rectangle that follows a given position in a view, optionally
 * with its two diagonals. SetBasePoint picks which point of the shape is pinned to that position,
 * either on the rectangle itself or on the axis-aligned box around it after rotation by Angle.
 * CreateTransform must agree with that choice, so BaseOnBoundingBox and Angle should be set before
 * SetBasePoint and left unchanged until CreateJig runs. CreateJig draws the shape in local
 * coordinates around the origin, maps it through the composed transform and converts each curve
 * with CreateCurveElem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public class RectJigDraw : JigDrawRegularBase
    {
        private double width;
        private double height;
        private bool baseOnBoundingBox;

        public RectJigDraw(View view) : base(view) { }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }


        /// <summary>
        /// When true, SetBasePoint measures the base point on the axis-aligned box enclosing the
        /// rotated rectangle, and CreateTransform rotates before moving that point to the origin.
        /// </summary>
        public bool BaseOnBoundingBox
        {
            get { return baseOnBoundingBox; }
            set { baseOnBoundingBox = value; }
        }


        /// <summary>
        /// Corner-to-corner length, used as the span between opposite corners when computing the
        /// rotated extents; width 4 and height 2 give about 4.472.
        /// </summary>
        private double GetRectDiagonal()
        {
            return Math.Sqrt(Width * Width + Height * Height);
        }

        /// <summary>
        /// Returns the anchor's offset from the center, taking the rectangle as centered on the
        /// origin, as the diagonals in CreateRectangle are; width 4, height 2 and MaxX_MinY give
        /// (2, -1, 0). Any other enum value throws NotSupportedException.
        /// </summary>
        protected static XYZ CalculateBasePoint(RectPosition rectPosition, double width, double height)
        {
            var halfWidth = width / 2;
            var halfHeight = height / 2;

            switch (rectPosition)
            {
                case RectPosition.Center:
                    return new XYZ(0, 0, 0);
                case RectPosition.MinX:
                    return new XYZ(-halfWidth, 0, 0);
                case RectPosition.MaxX:
                    return new XYZ(halfWidth, 0, 0);
                case RectPosition.MinY:
                    return new XYZ(0, -halfHeight, 0);
                case RectPosition.MaxY:
                    return new XYZ(0, halfHeight, 0);
                case RectPosition.MinX_MinY:
                    return new XYZ(-halfWidth, -halfHeight, 0);
                case RectPosition.MinX_MaxY:
                    return new XYZ(-halfWidth, halfHeight, 0);
                case RectPosition.MaxX_MinY:
                    return new XYZ(halfWidth, -halfHeight, 0);
                case RectPosition.MaxX_MaxY:
                    return new XYZ(halfWidth, halfHeight, 0);
                default:
                    throw new NotSupportedException("不支持的基点位置类型。");
            }
        }

        public override void SetBasePoint(RectPosition rectPosition)
        {
            if (!BaseOnBoundingBox)
            {
                BasePoint = CalculateBasePoint(rectPosition, Width, Height);
            }
            else
            {
                // Opposite corners lie at Angle plus and minus atan2(Height, Width) from the
                // center, so the box width is the larger horizontal span of the two diagonals and
                // the height the larger vertical span; width 4, height 2 and Angle 0 give 4 by 2,
                // while Angle π/2 gives 2 by 4.
                var rectDiagonal = GetRectDiagonal();
                var angle1 = Math.Atan2(Height, Width);

                var x1 = rectDiagonal * Math.Abs(Math.Cos(Angle + angle1));
                var x2 = rectDiagonal * Math.Abs(Math.Cos(Angle - angle1));
                var newWidth = Math.Max(x1, x2);

                var y1 = rectDiagonal * Math.Abs(Math.Sin(Angle + angle1));
                var y2 = rectDiagonal * Math.Abs(Math.Sin(Angle - angle1));
                var newHeight = Math.Max(y1, y2);

                BasePoint = CalculateBasePoint(rectPosition, newWidth, newHeight);
            }
        }


        protected override Transform CreateTransform()
        {
            Transform baseViewTransform = GetViewTransform();

            // Revit applies the right-hand factor of a product first, so both chains below apply
            // the offset and then the view transform last.
            Transform rotateTfInverse = Transform.CreateRotation(XYZ.BasisZ, Angle);

            Transform translateBp = Transform.CreateTranslation(-BasePoint);

            var offsetTf = Transform.CreateTranslation(-Offset);

            // Rectangle mode moves the base point to the origin and then rotates about it, so the
            // anchor stays on the rectangle's own edge or corner.
            if (!BaseOnBoundingBox)
            {
                return baseViewTransform * offsetTf * rotateTfInverse * translateBp;
            }

            // Bounding-box mode rotates about the center first and then shifts by the base point
            // measured on the rotated box, so the anchor stays on the upright enclosing box.
            return baseViewTransform * offsetTf * translateBp * rotateTfInverse;
        }

        /// <summary>
        /// 创建矩形。
        /// </summary>
        private IList<Curve> CreateRectangle()
        {
            //创建矩形线。
            List<Curve> curves = new List<Curve>();

            var rectLoop = CreationUtils.CreateBasisRectLoop(Width, Height, XYZ.BasisX, XYZ.BasisY);

            curves.AddRange(rectLoop);

            //创建矩形对角线。
            if (ShowDiagonal)
            {
                // Each diagonal runs corner to corner through the origin, for example from (-2, 1)
                // to (2, -1) for width 4 and height 2.
                var halfWidth = Width / 2;
                var halfHeight = Height / 2;

                Line line1 = Line.CreateBound(new XYZ(-halfWidth, halfHeight, 0), new XYZ(halfWidth, -halfHeight, 0));
                Line line2 = Line.CreateBound(new XYZ(halfWidth, halfHeight, 0), new XYZ(-halfWidth, -halfHeight, 0));

                curves.Add(line1);
                curves.Add(line2);
            }

            return curves;
        }


        /// <inheritdoc/>
        public override IList<CurveElement> CreateJig(XYZ position)
        {
            var curves = CreateRectangle();

            var transform = CreateTransform();

            // Adding the difference to Origin translates after the whole composed transform, so
            // every curve is moved by position minus the point computed from XYZ.Zero and the view
            // plane.
            XYZ pointInView = XyzPointUtils.PointProjectOnPlane(XYZ.Zero, View.Origin, View.ViewDirection);

            transform.Origin += (position - pointInView);

            List<Curve> transformedCurve = curves.Select(p => p.CreateTransformed(transform)).ToList();

            // One curve element per transformed curve, in the order the curves were built.
            var curveElems = transformedCurve.Select(CreateCurveElem).ToList();

            return curveElems;
        }


        /// <summary>
        /// Static factory, equivalent to calling the constructor with the same view.
        /// </summary>
        public static RectJigDraw Create(View view)
        {
            return new RectJigDraw(view);
        }
    }
}
