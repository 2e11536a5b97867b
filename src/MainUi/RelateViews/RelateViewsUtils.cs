/*
 * Works out where a Revit view window (UIView) sits on its view's plane and builds on that to test
 * and collect points, zoom the window, and size a field-of-view box. Most methods first check that
 * the window and view are valid and share an id, then read two opposite window corners from
 * SortedCorners. They combine these with the view's up and right directions to get the remaining
 * corners, a centred square, edge lines or a Rectangle3D. That rectangle is the containment test
 * used by InsideUiView, GetVisiblePoints and the three FovCenter methods. FovOutline picks a plan,
 * elevation or 3D handler by view type; each handler takes a centre from its FovCenter method and
 * returns a cube sized by the window's smaller side. No state is shared, except that
 * GetElementPoints reads the active graphical view from Workspace.UiDoc for link instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using Common.Collections;
using RevitCommon;
using Wintellect.PowerCollections;
// ReSharper disable All
namespace MainUi.RelateViews
{
    /// <summary>
    /// 本类包含一些备选的和已经废弃的方法。
    /// </summary>
    public static class RelateViewsUtils
    {
        #region UiViewUtils

        /// <summary>
        /// 校验视图窗口与视图均有效，且视图窗口ID与视图ID一致。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AssertUiViewMatches(UIView uiv, View v)
        {
            // Both objects are checked before their ids are compared, so the comparison below only
            // runs on objects that passed these checks.
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            // Matching ids tie the window's corners to this view's up, right and view directions;
            // every geometric helper below relies on that pairing.
            if (uiv.ViewId != v.Id) throw new Exception("视图窗口ID与视图ID不一致。");
        }

        /// <summary>
        /// 获取由视图窗口在视图平面上的四个顶点。
        /// 注意：该方法获得的视图窗口在视图平面上的绘制边界是一个“正方形”，其集合中心为视图窗口在视图平面上的绘制边界的中心，
        /// 其边长为视图窗口在视图平面上的绘制边界的较小维度的尺寸。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <returns>返回的对象中的两个XYZ点分别是包围和包含视图窗口在其视图平面上的绘制边界的“正方形”边界的左下角和右上角点。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Pair<XYZ, XYZ> SquareCorners(this UIView uiv, View v)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            AssertUiViewMatches(uiv, v);
            var upD = v.UpDirection;
            var rightD = v.RightDirection;
            // First and Second are used as the opposite bottom-left and top-right corners of the
            // window's drawn area on the view plane.
            var corners = uiv.SortedCorners();
            var center = uiv.Center();
            // Half the window's extent along the right and up directions: a window 40 wide and 20
            // tall gives distRight 20 and distUp 10.
            var distRight = corners.First.DistanceOnVector(corners.Second, rightD) / 2;
            var distUp = corners.First.DistanceOnVector(corners.Second, upD) / 2;
            // The smaller half-extent (10 in the example) keeps the square inside the window,
            // giving a square of side 20 centred on the window centre.
            var dist = (new[] { distRight, distUp }).Min();
            // The two corners are offset diagonally from the centre by dist along both axes, so
            // with dist 10 they lie 10 down and left, and 10 up and right, of the centre.
            var squareCa = center - upD * dist - rightD * dist;
            var squareCb = center + upD * dist + rightD * dist;
            return new Pair<XYZ, XYZ>(squareCa, squareCb);
        }

        #region Field of view

        /// <summary>
        /// 获取视图窗口在视图平面上的绘制边界组成的 3D 矩形对象。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle3D ToRectangle3D(this UIView uiv, View v)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            AssertUiViewMatches(uiv, v);
            var rightD = v.RightDirection; // this axis is image's horizontal axis
            var upD = v.UpDirection; // this is image's vertical axis
            // Corners returns bottom-left, top-left, bottom-right, top-right, so the indexes below
            // depend on that order.
            var corners = Corners(uiv, v);
            XYZ center = null;
            double sizeX = 0.0f; // this is image's horizontal axis
            double sizeY = 0.0f; // this is image's vertical axis
            center = uiv.Center();
            // corners[1] lies above corners[0] along the up line and corners[2] beside it along
            // the right line, so these distances are the extents along up and along right
            // respectively.
            sizeX = corners[0].DistanceTo(corners[1]);
            sizeY = corners[0].DistanceTo(corners[2]);
            // The rectangle is built from the window centre, with the right direction as its
            // in-plane axis and the view direction as its normal.
            return new Rectangle3D(center, rightD, v.ViewDirection, sizeY, sizeX);
        }

        // Find the four corners of a given revit view
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ[] Corners(UIView uiv, View v)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            AssertUiViewMatches(uiv, v);
            var upD = v.UpDirection;
            var rightD = v.RightDirection;
            var corners = uiv.SortedCorners();
            var btmAChosen = corners.First;
            var topBChosen = corners.Second;
            // Unbound lines through the bottom-left corner along up and right serve as the left
            // and bottom edges of the window.
            var upLine = Line.CreateUnbound(btmAChosen, upD);
            var rightLine = Line.CreateUnbound(btmAChosen, rightD);
            // Projecting the top-right corner onto those lines gives the two missing corners: with
            // bottom-left at the origin, right along X and up along Y, a top-right of (4,3,0)
            // yields (0,3,0) and (4,0,0).
            var topAChosen = topBChosen.UnboundProject(upLine);
            var btmBChosen = topBChosen.UnboundProject(rightLine);
            // Position in this array is meaningful: ToRectangle3D reads indexes 1 and 2 as the
            // corners along up and right.
            return new[] { btmAChosen, topAChosen, btmBChosen, topBChosen };
        }

        /// <summary>
        /// 计算视图窗口在视图平面上的显示直径（取绘制边界的较小维度的尺寸）。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double FovDiameter(UIView uiv, View v)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            AssertUiViewMatches(uiv, v);
            // The sizes come from ToRectangle3D, so they follow the same corner construction as
            // Corners.
            var rect = uiv.ToRectangle3D(v);
            // The smaller side is taken as the diameter, so a 40 by 20 window gives 20.
            return (new[] { rect.SizeX, rect.SizeY }).Min();
        }

        /// <summary>
        /// Builds the four edges of the window on the view plane in the order left, right, bottom,
        /// top, using the same projection of the top-right corner as Corners.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IEnumerable<Line> UiViewSideLines(UIView uiv, View v)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            AssertUiViewMatches(uiv, v);
            var upD = v.UpDirection;
            var rightD = v.RightDirection;
            var corners = uiv.SortedCorners();
            var upLine = Line.CreateUnbound(corners.First, upD);
            var rightLine = Line.CreateUnbound(corners.First, rightD);
            // With the origin example, topAChosen is (0,3,0) and btmBChosen is (4,0,0), so each
            // bounded line below joins two real corners.
            var topAChosen = upLine.UnboundProject(corners.Second);
            var btmBChosen = rightLine.UnboundProject(corners.Second);
            return new[]
            {
                Line.CreateBound(corners.First, topAChosen),
                Line.CreateBound(btmBChosen, corners.Second),
                Line.CreateBound(corners.First, btmBChosen),
                Line.CreateBound(topAChosen, corners.Second)
            };
        }

        /// <summary>
        /// 判断给定点是否在指定视图窗口（世界坐标系）上（对于透视三维视图，
        /// 当视点到给定点的连线与视图窗口对象所在平面的交点在视图窗口对象的矩形区域中时,
        /// 该方法返回true；否则返回false）。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InsideUiView(UIView uiv, View v, XYZ p)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            p.AssertNotNull("p");
            if (uiv.ViewId != v.Id) throw new Exception("视图窗口ID与视图ID不一致。");
            var vt = v.ViewType;
            // These view types have no model-space drawing area to test against, so the point is
            // reported as outside before any rectangle is built.
            if (vt == ViewType.ColumnSchedule ||
                vt == ViewType.CostReport ||
                vt == ViewType.DrawingSheet ||
                vt == ViewType.Internal ||
                vt == ViewType.Legend ||
                vt == ViewType.LoadsReport ||
                vt == ViewType.PanelSchedule ||
                vt == ViewType.PresureLossReport ||
                vt == ViewType.ProjectBrowser ||
                vt == ViewType.Rendering ||
                vt == ViewType.Report ||
                vt == ViewType.Schedule ||
                vt == ViewType.SystemBrowser ||
                vt == ViewType.Undefined)
            {
                return false;
            }

            var rect = uiv.ToRectangle3D(v);
            // In a perspective view a point appears where the ray from the eye to the point
            // crosses the window plane, so that crossing point is tested instead of the point
            // itself.
            if (v is View3D && vt == ViewType.ThreeD && (v as View3D).IsPerspective)
            {
                var v3d = v as View3D;
                var vo = v3d.GetOrientation();
                var eyeP = vo.EyePosition;
                // The ray runs from the eye position towards p; intersecting it with the
                // rectangle's plane gives the point's projection onto the window.
                var vpLine = Line.CreateUnbound(eyeP, p - eyeP);
                var rectPlane = rect.GetPlane();
                var ppProj = rectPlane.Intersect(vpLine, Constants.AngleTolerance);
                return rect.Contains(ppProj, Constants.Epsilon);
            }
            // Non-perspective views test the point directly against the window rectangle within
            // Epsilon.
            return rect.Contains(p, Constants.Epsilon);
        }

        /// <summary>
        /// 获得视图在视图窗口上的视野范围内的元素几何位置点集。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static HashSet<XYZ> GetVisiblePoints(this UIView uiv, View v)
        {
            // AssertUiViewMatches also checks validity, so no separate checks are needed here.
            AssertUiViewMatches(uiv, v);
            var doc = v.Document;
            var points = new HashSet<XYZ>();
            Rectangle3D rect = null;
            // If the rectangle cannot be built, an empty set is returned instead of propagating
            // the exception.
            try
            {
                rect = uiv.ToRectangle3D(v);
            }
            catch
            {
                return points;
            }
            // Only elements of these classes contribute points; anything else the view shows is
            // ignored.
            var typeFilter =
                new ElementMulticlassFilter(new List<Type>
                {
                    typeof(HostObject),
                    typeof(FamilyInstance),
                    typeof(Autodesk.Revit.DB.Opening),
                    typeof(Autodesk.Revit.DB.Structure.Truss),
                    typeof(Autodesk.Revit.DB.Architecture.Railing),
                    typeof(Autodesk.Revit.DB.Structure.Rebar),
                    typeof(RevitLinkInstance)
                });
            // Scoping the collector to the view's id limits it to elements visible in that view.
            var eCollector = new FilteredElementCollector(doc, v.Id).WherePasses(typeFilter);
            
            foreach (var element in eCollector)
            {
                // Points are gathered per element and merged into the result only when the element
                // contributed at least one.
                var pts = new HashSet<XYZ>();
                if (v is View3D && (v as View3D).IsPerspective)
                {
                    var v3d = v as View3D;
                    var vo = v3d.GetOrientation();
                    var eyeP = vo.EyePosition;
                    var focalP = rect.Center;
                    var upD = v.UpDirection;
                    var rightD = v.RightDirection;

                    XYZ lowLeft, upRight;
                    var bBox = v.CropBox;
                    var boxTrf = bBox.Transform;
                    // With the crop box active, its bottom-left and bottom-right corners (both at
                    // the box's minimum Z) are moved to model coordinates and turned into unit
                    // directions from the eye. These directions bound the viewing frustum.
                    if (v.CropBoxActive)
                    {
                        var btmlf = bBox.Min;
                        var tprt = bBox.Max;
                        // This corner takes X and Y from Max but Z from Min, so it lies on the
                        // same Z level as Min.
                        var btmrt = new XYZ(tprt.X, tprt.Y, btmlf.Z);
                        btmlf = boxTrf.OfPoint(btmlf);
                        btmrt = boxTrf.OfPoint(btmrt);
                        lowLeft = (btmlf - eyeP).Normalize();
                        upRight = (btmrt - eyeP).Normalize();
                    }
                    else
                    {
                        // Without an active crop, two fixed vectors in the crop box's coordinate
                        // system are transformed with OfVector, which applies the rotation but not
                        // the translation.
                        lowLeft = boxTrf.OfVector(new XYZ(-2, -2, 1));
                        upRight = boxTrf.OfVector(new XYZ(2, 2, 1));
                    }
                    foreach (var p in GetElementPoints(element))
                    {
                        // Four angles compare the eye-to-point direction with the two bounding
                        // directions on planes normal to up and to right. A point is kept only
                        // when all four are positive beyond Epsilon, as AngleOnPlaneTo2 measures
                        // them.
                        var aa1 = upRight.AngleOnPlaneTo2(p - eyeP, upD);
                        var ab1 = (p - eyeP).AngleOnPlaneTo2(lowLeft, upD);
                        var cc1 = lowLeft.AngleOnPlaneTo2(p - eyeP, rightD);
                        var cd1 = (p - eyeP).AngleOnPlaneTo2(upRight, rightD);
                        var condi = aa1.IsPositive(Constants.Epsilon)
                                     && ab1.IsPositive(Constants.Epsilon)
                                     && cc1.IsPositive(Constants.Epsilon)
                                     && cd1.IsPositive(Constants.Epsilon);
                        if (condi)
                        {
                            pts.Add(p);
                        }
                    }
                }
                else
                {
                    foreach (var p in GetElementPoints(element))
                    {
                        // Orthographic views keep a point only if it lies in the window rectangle
                        // within Epsilon.
                        if (rect.Contains(p, Constants.Epsilon))
                        {
                            pts.Add(p);
                        }
                    }
                }
                if (pts.Count > 0)
                {
                    points.AddRange(pts);
                }
            }
            if (points.Count > 0)
            {
                // For non-perspective views that produced any points, the window's zoom corners
                // are projected onto a plane through the points' average centre, normal to the
                // view direction. They are added so the set also covers the window's current
                // extent.
                if (!(v is View3D && (v as View3D).IsPerspective))
                {
                    using (var plane =
                        PlaneRevit.CreateByNormalAndOrigin(v.ViewDirection, XyzExtensions.AverageCenter(points)))
                    {
                        points.AddRange(uiv.GetZoomCorners().Select(corner => corner.Project(plane)));
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Gives sample points for one element. Family instances give their model bounding-box
        /// centre; link instances give points along the four space diagonals of their box; all
        /// other elements use their location points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static HashSet<XYZ> GetElementPoints(Element element)
        {
            var result = new HashSet<XYZ>();
            if (element is FamilyInstance)
            {
                var b1 = element.get_BoundingBox(null);
                if (b1 != null) result.Add(b1.GetCenter());
            }
            else if (element is RevitLinkInstance)
            {
                // The box is read for the active graphical view of Workspace.UiDoc, not for the
                // view passed to GetVisiblePoints.
                var b1 = element.get_BoundingBox(Workspace.UiDoc.ActiveGraphicalView);
                if (b1 != null)
                {
                    // Each line joins two opposite corners of the box, and together the four lines
                    // cover every space diagonal. GetParamPoints(10) supplies the samples along
                    // each one.
                    result.AddRange(Line.CreateBound(b1.GetPoint(BoxPosition.MinX_MinY_MinZ), b1.GetPoint(BoxPosition.MaxX_MaxY_MaxZ))
                        .GetParamPoints(10));
                    result.AddRange(Line.CreateBound(b1.GetPoint(BoxPosition.MinX_MinY_MaxZ), b1.GetPoint(BoxPosition.MaxX_MaxY_MinZ))
                        .GetParamPoints(10));
                    result.AddRange(Line.CreateBound(b1.GetPoint(BoxPosition.MinX_MaxY_MinZ), b1.GetPoint(BoxPosition.MaxX_MinY_MaxZ))
                        .GetParamPoints(10));
                    result.AddRange(Line.CreateBound(b1.GetPoint(BoxPosition.MinX_MaxY_MaxZ), b1.GetPoint(BoxPosition.MaxX_MinY_MinZ))
                        .GetParamPoints(10));
                }
            }
            else
            {
                result.AddRange(element.GetPointsByLocationFast());
            }
            return result;
        }

        /// <summary>
        /// 将视图窗口在指定视图上调整为显示包含指定点列表中的点的区域（在两侧各留出一定余量）。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <param name="points"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ZoomToFit(this UIView uiv, View v, IEnumerable<XYZ> points)
        {
            AssertUiViewMatches(uiv, v);
            points.AssertNotNull("points");
            // An empty sequence leaves the window unchanged.
            if (points.Any())
            {
                // Sorting works on a copy, so the caller's sequence is not reordered.
                var res = new List<XYZ>(points);
                var upD = v.UpDirection;
                var rightD = v.RightDirection; // this is image's horizontal axis
                var viewD = -v.ViewDirection;
                // The copy is sorted along the depth, up and right directions in turn; after each
                // sort, the first and last entries are taken as the extreme points along that
                // direction.
                res.Sort(new PointDirectionComparer(viewD));
                var first = res.First();
                var lst = res.Last();

                res.Sort(new PointDirectionComparer(upD));
                var aBottom = res.First();
                var bTop = res.Last();

                res.Sort(new PointDirectionComparer(rightD));
                var aLeft = res.First();
                var bRight = res.Last();
                // Each extreme point gets a plane normal to its sorting direction, giving a pair
                // of planes for each of the right, up and depth axes.
                var aLeftPlane = PlaneRevit.CreateByNormalAndOrigin(rightD, aLeft);
                var bRightPlane = PlaneRevit.CreateByNormalAndOrigin(rightD, bRight);

                var c1 = PlaneRevit.CreateByNormalAndOrigin(upD, aBottom);
                var c2 = PlaneRevit.CreateByNormalAndOrigin(upD, bTop);

                var downPlane = PlaneRevit.CreateByNormalAndOrigin(viewD, first);
                var upPlane = PlaneRevit.CreateByNormalAndOrigin(viewD, lst);
                // The planes through the first points of each sort meet at one corner of a box
                // aligned to the view axes. The planes through the last points meet at the
                // opposite corner.
                var wCLeftA = aLeftPlane.Intersect(c1.Intersect(downPlane), Constants.AngleTolerance);
                var rightD2 = bRightPlane.Intersect(c2.Intersect(upPlane), Constants.AngleTolerance);
                // If the two corners coincide within 1e-05, as with a single point, no zoom is
                // applied.
                if (!wCLeftA.IsAlmostEqualTo(rightD2, 1e-05))
                {
                    var large = wCLeftA.DistanceTo(rightD2);
                    var upVec = (rightD2 - wCLeftA).Normalize();
                    // Each corner moves outward along the diagonal by a tenth of half its length,
                    // 5% per end: a diagonal of 100 grows by 5 at each end to 110.
                    wCLeftA -= (upVec * large / 2 / 10);
                    rightD2 += (upVec * large / 2 / 10);
                    uiv.ZoomAndCenterRectangle(wCLeftA, rightD2);
                }
            }
        }

        /// <summary>
        /// 获取平面视图在视图窗口从上往下看的居中位置。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="vPlan"></param>
        /// <returns>若不能居中则返回 null 。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ PlanFovCenter(UIView uiv, ViewPlan vPlan)
        {
            uiv.AssertNotNullAndValid("uiv");
            vPlan.AssertNotNullAndValid("vPlan");
            if (uiv.ViewId != vPlan.Id) throw new Exception("视图窗口与平面视图的ID不一致。");
            // Any element of the view with a location can contribute to the centre.
            var locationPoss = vPlan.GetLocationElems();
            if (locationPoss.Any())
            {
                var rect = uiv.ToRectangle3D(vPlan);
                // Null, invalid or location-less elements are skipped, and only elements whose
                // location centre lies in the window rectangle are kept. The average of their
                // centres is returned, or null if none remain.
                var points = locationPoss.Where(e => e != null && e.IsValidObject && e.Location != null)
                    .Where(e => rect.Contains(e.LocationCenterFast(), Constants.Epsilon)).ToArray()
                    .Select(e => e.LocationCenterFast());
                if (points.Any()) return XyzExtensions.AverageCenter(points);
                return null;
            }
            return null;
        }

        /// <summary>
        /// 获取剖面视图显示时居中显示视野范围的点位置。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="vSec"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ SectionFovCenter(UIView uiv, ViewSection vSec)
        {
            uiv.AssertNotNullAndValid("uiv");
            vSec.AssertNotNullAndValid("vSec");
            if (uiv.ViewId != vSec.Id) throw new Exception("视图窗口与立面视图的ID不一致。");
            // Uses the same filtering and averaging as PlanFovCenter, applied to the section
            // view's elements and window.
            var locationPoss = vSec.GetLocationElems();
            if (locationPoss.Any())
            {
                var rect = uiv.ToRectangle3D(vSec);
                var points = locationPoss.Where(e => e != null && e.IsValidObject && e.Location != null)
                    .Where(e => rect.Contains(e.LocationCenterFast(), Constants.Epsilon)).ToArray()
                    .Select(e => e.LocationCenterFast());
                if (points.Any()) return XyzExtensions.AverageCenter(points);
                return null;
            }
            return null;
        }

        /// <summary>
        /// 获得三维视图在屏幕上居中时的可能位置。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v3d"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static XYZ ThreeDFovCenter(UIView uiv, View3D v3d)
        {
            uiv.AssertNotNullAndValid("uiv");
            v3d.AssertNotNullAndValid("v3d");
            if (uiv.ViewId != v3d.Id) throw new Exception("视图窗口与三维视图的ID不一致。");
            // Uses the same filtering and averaging as PlanFovCenter, applied to the 3D view's
            // elements and window.
            var locationPoss = v3d.GetLocationElems();
            if (locationPoss.Any())
            {
                var rect = uiv.ToRectangle3D(v3d);
                var points = locationPoss.Where(e => e != null && e.IsValidObject && e.Location != null)
                    .Where(e => rect.Contains(e.LocationCenterFast(), Constants.Epsilon)).ToArray()
                    .Select(e => e.LocationCenterFast());
                if (points.Any()) return XyzExtensions.AverageCenter(points);
                return null;
            }
            return null;
        }

        /// <summary>
        /// 返回尽量居中且尽量平衡视野的情况下，包围整个视图所有类型的元素视图范围大小。
        /// </summary>
        /// <param name="uiDoc"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Outline FovOutline(UIDocument uiDoc, View v)
        {
            uiDoc.AssertValidUiDocument();
            v.AssertNotNullAndValid("v");
            // Looks up the window showing this view, then hands over to the UIView overload.
            var uiv = uiDoc.GetUiView(v);
            return FovOutline(uiv, v);
        }

        /// <summary>
        /// 返回尽量居中且尽量平衡视野的情况下，包围整个视图所有类型的元素视图范围大小。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Outline FovOutline(UIView uiv, View v)
        {
            uiv.AssertNotNullAndValid("uiv");
            v.AssertNotNullAndValid("v");
            if (uiv.ViewId != v.Id) throw new Exception("视图窗口与视图的ID不一致。");
            // Plan, elevation and 3D views are handled; every other view type throws
            // NotSupportedException.
            switch (v.ViewType)
            {
                case ViewType.CeilingPlan:
                case ViewType.FloorPlan:
                case ViewType.EngineeringPlan:
                case ViewType.AreaPlan:
                    return PlanFovOutline(uiv, v as ViewPlan);
                case ViewType.Elevation:
                    // Elevation views are handled as ViewSection, so they go through the section
                    // outline.
                    return SectionFovOutline(uiv, v as ViewSection);
                case ViewType.ThreeD:
                    return ThreeDFovOutline(uiv, v as View3D);
                default:
                    throw new NotSupportedException(@"不能获取该类型的视图的视野中心点：" + v.ViewType);
            }
        }

        /// <summary>
        /// 返回尽量居中且尽量平衡视野的情况下，包围视图视图窗口居中显示时所有元素几何位置点的视图范围大小。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="vPlan"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Outline PlanFovOutline(UIView uiv, ViewPlan vPlan)
        {
            uiv.AssertNotNullAndValid("uiv");
            vPlan.AssertNotNullAndValid("vPlan");
            if (uiv.ViewId != vPlan.Id) throw new Exception("视图窗口与平面视图的ID不一致。");
            // When no element centre lies in the window, there is no centre and the outline is
            // null.
            var center = PlanFovCenter(uiv, vPlan);
            if (center != null)
            {
                var corners = uiv.SortedCorners();
                // AngleOnPlaneTo gives the counterclockwise angle about Z from the view's up
                // direction to world Y. Rotating about the centre by it lines the window up with
                // the world axes, so the X and Y differences of the rotated corners are the
                // window's width and height.
                var angle = vPlan.UpDirection.AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ);
                var trf = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, center);
                var sortedCornersRotate = new Pair<XYZ, XYZ>(trf.OfPoint(corners.First), trf.OfPoint(corners.Second));
                var dimension2 = sortedCornersRotate.Second - sortedCornersRotate.First;
                // The smaller side sets the cube: for a 40 by 20 window, min is 20 and the outline
                // extends 10 from the centre in X, Y and Z.
                var min = (new[] { Math.Abs(dimension2.X), Math.Abs(dimension2.Y) }).Min();
                return new Autodesk.Revit.DB.Outline(center - new XYZ(min / 2, min / 2, min / 2), center + new XYZ(min / 2, min / 2, min / 2));
            }
            return null;
        }

        /// <summary>
        /// 返回尽量居中且尽量平衡视野的情况下，包围视图视图窗口居中显示时所有元素几何位置点的视图范围大小。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="vSec"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Outline SectionFovOutline(UIView uiv, ViewSection vSec)
        {
            uiv.AssertNotNullAndValid("uiv");
            vSec.AssertNotNullAndValid("vSec");
            if (uiv.ViewId != vSec.Id) throw new Exception("视图窗口与立面视图的ID不一致。");
            var center = SectionFovCenter(uiv, vSec);
            if (center != null)
            {
                var corners = uiv.SortedCorners();
                var dimension = corners.Second - corners.First;
                var line1Up = Line.CreateUnbound(corners.First, XYZ.BasisZ);
                var line1Comple = Line.CreateUnbound(corners.First, new XYZ(dimension.X, dimension.Y, 0));
                // AngleOnPlaneTo returns a counterclockwise angle about Z between 0 and 2 pi, so
                // the rotation at the centre carries the view's facing direction onto world Y.
                var angle = (-vSec.ViewDirection).AngleOnPlaneTo(XYZ.BasisY, XYZ.BasisZ);// between 0 and 2 pi
                var trf = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, center);
                var sortedCornersRotate= new Pair<XYZ, XYZ>(trf.OfPoint(corners.First),trf.OfPoint(corners.Second));
                var dimension2 = sortedCornersRotate.Second - sortedCornersRotate.First;
                // A rotation about Z leaves Z unchanged, so the Z difference is the window height.
                // Once the facing direction lies along Y, the X difference is the width; the
                // smaller of the two sets the cube side.
                var min = (new[] { Math.Abs(dimension2.X), Math.Abs(dimension2.Z) }).Min();
                // The outline is a cube of side min centred on the section centre, the same shape
                // the plan case returns.
                return new Autodesk.Revit.DB.Outline(center - new XYZ(min / 2, min / 2, min / 2), center + new XYZ(min / 2, min / 2, min / 2));
            }
            return null;
        }

        /// <summary>
        /// 返回依赖视图窗口尺寸的视野居中时，视图窗口所有包围元素几何位置点的范围的视野范围的大小。
        /// </summary>
        /// <param name="uiv"></param>
        /// <param name="v3d"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Autodesk.Revit.DB.Outline ThreeDFovOutline(UIView uiv, View3D v3d)
        {
            uiv.AssertNotNullAndValid("uiv");
            v3d.AssertNotNullAndValid("v3d");
            if (uiv.ViewId != v3d.Id) throw new Exception("视图窗口与三维视图的ID不一致。");
            var center = ThreeDFovCenter(uiv, v3d);
            if (center != null)
            {
                var corners = uiv.SortedCorners();
                var upD = v3d.UpDirection;
                var rightD = v3d.RightDirection;
                // Both corners are projected onto lines through the first corner along up and
                // right. The distances between the projections are the window's height and width
                // in view axes, with no rotation needed.
                var line1 = Line.CreateUnbound(corners.First, upD);
                var line2 = Line.CreateUnbound(corners.First, rightD);
                var min = (new[] {  
                    line1.UnboundProject(corners.First).DistanceTo(line1.UnboundProject(corners.Second)),
                    line2.UnboundProject(corners.First).DistanceTo(line2.UnboundProject(corners.Second)),
                }).Min();
                // As in the other handlers, the smaller extent becomes the side of a cube centred
                // on the 3D view's centre.
                return new Autodesk.Revit.DB.Outline(center - new XYZ(min / 2, min / 2, min / 2), center + new XYZ(min / 2, min / 2, min / 2));
            }
            return null;
        }
        #endregion

        #endregion
    }
}
