/*
 * Builds the curve elements of a circle that follows a given position in a view, with an optional
 * cross of two 45-degree lines and two axis lines. SetBasePoint derives the anchor from Diameter,
 * so Diameter should be set before it is called. CreateJig maps the circle through a transform
 * that moves the anchor to the origin, rotates by Angle and applies the offset and view
 * transforms. It then places the cross with a transform that has no net rotation but shares the
 * circle's final origin, so the cross stays centered on the circle and aligned with the view axes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    /// 跟随鼠标的圆形。
    /// </summary>
    public class RoundJigDraw : JigDrawRegularBase
    {
        private double diameter;

        /// <summary>
        /// 初始化<see cref="RoundJigDraw"/>类的新实例。
        /// </summary>
        /// <param name="view">视图。</param>
        public RoundJigDraw(View view) : base(view) { }

        /// <summary>
        /// 圆形的直径。
        /// </summary>
        public double Diameter
        {
            get { return diameter; }
            set { diameter = value; }
        }

        /// <summary>
        /// Anchors are taken on the square enclosing the circle, so the corner options lie off the
        /// circle; Diameter 10 with MaxX_MinY gives (5, -5, 0). Any other enum value throws
        /// NotSupportedException.
        /// </summary>
        public override void SetBasePoint(RectPosition rectPosition)
        {
            var radius = Diameter / 2;

            XYZ basePoint;

            switch (rectPosition)
            {
                case RectPosition.Center:
                    basePoint = new XYZ(0, 0, 0);
                    break;
                case RectPosition.MinX:
                    basePoint = new XYZ(-radius, 0, 0);
                    break;
                case RectPosition.MaxX:
                    basePoint = new XYZ(radius, 0, 0);
                    break;
                case RectPosition.MinY:
                    basePoint = new XYZ(0, -radius, 0);
                    break;
                case RectPosition.MaxY:
                    basePoint = new XYZ(0, radius, 0);
                    break;
                case RectPosition.MinX_MinY:
                    basePoint = new XYZ(-radius, -radius, 0);
                    break;
                case RectPosition.MinX_MaxY:
                    basePoint = new XYZ(-radius, radius, 0);
                    break;
                case RectPosition.MaxX_MinY:
                    basePoint = new XYZ(radius, -radius, 0);
                    break;
                case RectPosition.MaxX_MaxY:
                    basePoint = new XYZ(radius, radius, 0);
                    break;
                default:
                    throw new NotSupportedException("不支持的基点位置类型。");
            }

            this.BasePoint = basePoint;
        }

        /// <inheritdoc/>
        protected override Transform CreateTransform()
        {
            // Applied right to left: the base point moves to the origin, the circle rotates about
            // it, then the offset and view transforms follow; the rotation swings the center
            // around the anchor whenever BasePoint is not the center.
            Transform translateBp = Transform.CreateTranslation(-BasePoint);

            Transform rotateTf = Transform.CreateRotation(XYZ.BasisZ, Angle);

            Transform offsetTf = Transform.CreateTranslation(-Offset);

            Transform baseViewTransform = GetViewTransform();

            return baseViewTransform * offsetTf * rotateTf * translateBp;
        }

        /// <summary>
        /// The rotation by -Angle about BasePoint undoes rotateTf: a point x ends at x minus
        /// BasePoint rotated by -Angle, which is a pure translation, so the result keeps only the
        /// view transform's orientation. CreateJig then overwrites its Origin.
        /// </summary>
        protected Transform CreateTransformWithoutRotate()
        {
            Transform translateBp = Transform.CreateTranslation(-BasePoint);

            Transform rotateTf = Transform.CreateRotation(XYZ.BasisZ, Angle);

            Transform rotateInverse = Transform.CreateRotationAtPoint(XYZ.BasisZ, -Angle, BasePoint);

            Transform offsetTf = Transform.CreateTranslation(-Offset);

            Transform baseViewTransform = GetViewTransform();

            return baseViewTransform * offsetTf * rotateInverse * rotateTf * translateBp;
        }

        /// <summary>
        /// 创建圆形。
        /// </summary>
        protected virtual IList<Curve> CreateRound()
        {
            //创建圆形。
            List<Curve> curves = new List<Curve>();

            CurveLoop roundLoop = CreationUtils.CreateBasisCircleLoop(Diameter / 2, XYZ.BasisX, XYZ.BasisY);

            curves.AddRange(roundLoop);

            return curves;
        }

        /// <summary>
        /// 创建圆形的十字符号。
        /// </summary>
        protected virtual IList<Curve> CreateDiagonal()
        {
            List<Curve> curves = new List<Curve>();

            // Sin of 45 degrees places the diagonal ends on the circle: Diameter 2 gives radius 1
            // and ends at about (±0.707, ±0.707).
            var minX = Diameter / 2 * Math.Sin(Math.PI / 4);

            //45度斜线。
            Line line1 = Line.CreateBound(new XYZ(-minX, minX, 0), new XYZ(minX, -minX, 0));
            Line line2 = Line.CreateBound(new XYZ(minX, minX, 0), new XYZ(-minX, -minX, 0));

            curves.Add(line1);
            curves.Add(line2);

            // The axis lines span ±Diameter, twice the radius, so they reach one radius beyond the
            // circle on each side.
            Line line3 = Line.CreateBound(new XYZ(-Diameter, 0, 0), new XYZ(Diameter, 0, 0));
            Line line4 = Line.CreateBound(new XYZ(0, Diameter, 0), new XYZ(0, -Diameter, 0));

            curves.Add(line3);
            curves.Add(line4);

            return curves;
        }


        /// <inheritdoc/>
        public override IList<CurveElement> CreateJig(XYZ position)
        {
            var round = CreateRound();

            var tranform = CreateTransform();

            XYZ pointInView = XyzPointUtils.PointProjectOnPlane(XYZ.Zero, View.Origin, View.ViewDirection);

            // Adding to Origin shifts after the full transform, so the circle is moved by position
            // minus the point computed from XYZ.Zero and the view plane.
            tranform.Origin += (position - pointInView);

            List<Curve> transformedCrcle = round.Select(p => p.CreateTransformed(tranform)).ToList();

            List<CurveElement> curevElems = transformedCrcle.Select(CreateCurveElem).ToList();

            //创建圆形的十字符号。
            if (this.ShowDiagonal)
            {
                var diagonal = CreateDiagonal();
                // Copying the circle's Origin replaces the translation of transform2 and keeps
                // only its orientation, so the cross is centered where the circle's center landed
                // and does not turn with Angle.
                var transform2 = CreateTransformWithoutRotate();

                transform2.Origin = tranform.Origin;

                List<Curve> transformedLines = diagonal.Select(p => p.CreateTransformed(transform2)).ToList();

                List<CurveElement> curveEles2 = transformedLines.Select(CreateCurveElem).ToList();

                curevElems.AddRange(curveEles2);
            }

            return curevElems;
        }

        /// <summary>
        /// Static factory, equivalent to calling the constructor with the same view.
        /// </summary>
        public static RoundJigDraw Create(View view)
        {
            return new RoundJigDraw(view);
        }
    }
}
