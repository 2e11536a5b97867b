/*
 * Builds Revit geometry: closed curve loops (polygon, rectangle, circle, and a rounded oval of
 * quarter arcs and straight segments) and solids (sphere, cone, box), plus a bounding box. Each
 * shaped loop is first drawn by a CreateBasis method around the origin, in the plane of two
 * perpendicular axes. The positioned variants pass world X and Z, then TransformLoop maps that
 * frame in place onto a center, a normal and a turn angle. The loop must therefore exist before it
 * is transformed. Solids come from revolving or extruding one profile loop through
 * GeometryCreationUtilities.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon;

/// <summary>
/// 几何图形创建工具
/// </summary>
public static class CreationUtil
{
    /// <summary>
    /// 在平面上创造一条闭合线路。
    /// </summary>
    /// <param name="points"> 有序的端点列表。</param>
    /// <returns></returns>
    public static CurveLoop CreateLoop(params XYZ[] points)
    {
        // Fewer than three points cannot enclose an area, so they are rejected; n points yield
        // exactly n straight segments.
        int n = points.Length;
        if (n < 3)
        {
            throw new ArgumentException("points");
        }
        CurveLoop sketchLoop = new();
        // Each segment runs from point i to point i+1, so one segment ends where the next starts,
        // as CurveLoop.Append requires; the list order fixes the winding.
        for (int i = 0; i < n - 1; i++)
        {
            sketchLoop.Append(Line.CreateBound(points[i], points[i + 1]));
        }
        // The last segment joins the final point back to the first, closing the loop.
        sketchLoop.Append(Line.CreateBound(points[n - 1], points[0]));
        return sketchLoop;
    }

    /// <summary>
    /// 创造矩形曲线线圈。默认线圈坐标系X轴指向矩形短边平分线方向。矩形面法向为平面坐标系Y轴。
    /// </summary>
    /// <param name="width">矩形宽度,单位:英制内部单位:英尺</param>
    /// <param name="height">矩形高度，单位:英制内部单位:英尺</param>
    /// <param name="axis1">平面坐标系本地坐标系X轴方向。</param>
    /// <param name="axis2">平面坐标系本地坐标系Z轴方向。</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException">如果两个轴向不垂直。</exception>
    public static CurveLoop CreateBasisRectLoop(double width, double height, XYZ axis1, XYZ axis2)
    {
        // The corners are sums of the two half offsets, so the axes must be perpendicular; they
        // need not be unit length, because both are normalized below.
        if (!(axis1.IsPerpendicularTo(axis2)))
        {
            throw new ArgumentException("两轴向不垂直。");
        }
        // Example: width 4, height 2, axes X and Z give offsets (2,0,0) and (0,0,1), so the
        // corners are (2,0,1), (-2,0,1), (-2,0,-1), (2,0,-1), centered on the origin.
        XYZ offsetW = axis1.Normalize() * width / 2;
        XYZ offsetH = axis2.Normalize() * height / 2;
        XYZ p1 = offsetW + offsetH;
        XYZ p2 = -offsetW + offsetH;
        XYZ p3 = -offsetW - offsetH;
        XYZ p4 = offsetW - offsetH;
        CurveLoop loop = CreateLoop(p1, p2, p3, p4);
        return loop;
    }

    /// <summary>
    /// 创建圆形线圈。默认线圈坐标系X轴指向圆周。方向。
    /// </summary>
    /// <param name="radius">圆半径,单位:英制内部单位:英尺</param>
    /// <param name="axis1">平面坐标系本地坐标系X轴方向。</param>
    /// <param name="axis2">平面坐标系本地坐标系Z轴方向。</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException">如果两个轴向不垂直。</exception>
    public static CurveLoop CreateBasisCircleLoop(double radius, XYZ axis1, XYZ axis2)
    {
        if (!(axis1.IsPerpendicularTo(axis2)))
        {
            throw new ArgumentException("两轴向不垂直。");
        }
        // Angles are measured from axis1 toward axis2. Each quarter arc starts where the previous
        // one ended, and the last ends at 2π, which is the start of the first, so the four arcs
        // form one continuous closed loop.
        Arc arc1 = Arc.Create(XYZ.Zero, radius, 0, Math.PI / 2, axis1, axis2);
        Arc arc2 = Arc.Create(XYZ.Zero, radius, Math.PI / 2, Math.PI, axis1, axis2);
        Arc arc3 = Arc.Create(XYZ.Zero, radius, Math.PI, Math.PI * 1.5, axis1, axis2);
        Arc arc4 = Arc.Create(XYZ.Zero, radius, Math.PI * 1.5, Math.PI * 2, axis1, axis2);
        CurveLoop loop = new();
        loop.Append(arc1);
        loop.Append(arc2);
        loop.Append(arc3);
        loop.Append(arc4);
        return loop;
    }

    /// <summary>
    /// 创建椭圆形线圈。
    /// <para>椭圆的宽高比不做要求,相等的时候绘制为正圆。
    /// 宽度和高度确保有一个为正即可。为区分空间几何算法。默认线圈坐标系X轴指向宽度方向。</para>
    /// </summary>
    /// <param name="width">椭圆宽度,单位:英制内部单位:英尺</param>
    /// <param name="height">椭圆高度，单位:英制内部单位:英尺</param>
    /// <param name="axis1">平面坐标系本地坐标系X轴方向。</param>
    /// <param name="axis2">平面坐标系本地坐标系Z轴方向。</param>
    /// <returns></returns>
    /// <exception cref="ArgumentException">如果两个轴向不垂直。</exception>
    public static CurveLoop CreateBasisOvalLoop(double width, double height, XYZ axis1, XYZ axis2)
    {
        if (!(axis1.IsPerpendicularTo(axis2)))
        {
            throw new ArgumentException("两轴向不垂直。");
        }

        // Compare with the Constants.Epsilon tolerance picks the shape: 0 means the sides are
        // equal within tolerance, 1 means the width is longer, and -1 means the height is longer.
        int flag = width.Compare(height, Constants.Epsilon);
        CurveLoop loop = new();
        switch (flag)
        {
            case 0: // 正圆

                // Equal sides give a plain circle whose diameter is the width.
                return CreateBasisCircleLoop(width / 2, axis1, axis2);

            case 1: //长轴方向在X轴方向
                // num1 is half the straight part and num2 is the end radius. Example: width 6,
                // height 2 give num1 2 and num2 1, arc centers at ±2 along axis1, straight edges
                // from x 2 to -2 at z ±1, and ends bulging to x ±3, for a total width of 6.
                double num1 = (width - height) / 2;
                double num2 = height / 2;
                XYZ arcCenter1 = axis1 * num1;
                XYZ arcCenter2 = -axis1 * num1;
                XYZ aixs1x = axis1.Normalize() * num1;
                XYZ axis1z = axis2.Normalize() * num2;
                XYZ arcEndPoint1 = aixs1x + axis1z;
                XYZ arcEndPoint2 = -aixs1x + axis1z;
                XYZ arcEndPoint3 = -aixs1x - axis1z;
                XYZ arcEndPoint4 = aixs1x - axis1z;
                // The curves are appended in the order they meet: an arc climbs from the +axis1
                // end to the top edge, a line crosses the top, two arcs round the other end, a
                // line crosses the bottom, and the last arc closes the loop at 2π.
                Arc arc1x = Arc.Create(arcCenter1, num2, 0, Math.PI / 2, axis1, axis2);
                Line line1x = Line.CreateBound(arcEndPoint1, arcEndPoint2);
                Arc arc2x = Arc.Create(arcCenter2, num2, Math.PI / 2, Math.PI, axis1, axis2);
                Arc arc3x = Arc.Create(arcCenter2, num2, Math.PI, Math.PI * 1.5, axis1, axis2);
                Line line2x = Line.CreateBound(arcEndPoint3, arcEndPoint4);
                Arc arc4x = Arc.Create(arcCenter1, num2, Math.PI * 1.5, Math.PI * 2, axis1, axis2);
                loop.Append(arc1x);
                loop.Append(line1x);
                loop.Append(arc2x);
                loop.Append(arc3x);
                loop.Append(line2x);
                loop.Append(arc4x);
                break;

            case -1: //长轴方向在Z轴方向
                // This mirrors the case above with the long side along axis2. Width 2, height 6
                // give radius 1 and num1Y 2, arc centers at z ±2, straight sides at x ±1, and a
                // total height of 2·2 + 2·1 = 6.
                double num1Y = (height - width) / 2;
                double num2Y = width / 2;
                XYZ arcCenter1Y = axis2 * num1Y;
                XYZ arcCenter2Y = -axis2 * num1Y;
                XYZ aixs1xY = axis1.Normalize() * num2Y;
                XYZ axis1zY = axis2.Normalize() * num1Y;
                XYZ arcEndPoint1Y = aixs1xY + axis1zY;
                XYZ arcEndPoint2Y = -aixs1xY + axis1zY;
                XYZ arcEndPoint3Y = -aixs1xY - axis1zY;
                XYZ arcEndPoint4Y = aixs1xY - axis1zY;
                // Both upper arcs share the top center. A side line then descends, both lower arcs
                // share the bottom center, and the other side line climbs back to the start of the
                // first arc.
                Arc arc1xY = Arc.Create(arcCenter1Y, num2Y, 0, Math.PI / 2, axis1, axis2);
                Arc arc2xY = Arc.Create(arcCenter1Y, num2Y, Math.PI / 2, Math.PI, axis1, axis2);
                Line line1xY = Line.CreateBound(arcEndPoint2Y, arcEndPoint3Y);
                Arc arc3xY = Arc.Create(arcCenter2Y, num2Y, Math.PI, Math.PI * 1.5, axis1, axis2);
                Arc arc4xY = Arc.Create(arcCenter2Y, num2Y, Math.PI * 1.5, Math.PI * 2, axis1, axis2);
                Line line2xY = Line.CreateBound(arcEndPoint4Y, arcEndPoint1Y);
                loop.Append(arc1xY);
                loop.Append(arc2xY);
                loop.Append(line1xY);
                loop.Append(arc3xY);
                loop.Append(arc4xY);
                loop.Append(line2xY);
                break;

            default:
                // 不可能的情况。
                throw new InvalidOperationException();
        }

        return loop;
    }

    /// <summary>
    /// 根据自定义新的世界坐标系来变换局部坐标中创建的几何图形。
    /// </summary>
    /// <param name="curveLoop">局部坐标系内绘制的曲线线圈。</param>
    /// <param name="center">圆中心XYZ</param>
    /// <param name="angle">角度</param>
    /// <param name="normal">法线向量</param>
    public static void TransformLoop(CurveLoop curveLoop, XYZ center, XYZ normal, double angle)
    {
        // 计算绕法线旋转后:
        Transform rotation = Transform.CreateRotation(normal.Normalize(), angle);
        // 构建变换矩阵:
        Transform transform = Transform.CreateTranslation(center);
        // Local X becomes the direction that GetSectionBasisX derives from the normal, turned
        // about the normal by angle; local Y becomes the normal itself.
        transform.BasisX = rotation.OfVector(normal.GetSectionBasisX()).Normalize();
        transform.BasisY = normal.Normalize();
        // Z is X cross Y, so the frame stays right-handed. The CreateBasis loops lie in local XZ
        // with Y as their face normal, so the loop ends up perpendicular to normal and is moved to
        // center. The passed loop is changed in place.
        transform.BasisZ = transform.BasisX.CrossProduct(transform.BasisY).Normalize();
        // 变换几何体
        curveLoop.Transform(transform);
    }

    /// <summary>
    /// 创建矩形几何线圈。
    /// </summary>
    /// <param name="center">矩形中心点。</param>
    /// <param name="width">矩形宽度,单位:英制内部单位:英尺</param>
    /// <param name="height">矩形高度，单位:英制内部单位:英尺</param>
    /// <param name="normal">矩形面法向量</param>
    /// <param name="angle">矩形旋转角度：绕Normal方向的顺时针角度，RAD</param>
    /// <returns></returns>
    public static CurveLoop CreateRectLoop(XYZ center, double width, double height, XYZ normal, double angle)
    {
        // 只是用来平移XZ, 垂直于法线方向的平面坐标系位置, 只适用XZ两个方向, 无法用于球。
        CurveLoop loop = CreateBasisRectLoop(width, height, XYZ.BasisX, XYZ.BasisZ);
        // 更新线圈位置为实际绘制的几何坐标系:
        TransformLoop(loop, center, normal, angle);
        // Width lies along the turned X direction and height along X×normal; no range check is
        // made on angle here.
        return loop;
    }

    /// <summary>
    /// 创建椭圆的线圈。
    /// <para>椭圆的宽高比不做要求,相等的时候绘制为正圆。
    /// 宽度和高度确保有一个为正即可。为区分空间几何算法。</para>
    /// </summary>
    /// <param name="center">椭圆中心点。</param>
    /// <param name="width">椭圆宽度,单位:英制内部单位:英尺</param>
    /// <param name="height">椭圆高度，单位:英制内部单位:英尺</param>
    /// <param name="normal">椭圆面法向量</param>
    /// <param name="angle">椭圆旋转角度：绕Normal方向的顺时针角度，RAD</param>
    /// <returns></returns>
    public static CurveLoop CreateOvalLoop(XYZ center, double width, double height, XYZ normal, double angle)
    {
        // Angles below 0 or above 2π, judged with the Constants.Epsilon tolerance, throw: -0.5 is
        // rejected, while 2π is accepted.
        if (angle.IsNegative(Constants.Epsilon) || angle.GreaterThan(Math.PI * 2, Constants.Epsilon))
        {
            throw new ArgumentOutOfRangeException("angle");
        }

        // 只是用来平移XZ, 垂直于法线方向的平面坐标系位置, 只适用XZ两个方向, 无法用于球。
        CurveLoop loop = CreateBasisOvalLoop(width, height, XYZ.BasisX, XYZ.BasisZ);

        // 更新线圈位置为实际绘制的几何坐标系:
        TransformLoop(loop, center, normal, angle);
        // The long side follows whichever of width and height is larger, placed by the same
        // mapping as the rectangle.
        return loop;
    }

    /// <summary>
    /// 创建圆形线圈。
    /// </summary>
    /// <param name="center">圆中心点。</param>
    /// <param name="radius">圆半径,单位:英制内部单位:英尺</param>
    /// <param name="normal">圆面法向量</param>
    /// <param name="angle">为了和其他形式线圈统一,默认为0度， 如果要创建在平面XY上的坐标，则为Math.PI/2</param>
    /// <returns></returns>
    public static CurveLoop CreateCircleLoop(XYZ center, double radius, XYZ normal, double angle = 0)
    {
        // 只是用来平移XZ, 垂直于法线方向的平面坐标系位置, 只适用XZ两个方向, 无法用于球。
        CurveLoop loop = CreateBasisCircleLoop(radius, XYZ.BasisX, XYZ.BasisZ);

        // 更新线圈位置为实际绘制的几何坐标系:
        TransformLoop(loop, center, normal, angle);
        // For a circle, the angle only moves where the four arc joints lie; the traced curve is
        // the same for any angle.
        return loop;
    }

    /// <summary>
    /// 在指定中心点创建球体。
    /// </summary>
    /// <param name="center"/>
    /// <param name="radius"/>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException">
    /// 1. ArgumentNullException("center")
    /// </exception>
    public static Solid CreateSphereAt(XYZ center, double radius)
    {
        if (center == null)
        {
            throw new ArgumentNullException("center");
        }

        // construct the Frame
        Frame frame = new(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        // create a circular CurveLoop
        Arc arc = Arc.Create(
                     center - radius * XYZ.BasisZ,
                     center + radius * XYZ.BasisZ,
                     center + radius * XYZ.BasisX);

        // The profile is a half disc: the arc runs from the bottom pole through the +X rim point
        // to the top pole, and this line returns down through center, starting where the arc ends.
        // A full turn about the frame's Z axis through center sweeps the sphere.
        Line axis = Line.CreateBound(arc.GetEndPoint(1), arc.GetEndPoint(0));
        CurveLoop loop1 = new();
        loop1.Append(arc);
        loop1.Append(axis);
        List<CurveLoop> loops = new(1);
        loops.Add(loop1);

        return GeometryCreationUtilities.CreateRevolvedGeometry(frame, loops, 0, Math.PI * 2);
    }

    /// <summary>
    /// 沿指定轴向创建圆锥体。
    /// </summary>
    /// <param name="center">圆锥体底面中心</param>
    /// <param name="axisVec">圆锥体高度方向向量</param>
    /// <param name="radius">半径</param>
    /// <param name="height">高度</param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Solid CreateCone(XYZ center, XYZ axisVec, double radius, double height)
    {
        if (center == null)
        {
            throw new ArgumentNullException("center");
        }

        if (axisVec == null)
        {
            throw new ArgumentNullException("axisVec");
        }

        // Only the direction of axisVec matters; the other two frame axes come from
        // Util.GetArbitraryAxes.
        XYZ basisZ = axisVec.Normalize();
        Util.GetArbitraryAxes(basisZ, out XYZ basisX, out XYZ basisY); // craete the Frame

        // The profile is a triangle made of the base center, a rim point at radius along basisX
        // and the apex at height along the axis. Example: radius 1, height 3, axis Z give rim
        // center+(1,0,0) and apex center+(0,0,3). Revolving about the axis through center gives a
        // cone based at center.
        XYZ p1 = center + (radius * basisX);
        XYZ p2 = center + (height * basisZ);
        List<Curve> clist = [];
        clist.Add(Line.CreateBound(center, p1));
        clist.Add(Line.CreateBound(p1, p2));
        clist.Add(Line.CreateBound(p2, center));

        CurveLoop lineLoop = CurveLoop.Create(clist);

        Frame frame = new(center, basisX, basisY, basisZ);

        return GeometryCreationUtilities.CreateRevolvedGeometry(frame, [lineLoop], 0, Math.PI * 2);
    }

    /// <summary>
    /// 创建矩形体
    /// </summary>
    /// <param name="center">矩形中心点</param>
    /// <param name="width">Length in units of feet on local X axis.</param>
    /// <param name="height">Length in units of feet on local Y axis.</param>
    /// <param name="length">Length in units of feet on local Z axis.</param>
    public static Solid CreateBox(XYZ center, double width, double height, double length)
    {
        // Each size must pass IsPositive, or an ArgumentOutOfRangeException names the failing
        // size.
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

        // scale holds half sizes, and the corners form the bottom face. Example: center at the
        // origin and sizes 2, 4, 6 give corners at x ±1, y ±2, z -3.
        XYZ scale = new XYZ(width, height, length) / 2;
        XYZ corner1 = new XYZ(-scale.X, -scale.Y, -scale.Z) + center;
        XYZ corner2 = new XYZ(-scale.X, scale.Y, -scale.Z) + center;
        XYZ corner3 = new XYZ(scale.X, scale.Y, -scale.Z) + center;
        XYZ corner4 = new XYZ(scale.X, -scale.Y, -scale.Z) + center;

        CurveLoop loop = new();
        loop.Append(Line.CreateBound(corner1, corner2));
        loop.Append(Line.CreateBound(corner2, corner3));
        loop.Append(Line.CreateBound(corner3, corner4));
        loop.Append(Line.CreateBound(corner4, corner1));

        // Extruding by length along world +Z puts the top face at center.Z + length/2, so the box
        // is centered and always aligned with the world axes.
        return GeometryCreationUtilities.CreateExtrusionGeometry([loop], XYZ.BasisZ, length);
    }

    /// <summary>
    /// Same box, centered on the world origin.
    /// </summary>
    public static Solid CreateBox(double width, double height, double length) => CreateBox(XYZ.Zero, width, height, length);

    /// <summary>
    /// 用两个点，在这两个点构成的对角线上，创建矩形体
    /// </summary>
    /// <param name="point1"></param>
    /// <param name="point2"></param>
    /// <returns></returns>
    public static Solid CreateBox(XYZ point1, XYZ point2)
    {
        // The midpoint and the absolute differences make the corner order irrelevant: (0,0,0) and
        // (2,4,6) give center (1,2,3) and sizes 2, 4, 6. Points that share a coordinate give a
        // zero size, which CreateBox's positivity checks reject.
        XYZ center = (point2 + point1) / 2;

        double width = Math.Abs(point2.X - point1.X);
        double height = Math.Abs(point2.Y - point1.Y);
        double length = Math.Abs(point2.Z - point1.Z);

        return CreateBox(center, width, height, length);
    }

    /// <summary>
    /// 根据边长，创建正方体
    /// </summary>
    /// <param name="center"></param>
    /// <param name="length"></param>
    /// <returns></returns>
    private static Solid CreateCube(XYZ center, double length) => CreateBox(center, length, length, length);

    /// <summary>
    /// Creates a boundingBox on local coordinate, centers around XY Zero point.
    /// </summary>
    /// <param name="width">Length in units of feet on local X axis.</param>
    /// <param name="height">Length in units of feet on local Y axis.</param>
    /// <param name="length">Length in units of feet on local Z axis.</param>
    /// <returns></returns>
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

        XYZ localPoint = new XYZ(width, height, length) / 2;
        BoundingBoxXYZ bb = new BoundingBoxXYZ();
        // X spans ±width/2, Y spans 0 to length, and Z spans ±height/2, since localPoint.Y holds
        // height/2. Example: 2, 4, 6 give Min (-1,0,-2) and Max (1,6,2).
        bb.Min = new XYZ(-localPoint.X, 0, -localPoint.Y);
        bb.Max = new XYZ(localPoint.X, length, localPoint.Y);
        return bb;
    }
}
