/*
 * Builds Revit geometry: closed planar curve loops (polygon, rectangle, circle, slot-shaped oval)
 * and solids (sphere, cone, box, cylinder). The loop builders first make a shape centred on the
 * origin in the plane of two perpendicular axes. The placement methods build that shape in the X–Z
 * plane and pass it to TransformLoop, which moves it to a centre point and turns its plane to face
 * a given normal. Solids are made by revolving, extruding or sweeping such profiles with
 * GeometryCreationUtilities. The class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public static class CreationUtils
    {
        /// <summary>
        /// Joins the points in order with straight segments, then closes the loop with a last
        /// segment from the final point back to the first, so the first point must not be repeated
        /// at the end; fewer than three points throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateLoop(params XYZ[] points)
        {
            int num = points.Length;
            if (num < 3)
            {
                throw new ArgumentException("points");
            }

            var curveLoop = new CurveLoop();
            for (int i = 0; i < num - 1; i++)
            {
                curveLoop.Append(Line.CreateBound(points[i], points[i + 1]));
            }

            curveLoop.Append(Line.CreateBound(points[num - 1], points[0]));
            return curveLoop;
        }

        /// <summary>
        /// Centres a width by height rectangle on the origin, with width along axis1 and height
        /// along axis2; both axes are normalized first, so only their directions matter. For width
        /// 4 and height 2 the corners are (2,1), (-2,1), (-2,-1), (2,-1) in axis coordinates,
        /// visited in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateBasisRectLoop(double width, double height, XYZ axis1, XYZ axis2)
        {
            axis1.AssertNotNull("axis1");
            axis2.AssertNotNull("axis2");
            if (!axis1.IsPerpendicularTo(axis2))
            {
                throw new ArgumentException("两轴向不垂直。");
            }

            var center1 = axis1.Normalize() * width / 2;
            var center2 = axis2.Normalize() * height / 2;
            var pt1 = center1 + center2;
            var pt2 = -center1 + center2;
            var pt3 = -center1 - center2;
            var pt4 = center1 - center2;
            return CreateLoop(pt1, pt2, pt3, pt4);
        }

        /// <summary>
        /// Builds a full circle of the given radius around the origin from four quarter arcs, each
        /// starting at the angle where the previous one ends, so the loop runs continuously from
        /// angle 0 round to 2π.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateBasisCircleLoop(double radius, XYZ axis1, XYZ axis2)
        {
            axis1.AssertNotNull("axis1");
            axis2.AssertNotNull("axis2");
            if (!axis1.IsPerpendicularTo(axis2))
            {
                throw new ArgumentException("两轴向不垂直。");
            }

            var halfPi = Math.PI / 2;
            var center = XYZ.Zero;
            var arc1 = Arc.Create(center, radius, 0, halfPi, axis1, axis2);
            var arc2 = Arc.Create(center, radius, halfPi, Math.PI, axis1, axis2);
            var arc3 = Arc.Create(center, radius, Math.PI, Math.PI * 1.5, axis1, axis2);
            var arc4 = Arc.Create(center, radius, Math.PI * 1.5, Math.PI * 2, axis1, axis2);

            var loop = new CurveLoop();
            loop.Append(arc1);
            loop.Append(arc2);
            loop.Append(arc3);
            loop.Append(arc4);
            return loop;
        }

        /// <summary>
        /// Builds a slot shape: two half circles whose diameter is the shorter side, joined by two
        /// straight edges along the longer side; sides equal within Constants.Epsilon fall back to
        /// a circle of diameter width.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateBasisOvalLoop(double width, double height, XYZ axis1, XYZ axis2)
        {
            axis1.AssertNotNull("axis1");
            axis2.AssertNotNull("axis2");
            if (!axis1.IsPerpendicularTo(axis2))
            {
                throw new ArgumentException("两轴向不垂直。");
            }

            int state = width.Compare(height, Constants.Epsilon);
            //等于0是圆
            if (state == 0)
            {
                return CreateBasisCircleLoop(width / 2, axis1, axis2);
            }

            var halfPi = Math.PI / 2;
            var loop = new CurveLoop();
            //width长
            if (state == 1)
            {
                // With unit axes, width 10 and height 4 give d12 = 3 and r2 = 2, so the arc
                // centres sit at ±3 on axis1 and the straight edges run from (3,2) to (-3,2) and
                // from (-3,-2) to (3,-2).
                double d12 = (width - height) / 2;
                double r2 = height / 2;

                XYZ center1 = axis1 * d12;
                XYZ center2 = -axis1 * d12;

                XYZ centerOnV = axis1.Normalize() * d12;
                XYZ centerOnH = axis2.Normalize() * r2;
                XYZ pt1 = centerOnV + centerOnH;
                XYZ pt2 = -centerOnV + centerOnH;
                XYZ pt3 = -centerOnV - centerOnH;
                XYZ pt4 = centerOnV - centerOnH;

                // The six pieces are appended counter-clockwise so each starts where the previous
                // one ends: arc12 runs from (5,0) to pt1, line1 to pt2, arc3 and arc4 round the
                // left end to pt3, line2 to pt4, and arc56 back to (5,0).
                Arc arc12 = Arc.Create(center1, r2, 0, halfPi, axis1, axis2);
                Line line1 = Line.CreateBound(pt1, pt2);
                Arc arc3 = Arc.Create(center2, r2, halfPi, Math.PI, axis1, axis2);
                Arc arc4 = Arc.Create(center2, r2, Math.PI, Math.PI * 1.5, axis1, axis2);
                Line line2 = Line.CreateBound(pt3, pt4);
                Arc arc56 = Arc.Create(center1, r2, Math.PI * 1.5, Math.PI * 2, axis1, axis2);

                loop.Append(arc12);
                loop.Append(line1);
                loop.Append(arc3);
                loop.Append(arc4);
                loop.Append(line2);
                loop.Append(arc56);
            }
            //height长
            else if (state == -1)
            {
                // Same construction turned a quarter turn: the arc centres lie on axis2, and the
                // straight edges run along axis2 at ±width/2 on axis1.
                double d12 = (height - width) / 2;
                double r2 = width / 2;

                XYZ center1 = axis2 * d12;
                XYZ center2 = -axis2 * d12;

                XYZ centerOnV = axis1.Normalize() * r2;
                XYZ centerOnH = axis2.Normalize() * d12;
                XYZ pt1 = centerOnV + centerOnH;
                XYZ pt2 = -centerOnV + centerOnH;
                XYZ pt3 = -centerOnV - centerOnH;
                XYZ pt4 = centerOnV - centerOnH;

                Arc arc12 = Arc.Create(center1, r2, 0, halfPi, axis1, axis2);
                Arc arc3 = Arc.Create(center1, r2, halfPi, Math.PI, axis1, axis2);
                Line line1 = Line.CreateBound(pt2, pt3);
                Arc arc4 = Arc.Create(center2, r2, Math.PI, Math.PI * 1.5, axis1, axis2);
                Arc arc56 = Arc.Create(center2, r2, Math.PI * 1.5, Math.PI * 2, axis1, axis2);
                Line line2 = Line.CreateBound(pt4, pt1);

                // Here the top half circle (arc12, arc3) comes first, then the left edge from pt2
                // to pt3, the bottom half circle, and the right edge from pt4 back to pt1.
                loop.Append(arc12);
                loop.Append(arc3);
                loop.Append(line1);
                loop.Append(arc4);
                loop.Append(arc56);
                loop.Append(line2);
            }
            else
            {
                throw new InvalidOperationException();
            }

            return loop;
        }

        /// <summary>
        /// Transforms the loop in place. The origin moves to center, and local Y becomes the unit
        /// normal. Local X becomes normal's section basis X rotated by angle (radians) about the
        /// normal. Z is X × Y, which keeps the frame right-handed. A loop built in the X–Z plane
        /// has local Y as its plane normal, so that normal is carried onto the given normal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TransformLoop(CurveLoop curveLoop, XYZ center, XYZ normal, double angle)
        {
            curveLoop.AssertNotNull("curveLoop");
            center.AssertNotNull("center");
            normal.AssertNotNull("normal");
            Transform transform1 = Transform.CreateRotation(normal.Normalize(), angle);
            Transform transform2 = Transform.CreateTranslation(center);
            // Rotating the section axis about the normal is what spins the shape within its plane;
            // an angle of 0 leaves it on the unrotated section axis.
            transform2.BasisX = transform1.OfVector(normal.GetSectionBasisX()).Normalize();
            transform2.BasisY = normal.Normalize();
            transform2.BasisZ = transform2.BasisX.CrossProduct(transform2.BasisY).Normalize();
            curveLoop.Transform(transform2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateRectLoop(XYZ center, double width, double height, XYZ normal, double angle)
        {
            center.AssertNotNull("center");
            normal.AssertNotNull("normal");
            // Width ends up along the rotated X axis and height along the transformed Z axis,
            // because the basis rectangle is built on XYZ.BasisX and XYZ.BasisZ.
            CurveLoop loop = CreateBasisRectLoop(width, height, XYZ.BasisX, XYZ.BasisZ);
            TransformLoop(loop, center, normal, angle);
            return loop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateOvalLoop(XYZ center, double width, double height, XYZ normal, double angle)
        {
            center.AssertNotNull("center");
            normal.AssertNotNull("normal");
            // Only the oval placement limits angle to 0..2π, using the tolerant comparisons; the
            // rectangle and circle placements pass any angle through.
            if (angle.IsNegative() || angle.GreaterThan(Math.PI * 2))
            {
                throw new ArgumentOutOfRangeException("angle");
            }

            CurveLoop loop = CreateBasisOvalLoop(width, height, XYZ.BasisX, XYZ.BasisZ);
            TransformLoop(loop, center, normal, angle);
            return loop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CurveLoop CreateCircleLoop(XYZ center, double radius, XYZ normal, double angle)
        {
            center.AssertNotNull("center");
            normal.AssertNotNull("normal");
            CurveLoop loop = CreateBasisCircleLoop(radius, XYZ.BasisX, XYZ.BasisZ);
            TransformLoop(loop, center, normal, angle);
            return loop;
        }

        /// <summary>
        /// Revolves a half disc about the vertical axis through center. The arc runs from the
        /// bottom pole through center + radius·X to the top pole, and the line closes it along the
        /// axis from top back to bottom. One full turn then sweeps out the sphere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateSphereAt(XYZ center, double radius)
        {
            center.AssertNotNull("center");
            Frame frame = new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            Arc arc = Arc.Create(center - radius * XYZ.BasisZ, center + radius * XYZ.BasisZ, center + radius * XYZ.BasisX);
            Line line = Line.CreateBound(arc.GetEndPoint(1), arc.GetEndPoint(0));
            CurveLoop curveLoop = new CurveLoop();
            curveLoop.Append(arc);
            curveLoop.Append(line);
            var list = new List<CurveLoop>(1) { curveLoop };
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, list, 0, Math.PI * 2);
        }

        /// <summary>
        /// Revolves a right triangle about the axis through center, which is the frame's Z axis.
        /// The base-rim point is center + radius·x and the apex is center + height·direction. The
        /// result is a cone whose base circle lies at center and whose tip is height away along
        /// axisVec.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateCone(XYZ center, XYZ axisVec, double radius, double height)
        {
            center.AssertNotNull("center");
            axisVec.AssertNotNull("axisVec");
            XYZ direction = axisVec.Normalize();
            XYZ x;
            XYZ y;
            Util.GetArbitraryAxes(direction, out x, out y);
            XYZ position = center + radius * x;
            XYZ position2 = center + height * direction;
            var list = new List<Curve> { Line.CreateBound(center, position), Line.CreateBound(position, position2), Line.CreateBound(position2, center) };
            CurveLoop curveLoop = CurveLoop.Create(list);
            Frame frame = new Frame(center, x, y, direction);
            Solid solid = GeometryCreationUtilities.CreateRevolvedGeometry(frame, new[] { curveLoop }, 0, Math.PI * 2);
            return solid;
        }

        /// <summary>
        /// Extrudes a rectangle lying on the bottom face upward along +Z by length, so the solid
        /// spans center ± half of each size, with width, height and length on X, Y and Z. For
        /// center at the origin and sizes 2, 4, 6, the base corners are (±1, ±2, -3) and the
        /// extrusion reaches z = 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateBox(XYZ center, double width, double height, double length)
        {
            center.AssertNotNull("center");
            if (!width.IsPositive())
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (!height.IsPositive())
            {
                throw new ArgumentOutOfRangeException("height");
            }

            if (!length.IsPositive())
            {
                throw new ArgumentOutOfRangeException("length");
            }

            XYZ xYZ = new XYZ(width, height, length) / 2.0;
            // Corners go (-,-), (-,+), (+,+), (+,-) in X and Y, so consecutive lines share
            // endpoints and the last line returns to the first corner.
            XYZ xYZ2 = new XYZ(-xYZ.X, -xYZ.Y, -xYZ.Z) + center;
            XYZ xYZ3 = new XYZ(-xYZ.X, xYZ.Y, -xYZ.Z) + center;
            XYZ xYZ4 = new XYZ(xYZ.X, xYZ.Y, -xYZ.Z) + center;
            XYZ xYZ5 = new XYZ(xYZ.X, -xYZ.Y, -xYZ.Z) + center;
            CurveLoop curveLoop = new CurveLoop();
            curveLoop.Append(Line.CreateBound(xYZ2, xYZ3));
            curveLoop.Append(Line.CreateBound(xYZ3, xYZ4));
            curveLoop.Append(Line.CreateBound(xYZ4, xYZ5));
            curveLoop.Append(Line.CreateBound(xYZ5, xYZ2));
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, XYZ.BasisZ, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateBox(double width, double height, double length)
        {
            return CreateBox(XYZ.Zero, width, height, length);
        }

        /// <summary>
        /// Takes two opposite corners in either order: the centre is their midpoint and each size
        /// is the absolute difference, giving a box aligned to the world axes. These extents still
        /// pass through the positivity checks of the centred overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateBox(XYZ point1, XYZ point2)
        {
            point1.AssertNotNull("point1");
            point2.AssertNotNull("point2");
            XYZ center = (point2 + point1) / 2;
            double width = Math.Abs(point2.X - point1.X);
            double height = Math.Abs(point2.Y - point1.Y);
            double length = Math.Abs(point2.Z - point1.Z);
            return CreateBox(center, width, height, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateCube(XYZ center, double length)
        {
            center.AssertNotNull("center");
            return CreateBox(center, length, length, length);
        }

        /// <summary>
        /// Returns a box whose X spans ±width/2, whose Y runs from 0 to length, and whose Z spans
        /// ±height/2 (read from v1.Y); sizes 2, 4, 6 give Min (-1, 0, -2) and Max (1, 6, 2).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BoundingBoxXYZ CreateBoundingBox(double width, double height, double length)
        {
            if (!width.IsPositive())
            {
                throw new ArgumentOutOfRangeException("width");
            }

            if (!height.IsPositive())
            {
                throw new ArgumentOutOfRangeException("height");
            }

            if (!length.IsPositive())
            {
                throw new ArgumentOutOfRangeException("length");
            }

            XYZ v1 = new XYZ(width, height, length) / 2;
            var boundingBox = new BoundingBoxXYZ
            {
                Min = new XYZ(-v1.X, 0, -v1.Y), Max = new XYZ(v1.X, length, v1.Y)
            };
            return boundingBox;
        }

        /// <summary>
        /// Sweeps a circular profile along a straight path of length height, centred on center and
        /// running along direction from pt to pt2. The profile sits at pt, which is the start of
        /// path curve 0 at parameter 0. It is made of two half ellipses with equal radii, which
        /// form a circle, in the plane of the section basis vectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Solid CreateCylinder(XYZ center, double radius, double height, XYZ direction)
        {
            center.AssertNotNull("center");
            direction.AssertNotNull("direction");
            XYZ xyz = direction.Normalize();
            double value = height / 2;
            XYZ pt = center - (xyz * value);
            XYZ pt2 = center + (xyz * value);

            var curveLoop1 = new CurveLoop();
            curveLoop1.Append(Line.CreateBound(pt, pt2));
            var profileLoops = new List<CurveLoop>();
            var curveLoop2 = new CurveLoop();
            XYZ directionX = xyz.GetSectionBasisX();
            XYZ directionY = -xyz.GetSectionBasisZ();
            Curve first = Ellipse.CreateCurve(pt, radius, radius, directionX, directionY, -Math.PI, 0);
            Curve second = Ellipse.CreateCurve(pt, radius, radius, directionX, directionY, 0, Math.PI);
            curveLoop2.Append(first);
            curveLoop2.Append(second);
            profileLoops.Add(curveLoop2);
            return GeometryCreationUtilities.CreateSweptGeometry(curveLoop1, 0, 0, profileLoops);
        }
    }
}
