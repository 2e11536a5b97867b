/*
 * Extension methods on Revit Element, plus one on HostObject, for reading location curves,
 * lengths, categories, levels, solids and schema data. Most members pass their arguments straight
 * to ElementUtils or ElemSolidUtils. The rest compute their result here from Location, Category,
 * Id or the owning Document. Several members build on GetCurve, which reads Location as a
 * LocationCurve: GetArc, GetLine, GetLength, GetApproximateLength and SetLine. So an element with
 * no curve location yields null or a length of 0 through all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using Common;
using Common.Collections;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;

using static RevitCommon.NaiveArgumentHelper;

namespace RevitCommon
{
	/// <summary>
	/// Null handling differs by member. GetBuiltInCategory, GetApproximateLength and SameId reject
	/// a null element explicitly. Members that read elem.Location or elem.Document directly throw
	/// NullReferenceException on null. The forwarding members leave null handling to the utility
	/// they call.
	/// </summary>
	public static class ElementExt
	{
		/// <summary>
		/// By the contract annotation, a null hit gives null. A non-null hit with null elems gives
		/// null when getDefault is also null, and may give null when getDefault is supplied. The
		/// actual choice is made in ElementUtils.HitElement.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[ContractAnnotation("hit:null => null;hit:notnull => elems:null, getDefault:null => null;hit:notnull => elems:null, getDefault:notnull => canbenull")]
		public static T HitElement<T>(this T hit, IEnumerable<T> elems, Func<IEnumerable<T>, T> getDefault = null) where T : Element
			=> ElementUtils.HitElement(hit, elems, getDefault);

		/// <summary>
		/// 通过移除组中已固定的构件获取真正可进一步计算的成员。
		/// </summary>
		/// <param name="elems">构件组集合。</param>
		/// <returns>移除后的集合。</returns>
		[ContractAnnotation("elems:null => null")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IEnumerable<T> RemovePinned<T>(this IEnumerable<T> elems) where T : Element => ElementUtils.RemovePinned(elems);

		/// <summary>
		/// Elements are matched by the PathName of their documents, compared ordinally, rather than
		/// by Document reference. Two distinct open documents whose PathName strings are equal
		/// therefore count as the same.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool InSameDocument(this Element x, Element y) => x.Document.PathName.OrdinalEquals(y.Document.PathName);

		/// <summary>
		/// The category id is cast straight to BuiltInCategory. A C# enum cast does not check
		/// membership, so an id that matches no named member still comes back, just as a value
		/// outside the enum.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[ContractAnnotation("elem:null => halt")]
		public static BuiltInCategory GetBuiltInCategory(this Element elem)
		{
			// Validated first, so a null element stops here as the contract annotation says,
			// before elem.Category is read.
			AssertValidElement(elem, nameof(elem));
			var category = elem.Category;
			// Some elements have no Category; they map to INVALID instead of throwing.
			if (category == null) return BuiltInCategory.INVALID;
			return (BuiltInCategory) category.Id.IntegerValue;
		}

		/// <summary>
		/// 删除构件。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>被删除构件的 ID 集合。</returns>
		[ContractAnnotation("elem:null => null")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ICollection<ElementId> Delete(this Element elem) => ElementUtils.Delete(elem);

		/// <summary>
		/// Unlike GetLength, this overload checks for null explicitly and reports
		/// ArgumentNullException with the parameter name.
		/// </summary>
		[ContractAnnotation("elem:null => halt")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static double GetApproximateLength(this Element elem)
		{
			if (elem == null) throw new ArgumentNullException(nameof(elem));

			var curve = elem.GetCurve();
			// A point-based element, or one with no location, has no curve and measures 0. A
			// result of 0 therefore does not tell a missing curve from a curve of zero length.
			if (curve == null) return 0;

			// ApproximateLength is Revit's cheaper estimate; GetLength below uses the exact
			// Curve.Length.
			return curve.ApproximateLength;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static double GetLength(this Element elem)
		{
			// There is no null check, so a null elem fails with NullReferenceException inside
			// GetCurve.
			var curve = elem.GetCurve();
			if (curve == null) return 0;
			return curve.Length;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsMatch([CanBeNull] this Element elem, [CanBeNull] Predicate<Element> predicate)
		{
			// A null predicate accepts everything, including a null element. Otherwise the
			// element, possibly null, is passed to the predicate as is.
			return predicate == null || predicate(elem);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsMatch([CanBeNull] this Element elem, [CanBeNull] ISelectionFilter filter)
		{
			// Same rule as the predicate overload: no filter means a match. Only AllowElement is
			// consulted, never AllowReference.
			return filter == null || filter.AllowElement(elem);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[ContractAnnotation("elem:null => halt; other:null => halt")]
		public static bool SameId(this Element elem, Element other)
		{
			elem.AssertNotNull(nameof(elem));
			other.AssertNotNull(nameof(other));

			// This compares ElementIds only. Ids are unique just within one document, so elements
			// from two documents can compare equal; pair this with InSameDocument when that
			// matters.
			return elem.Id == other.Id;
		}

		/// <summary>
		/// 判断一个构件是否存在指定的数据 Schema GUID。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <param name="guid">Schema 的 GUID。</param>
		/// <returns>
		/// 一个构件是否存在指定的数据 Schema GUID。
		/// </returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool ExistsSchemaGuid(this Element elem, Guid guid)
		{
			// GetEntitySchemaGuids lists the GUIDs of the schemas whose entities are stored on the
			// element.
			var guidList = elem.GetEntitySchemaGuids();
			// A null or empty list returns false early, so Contains is never called on null.
			if (guidList == null || guidList.IsEmpty()) return false;

			return guidList.Contains(guid);
		}

		/// <summary>
		/// 获取构件的分析线。
		/// </summary>
		/// <param name="elem">An element.</param>
		/// <returns>The analytical curve of the element.</returns>
		[ContractAnnotation("elem:null => null")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Curve GetAnalyCurve(this Element elem) => ElementUtils.GetAnalyCurve(elem);

		/// <summary>
		/// 获取构件的各种分析线。
		/// </summary>
		/// <param name="elem">A structural component.</param>
		/// <param name="curveType">The type of the analytical curves.</param>
		[ContractAnnotation("elem:null => null")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IList<Curve> GetAnalyCurves(this Element elem,
			AnalyticalCurveType curveType = AnalyticalCurveType.ActiveCurves)
			=> ElementUtils.GetAnalyCurves(elem, curveType);

		/// <summary>
		/// 获取元素图元的曲线定位线。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>构件的曲线定位线。</returns>
		/// <remarks>
		/// 注意不要把本方法的结果再转换为类型强制转换后的曲线。
		/// </remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Curve GetCurve(this Element elem) => (elem.Location as LocationCurve)?.Curve;

		/// <summary>
		/// 获取元素图元的弧线定位线。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>构件的弧线定位线。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Arc GetArc(this Element elem) => elem.GetCurve() as Arc;

		/// <summary>
		/// 获取元素图元的直线定位线。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>构件的直线定位线。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Line GetLine(this Element elem) => elem.GetCurve() as Line;

		/// <summary>
		/// 适用于直线的定位线构件设置新定位线。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <param name="line">构件的定位线。</param>
		/// <remarks>
		///		<para>构件的定位线必须是直线，否则抛出异常。</para>
		///		<para>新直线与原定位线方向夹角为钝角时，此成员会主动调整新直线的方向。</para>
		/// </remarks>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Obsolete("不要使用这种方法改变一个图元的位置，会造成生成模型问题")]
		public static void SetLine(this Element elem, Line line)
		{
			// Only a straight LocationCurve qualifies. An arc location, a point location or no
			// location all make GetLine return null and lead to the exception below.
			Line elemLine = elem.GetLine();
			if (elemLine == null) throw new ArgumentException("位置的 Location 非直线。");

			// AngleTo returns an angle from 0 to π. Example: the old direction is (1,0,0) and the
			// new line runs from (10,0,0) to (0,0,0), so its direction is (-1,0,0). The angle is
			// π, which is obtuse, so the line is reversed to run from (0,0,0) to (10,0,0). The
			// element then keeps its original orientation.
			var angle = elemLine.Direction.AngleTo(line.Direction);
			if (angle.IsObtuseAngle(Constants.AngleTolerance)) line = line.GetReversed();
			var locationCurve = elem.Location as LocationCurve;
			// Assigning Curve changes the model, so Revit requires an open transaction here. The
			// null check always passes after GetLine succeeded, since that already proved Location
			// is a LocationCurve.
			if (locationCurve != null) locationCurve.Curve = line;
		}

		/// <summary>
		/// 适用于直线的定位线构件设置新定位线。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <param name="point1">构件新的定位线端点1。</param>
		/// <param name="point2">构件新的定位线端点2。</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Obsolete("不要使用这种方法改变一个图元的位置，会造成生成模型问题")]
		public static void SetLine(this Element elem, XYZ point1, XYZ point2)
		{
			// Line.CreateBound throws when the two points are closer than Revit's short-curve
			// tolerance, so this overload fails before SetLine is reached.
			var line = Line.CreateBound(point1, point2);
			SetLine(elem, line);
		}

		/// <summary>
		/// 获取图元的定位点。
		/// </summary>
		/// <param name="e">图元。</param>
		/// <returns>图元的定位点。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static XYZ LocationCenterFast(this Element e) => ElementUtils.LocationCenterFast(e);

		/// <summary>
		/// 获取构件定位点。
		/// </summary>
		/// <param name="e">构件。</param>
		/// <returns>构件的位置点。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IEnumerable<XYZ> GetPointsByLocationFast(this Element e)
			=> ElementUtils.GetPointsByLocationFast(e);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static ElementId GetLevelId(this Element elem) => ElementUtils.GetLevelId(elem);

		/// <summary>
		/// 获取与构件相关的标高。
		/// </summary>
		/// <param name="elem">构件。</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static List<Level> GetReferLevels(this Element elem) => ElementUtils.GetReferLevels(elem);

		/// <summary>Return the family instances hosted by this element.</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static IEnumerable<FamilyInstance> GetHosted(this HostObject ho) =>
			new FilteredElementCollector(ho.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(fi => fi.Host?.Id == ho.Id);

		/// <summary>
		/// 获取图元的来源几何数据。
		/// </summary>
		/// <param name="elem">图元。</param>
		/// <returns>图元的几何数据来源。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static GeometrySource GetGeometrySource(this Element elem) => ElemSolidUtils.GetGeometrySource(elem);

		/// <summary>
		/// 获取构件几何实体。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>构件的几何实体。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static IList<Solid> GetSolids(this Element elem)
		{
			GeometrySource _;
			// The geometry source reported by the two-argument overload is discarded. Callers that
			// need to know where the solids came from should call that overload directly.
			return GetSolids(elem, out _);
		}

		/// <summary>
		/// 获取构件几何实体。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>构件的几何实体。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static IList<Solid> GetSolids(this Element elem, out GeometrySource geoSource) => ElemSolidUtils.GetSolids(elem, out geoSource);

		/// <summary>
		/// 获取构件联合实体。
		/// </summary>
		/// <param name="elem">构件。</param>
		/// <returns>构件的联合实体。</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		[System.Diagnostics.DebuggerStepThrough]
		public static Solid GetUnionSolid(this Element elem) => ElemSolidUtils.GetUnionSolid(elem);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static IList<Solid> GetOriginalSolids(this Element elem) => ElemSolidUtils.GetOriginalSolids(elem);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Family GetFamily(this Element elem) => ElementUtils.GetFamily(elem);

		public static void ApplyTransform(this Element elem, Transform transform, XYZ location = null)
		{
			// A null location is passed through unchanged; how it is treated is left to
			// ElementUtils.ApplyTransform.
			ElementUtils.ApplyTransform(elem, transform, location);
		}
	}
}
