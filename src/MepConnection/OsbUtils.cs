/*
 * Helpers for offsetting or bending MEP curves around obstacles ("偏移/翻弯"), plus a deferred warning
 * that is shown once after such work. Each obstacle is first screened with an outline overlap test
 * along the survey direction. It is then cut by five planes around the main element: the bottom
 * plane, two side planes and two end planes. The points on the remaining edges are returned, and
 * callers can project them onto a center plane with PointsOnCenterPlane. The ranking methods pick
 * the route or curve whose direction is shared by the most others. The two static warning fields
 * are process-wide state: SetShowWarning arms them and TryShowWarning consumes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MepConnection
{
	public static class OsbUtils
	{
		/// <summary>
		/// Set by SetShowWarning and cleared on every TryShowWarning call, so one warning is
		/// reported at most once.
		/// </summary>
		private static bool _showWarning;
		private static string _warningInfo;

		/// <summary>
		/// A null message is stored as an empty string, so the dialog text is then empty.
		/// </summary>
		public static void SetShowWarning(string msg = null)
		{
			_showWarning = true;
			if (msg == null)
			{
				msg = string.Empty;
			}
			_warningInfo = msg;
		}

		/// <summary>
		/// Showing the dialog is wrapped so that the flag and message are reset even if
		/// TaskDialog.Show throws.
		/// </summary>
		public static void TryShowWarning()
		{
			try
			{
				if (_showWarning)
				{
					TaskDialog.Show(Locale.Application.AppName, _warningInfo ?? "提交偏移/翻弯时存在警告信息");
				}
			}
			finally
			{
				_showWarning = false;
				_warningInfo = null;
			}
		}

		/// <summary>
		/// 获取构件在与 bendSideVec 垂直时, 与 bendSideVec 向平行的半高度.
		/// </summary>
		internal static double GetHalfHeight(MEPCurve elem, XYZ sideVec, SizeType sizeType)
		{
			// A round section is symmetric, so the side direction does not matter and the radius
			// is returned.
			if (elem.IsRound())
			{
				return elem.GetDiameter(sizeType) / 2;
			}
			// The side vector is classified against the element's own axes: Top or Bottom yields
			// half the height, and Left or Right yields half the width.
			var sideOrient = elem.GetSelfSideOrient(sideVec);
			switch (sideOrient)
			{
			case RevitOrient.Top:
			case RevitOrient.Bottom: return elem.GetHeight(sizeType) / 2;
			case RevitOrient.Right:
			case RevitOrient.Left: return elem.GetWidth(sizeType) / 2;
			// Any other orientation throws, for example a side vector along the element's own
			// front direction.
			default: throw Common.ExceptionHelper.ArgumentOutOfRange(nameof(sideOrient), sideOrient.ToString());
			}
		}

		internal static Plane GenCenterPlane(MEPCurve mainElem, XYZ bendSideVec)
		{
			var midPoint = mainElem.Midpoint();
			var vec = mainElem.GetSelfDirection(RevitOrient.Front);
			// The plane passes through the midpoint and contains both the element's front
			// direction and the side vector, so it splits the section along that side.
			return PlaneRevit.CreateByOriginAndBasis(midPoint, vec, bendSideVec);
		}

		internal static List<Plane> GenEndPlanes(ElemWrap mainWrap)
		{
			if (mainWrap.Elem.IsRegularMep())
			{
				var mep = mainWrap.Elem as MEPCurve;
				var vec = mep.GetDirectionVector();
				var line = mep.GetLine();
				var start = line.GetEndPoint(0);
				var end = line.GetEndPoint(1);
				// The start plane's normal runs along the curve direction and the end plane's
				// normal runs against it, so both normals point into the segment.
				var plane0 = PlaneRevit.CreateByNormalAndOrigin(vec, start);
				var plane1 = PlaneRevit.CreateByNormalAndOrigin(-vec, end);
				return new List<Plane> {plane0, plane1};
			}
			throw Common.ExceptionHelper.ArgumentWrongType(nameof(mainWrap), mainWrap.Elem.GetType().FullName, typeof(MEPCurve));
		}

		internal static List<Plane> GenSidePlanes(ElemWrap mainWrap, XYZ bendSideVec, SizeType sizeType)
		{
			if (mainWrap.Elem.IsRegularMep())
			{
				var mep = mainWrap.Elem as MEPCurve;
				var solid = sizeType == SizeType.Insulation
					? mainWrap.GetInsulationSolid() ?? mainWrap.GetUnionSolid()
					: mainWrap.GetUnionSolid();
				var selfDir = mep.GetDirectionVector();
				// The cross product gives the direction perpendicular to both the bend side and
				// the axis, which is the sideways width direction.
				var surveyDir = (bendSideVec.CrossProduct(selfDir)).Normalize();
				// Each of the two extreme points of the solid along that direction anchors one
				// side plane, and the two planes carry opposite normals.
				var pair = solid.ClosestFarthestPoints(surveyDir);
				var plane0 = PlaneRevit.CreateByNormalAndOrigin(surveyDir, pair.First);
				var plane1 = PlaneRevit.CreateByNormalAndOrigin(-surveyDir, pair.Second);
				return new List<Plane> {plane0, plane1};
			}
			throw Common.ExceptionHelper.ArgumentWrongType(nameof(mainWrap), mainWrap.Elem.GetType().FullName, typeof(MEPCurve));
		}

		internal static Plane GenBottomPlane(ElemWrap mainWrap, XYZ bendSideVec, double netHeight, SizeType sizeType)
		{
			// With SizeType.Insulation the insulation solid is used when present, otherwise the
			// union solid.
			var solid = sizeType == SizeType.Insulation
				? mainWrap.GetInsulationSolid() ?? mainWrap.GetUnionSolid()
				: mainWrap.GetUnionSolid();
			if (mainWrap.Elem.IsRegularMep())
			{
				var pair = solid.ClosestFarthestPoints(bendSideVec);
				// The origin is moved netHeight against the side vector. For example, with a side
				// vector of (0,0,1), a first point at z=10 and a netHeight of 0.5, the origin ends
				// up at z=9.5.
				var plane = PlaneRevit.CreateByNormalAndOrigin(bendSideVec, pair.First - bendSideVec * netHeight);
				return plane;
			}
			throw Common.ExceptionHelper.ArgumentWrongType(nameof(mainWrap), mainWrap.Elem.GetType().FullName, typeof(MEPCurve));
		}

		/// <summary>
		/// 将点列投影到中间平面上, 投影方向为垂直于 mainElem 构件中间平面中 uiSideOrient 所指方法的.
		/// 假设, 点列位于 mainElem 的空间中, 但是偏离了该构件的中间平面.
		/// </summary>
		internal static Pair<List<XYZ>, List<XYZ>> PointsOnCenterPlane(List<XYZ> points, MepNetworkRoute route, RevitOrient uiSideOrient, XYZ rayDir = null)
		{
			// Null points throw. An empty list returns a pair whose two members are the same empty
			// list instance.
			points.AssertNotNull(nameof(points));
			if (points.Any())
			{
				// Points are projected onto the center planes of the first and last parallel
				// elements, giving one list per outer element. A route without a parallel
				// direction throws.
				if (route.GetParallelDirection() != null)
				{
					var networkElem0 = route.GetParallelElems().First();
					var networkElem1 = route.GetParallelElems().Last();
					var pts0 = PointsOnCenterPlane(points, networkElem0, uiSideOrient, rayDir);
					var pts1 = PointsOnCenterPlane(points, networkElem1, uiSideOrient, rayDir);
					return new Pair<List<XYZ>, List<XYZ>>(pts0, pts1);
				}
				throw new InvalidOperationException("管网路径的主方向为空");
			}
			var emptyNew = new List<XYZ>();
			return new Pair<List<XYZ>, List<XYZ>>(emptyNew, emptyNew);
		}

		/// <summary>
		/// 将点列投影到中间平面上, 投影方向为垂直于 mainElem 构件中间平面中 uiSideOrient 所指方法的.
		/// 假设, 点列位于 mainElem 的空间中, 但是偏离了该构件的中间平面.
		/// </summary>
		internal static List<XYZ> PointsOnCenterPlane(List<XYZ> points, MEPCurve mainElem, RevitOrient uiSideOrient, XYZ rayDir = null)
		{
			points.AssertNotNull(nameof(points));
			mainElem.AssertRegularMep();
			if (points.Any())
			{
				var newPoints = new List<XYZ>();
				var surveyDir = mainElem.GetSurveyDirection(uiSideOrient);
				var plane = GenCenterPlane(mainElem, surveyDir);
				foreach (var pt in points)
				{
					// Without a usable ray direction each point is projected orthogonally;
					// otherwise it is mapped along rayDir.
					if (rayDir == null || rayDir.IsZeroLength())
					{
						var pt2 = pt.Project(plane);
						// Points that cannot be mapped are dropped, so the result can be shorter
						// than the input and indexes need not match.
						if (pt2 != null)
						{
							newPoints.Add(pt2);
						}
					}
					else
					{
						var pt2 = pt.PointMapToPlane(plane, rayDir);
						if (pt2 != null)
						{
							newPoints.Add(pt2);
						}
					}
				}
				return newPoints;
			}
			return new List<XYZ>();
		}

		internal static List<XYZ> CalcObstSolidPoints
			(List<MepNetworkRoute> routes, List<ElemWrap> obstWraps, double netHeight, RevitOrient uiSideOrient, SizeType sizeType)
		{
			var result = new List<XYZ>();
			foreach (var route in routes)
			{
				var ptList = CalcObstSolidPoints(route, obstWraps, netHeight, uiSideOrient, sizeType);
				result.AddRange(ptList);
			}
			return result;
		}

		/// <summary>
		/// A route with no parallel direction contributes no points; otherwise the results of each
		/// of its parallel element wraps are concatenated.
		/// </summary>
		internal static List<XYZ> CalcObstSolidPoints
			(MepNetworkRoute route, List<ElemWrap> obstWraps, double netHeight, RevitOrient uiSideOrient, SizeType sizeType)
		{
			var result = new List<XYZ>();
			var parallelDirection = route.GetParallelDirection();
			if (parallelDirection != null)
			{
				foreach (var wrap in route.GetParalElemWraps())
				{
					var ptList = CalcObstSolidPoints(wrap, obstWraps, netHeight, uiSideOrient, sizeType);
					result.AddRange(ptList);
				}
			}
			return result;
		}

		/// <summary>
		/// 获取指定 obstOutline 为障碍物时, 作用到目标构件 mainElem 上的突出点.
		/// </summary>
		internal static List<XYZ> CalcObstSolidPoints
			(ElemWrap mainWrap, List<ElemWrap> obstWraps, double netHeight, RevitOrient uiSideOrient, SizeType sizeType)
		{
			if (mainWrap.Elem.IsRegularMep())
			{
				var newPoints = new List<XYZ>();
				foreach (var obstWrap in obstWraps)
				{
					var ptList = CalcObstSolidPoints(mainWrap, obstWrap, netHeight, uiSideOrient, sizeType);
					newPoints.AddRange(ptList);
				}
				return newPoints;
			}
			throw Common.ExceptionHelper.ArgumentWrongType(nameof(mainWrap), mainWrap.Elem, mainWrap.Elem.GetType());
		}

		internal static List<XYZ> CalcObstSolidPoints
			(ElemWrap mainWrap, ElemWrap obstWrap, double netHeight, RevitOrient uiSideOrient, SizeType sizeType)
		{
			if (mainWrap.Elem.IsRegularMep())
			{
				var main = mainWrap.Elem as MEPCurve;
				var obstPoints = new List<XYZ>();
				var mainOutline = mainWrap.GetOutline();
				var obstOutline = obstWrap.GetOutline();
				var surveyDir = main.GetSurveyDirection(uiSideOrient);
				// The cheap outline test runs first, so obstacles that cannot overlap along the
				// survey direction skip the solid cutting.
				if (OutLineProjectIntersect(mainOutline, obstOutline, surveyDir))
				{
					var bottomPlane = GenBottomPlane(mainWrap, surveyDir, netHeight, sizeType);
					var planes = new List<Plane> {bottomPlane};
					planes.AddRange(GenSidePlanes(mainWrap, surveyDir, sizeType));
					planes.AddRange(GenEndPlanes(mainWrap));
					var solid = sizeType == SizeType.Insulation
						? obstWrap.GetInsulationSolid() ?? obstWrap.GetUnionSolid()
						: obstWrap.GetUnionSolid();
					// The obstacle solid is cut by each plane in turn. The result can become null,
					// which is why the check below follows.
					foreach (var plane in planes)
					{
						solid = solid.CutByAllowNull(plane);
					}
					if (solid != null && solid.Edges != null)
					{
						foreach (Edge solidEdge in solid.Edges)
						{
							var curve = solidEdge.AsCurve();
							if (curve != null)
							{
								// 只考虑一般情况, 考虑线型
								var line = curve as Line;
								// A line edge is sampled with parameter 1 and any other curve with
								// parameter 100, so curved edges give denser points.
								if (line != null)
								{
									obstPoints.AddRange(line.GetParamPoints(1));
								}
								else
								{
									obstPoints.AddRange(curve.GetParamPoints(100));
								}
							}
						}
					}
				}
				return obstPoints;
			}
			throw Common.ExceptionHelper.ArgumentWrongType(nameof(mainWrap), mainWrap.Elem, mainWrap.Elem.GetType());
		}

		internal static bool OutLineProjectIntersect(Outline outLine1, Outline outLine2, XYZ normal)
		{
			// Both outlines are reduced to their box centers. Outline 2 is then shifted by the
			// negated plane-to-center offset toward the plane through center 1, along the given
			// normal.
			var center1 = (outLine1.MinimumPoint + outLine1.MaximumPoint) / 2;
			var center2 = (outLine2.MinimumPoint + outLine2.MaximumPoint) / 2;
			var plane = PlaneRevit.CreateByNormalAndOrigin(normal, center1);
			var transformVec = -plane.ShortestVectorTo(center2);
			var outLineN = new Outline(outLine2.MinimumPoint + transformVec, outLine2.MaximumPoint + transformVec);
			// The overlap check uses a tolerance of 1e-6. For example, with normal (0,0,1), center
			// 1 at z=0 and center 2 at z=5, outline 2 is shifted by -5 in z before the test.
			return outLineN.Intersects(outLine1, 1e-6);
		}


		/// <summary>
		/// 返回有效的管网路径. 所谓有效的管网路径, 即主方向非空且长度非 0 的管网路径.
		/// </summary>
		internal static IEnumerable<MepNetworkRoute> GetValidRoutes(IEnumerable<MepNetworkRoute> routes)
		{
			// The parallel direction is computed once per route per enumeration. The query is
			// lazy, so it is evaluated again each time the result is enumerated.
			return routes.Select(r => new{route = r, paralDir = r.GetParallelDirection()})
				.Where(x => x.paralDir != null && !x.paralDir.IsZeroLength())
				.Select(x => x.route);
		}

		/// <summary>
		/// 获取最优构件, 排序顺序如下:
		/// 与其他构件的线方向平行个数最多 > 平均各构件对边最宽 > 平均 id 升序
		/// 如果有几个构件直线方向相近, 那么此处会进一步进行判断有几个线方向之间公差在一定范围内.
		/// 这解决了一些管中间心的很小的弯头导致计算最优平行的方向是弯头而导致的计算错误
		/// </summary>
		public static MepNetworkRoute GetMostParalCount(IEnumerable<MepNetworkRoute> routes, SizeType sizeType)
		{
			routes.AssertNotNullOrEmpty(nameof(routes));
			// The key selector enumerates routes again for each route, so the cost is quadratic.
			// Stable ordering keeps input order among full ties.
			return routes.OrderByDescending(r => GetMostParalCount(r, routes))
				.ThenByDescending(r => r.GetAverageRoughness(sizeType))
				.ThenBy(r => r.AverageIdNumber)
				.First();
		}

		/// <summary>
		/// 获取当前这一组有效的网络路径中与 route 平力的构件个数.
		/// </summary>
		private static int GetMostParalCount(MepNetworkRoute route, IEnumerable<MepNetworkRoute> validRoutes)
		{
			// The route itself is counted when it is in the collection. For example, with two
			// routes along X and one along Y, each X route scores 2 and the Y route scores 1.
			var count = 0;
			var dir0 = route.GetParallelDirection();
			if (dir0 != null)
			{
				foreach (var networkRoute in validRoutes)
				{
					var dir1 = networkRoute.GetParallelDirection();
					if (dir1 != null && dir1.IsParallelTo(dir0))
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// 获取最优构件, 排序顺序如下:
		/// 与其他构件的线方向平行个数最多 > 平均各构件对边最宽 > id 升序
		/// 如果有几个构件直线方向相近, 那么此处会进一步进行判断有几个线方向之间公差在一定范围内.
		/// 这解决了一些管中间心的很小的弯头导致计算最优平行的方向是弯头而导致的计算错误
		/// </summary>
		public static MEPCurve GetMostParalCount(IEnumerable<MEPCurve> elems, SizeType sizeType)
		{
			// 此处即使有尺寸为 0 的也没关系.
			elems.AssertNotNullOrEmpty(nameof(elems));
			// The comparer chosen from sizeType ranks curves by section size and serves as the
			// second sort key.
			IComparer<MEPCurve> comparer;
			switch (sizeType)
			{
			case SizeType.Inside: comparer = MepRoughnessComparer.Inside; break;
			case SizeType.Nominal: comparer = MepRoughnessComparer.Nominal; break;
			case SizeType.Outside: comparer = MepRoughnessComparer.Outside; break;
			case SizeType.Insulation: comparer = MepRoughnessComparer.Insulation; break;
			default: throw Common.ExceptionHelper.ArgumentOutOfRange(nameof(sizeType), sizeType.ToString());
			}
			return elems.OrderByDescending(r => GetMostParalCount(r, elems))
				.ThenByDescending(r => r, comparer)
				.ThenBy(r => r.Id.IntegerValue)
				.First();
		}

		/// <summary>
		/// 获取当前这一组构件中与 elem 平力的构件个数.
		/// </summary>
		private static int GetMostParalCount(MEPCurve elem, IEnumerable<MEPCurve> elems)
		{
			if (!elem.IsRegularMep())
			{
				return 0;
			}
			// Unlike the route version, the element itself is excluded from its own count. A
			// non-regular element always scores 0, and non-regular others are never counted.
			return elems.Count(x => x.IsRegularMep() && x.Id != elem.Id && x.IsCenterParallelTo(elem));
		}
	}
}
