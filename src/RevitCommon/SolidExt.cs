/*
 * Extends Revit solids and elements with geometry queries: picking planar faces by direction,
 * crossing a line with faces, sampling edges for extreme points, and null-tolerant Boolean
 * intersect, union and cut. GetSolid is the main entry point; it picks a private reader by element
 * class and built-in category, reads Fine-detail geometry, unwraps a GeometryInstance when needed,
 * and merges qualifying solids through UnionSolid. IsValid is the shared gate, and because it
 * treats null as invalid, the merging loops can start their accumulator at null. Unsupported
 * categories make GetSolid throw rather than return null.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Provides Revit solid's extendsion on many applications.
    /// </summary>
    public static partial class SolidExt
    {
        #region Extensions

        /// <summary>
        /// Get the planar face parallel to the line that lies closest to one of its end points.
        /// </summary>
        /// <param name="solid">Solid.</param>
        /// <param name="line">The bound line.</param>
        /// <param name="index">The index: 0 for getting the first end point, 1 for getting the second end point. </param>
        /// <returns>Planar face.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlanarFace GetCrossSection(this Solid solid, Line line, int index = 0) {
            // Both arguments are checked before iterating, because an unbound line has no end
            // points to measure from.
            solid.AssertNotNull("solid");
            line.AssertBound("line");
            // index picks the reference end: 0 is the start and 1 is the end of the bound line.
            XYZ xyz = line.GetEndPoint(index);
            PlanarFace face = null;
            int i = 0;
            double dist = 0;
            foreach (Face face2 in solid.Faces) {
                if (face2 != null) {
                    PlanarFace face3 = face2 as PlanarFace;
                    // Only planar faces whose normal is parallel to the line direction qualify,
                    // which means faces lying across the line. The distance is measured from the
                    // face's Origin, not from the nearest point on the face.
                    if ((face3 != null) && face3.FaceNormal.IsParallelTo(line.Direction)) {
                        double distance = face3.Origin.DistanceTo(xyz);
                        // The first match seeds dist, so no sentinel value is needed. Later faces
                        // win only on a strict less-than, so ties follow the order of solid.Faces.
                        // Example: origins at 2.0 and then 0.5 from the end point give the 0.5
                        // face.
                        if (i++ == 0) {
                            dist = distance;
                            face = face3;
                        } 
                        else if (distance < dist) {
                            dist = distance;
                            face = face3;
                        }
                    }
                }
            }
            return (face == null) ? null : face;
        }

        /// <summary>
        /// Get Face by a specified direction.
        /// </summary>
        /// <param name="solid">Solid.</param>
        /// <param name="direction">PlanarFace's direction.</param>
        /// <returns>Planar face whose Normal has the same direction with the specified one.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static PlanarFace GetFace(this Solid solid, XYZ direction)
        {
            solid.AssertNotNull("solid");
            // A zero direction is rejected up front because no face normal could share its
            // direction.
            direction.AssertNotZeroVector("direction");
            // Returns the first planar face in solid.Faces whose normal matches. If several faces
            // qualify, the enumeration order decides which one is returned; if no planar face
            // points that way, the result is null.
            foreach (Face face in solid.Faces)
            {
                if (face != null)
                {
                    var planarFace = face as PlanarFace;
                    if (planarFace != null && planarFace.FaceNormal.IsSameDirectionAs(direction))
                    {
                        return planarFace;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Solid and line intersection.
        /// </summary>
        /// <param name="solid">Solid.</param>
        /// <param name="line">Line.</param>
        /// <returns>Pairs of XYZ and associated faces.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static System.Collections.Generic.IList<Wintellect.PowerCollections.Pair<XYZ, Face>> Intersect(this Solid solid, Line line)
        {
            // Faces whose result is anything other than Overlap contribute nothing, so the list
            // holds at most one entry per face and may be empty.
            var results = new System.Collections.Generic.List<Wintellect.PowerCollections.Pair<XYZ, Face>>();
            foreach (Face face in solid.Faces)
            {
                // An Overlap result means the line crosses the face; only the first hit point of
                // each face is kept.
                SetComparisonResult setCompareResult = face.Intersect(line, out IntersectionResultArray resultArr);
                if (setCompareResult == SetComparisonResult.Overlap)
                {
                    var ixnResult = resultArr[0];
                    var result = Pair.Create(ixnResult.XYZPoint, face);//定义相交点和相交的面
                    results.Add(result);
                }
            }
            return results;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValid(this Solid sld) {
            // This is null-safe because it is an extension method, so a null solid gives false
            // instead of throwing. A solid must have at least one edge, at least one face and a
            // volume above the IsPositive tolerance. IntersectSolid, UnionSolid and CutBy run
            // their Boolean calls only on solids that pass.
            return (sld != null)
                && (sld.Edges != null && (!sld.Edges.IsEmpty))
                && (sld.Faces != null && (!sld.Faces.IsEmpty))
                && (sld.Volume.IsPositive());
        }       
        /// <summary>
        /// Samples every edge curve of the solid and returns the point lowest along dir as First
        /// and the point highest along dir as Second. dir need not be unit length, because only the
        /// sign of each dot product is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Wintellect.PowerCollections.Pair<XYZ, XYZ> ClosestFarthestPoints(this Solid solid, XYZ dir, int num = 100) {
            solid.AssertValidSolid();
            dir.AssertNotZeroVector("dir");
            // Both points start null and are seeded with the first sampled point, so the pair
            // stays null only if no edge yields a point.
            XYZ mostCloseXyz = null, mostFarawayXyz = null;
            foreach (Edge edge in solid.Edges) {
                var crv = edge.AsCurve();
                if (crv != null && crv.Length.IsPositive()) {
                    // Parameters are normalized, so samples fall at 0, 1/num, 2/num and so on
                    // while j stays at or below 1; with num = 100 that is about 101 points per
                    // edge. With num = 0 the step is infinite, so only parameter 0 is sampled.
                    double step = 1.0 / num;
                    double j = 0.0;
                    do {
                        var p = crv.Evaluate(j, true);
                        if (p != null) {
                            if (mostCloseXyz == null) {
                                mostCloseXyz = p;
                            } else {
                                // A positive dot means the current closest point lies further
                                // along dir than p, so p replaces it. Example: dir (0,0,1),
                                // current z = 5 and p at z = 3 give rem z = 2 and dot 2, so p
                                // becomes the closest point.
                                var rem = mostCloseXyz - p;
                                var dt = dir.DotProduct(rem);
                                if (dt.IsPositive()) {
                                    mostCloseXyz = p;
                                }
                            }
                            if (mostFarawayXyz == null) {
                                mostFarawayXyz = p;
                            } else {
                                // This mirrors the closest test: p replaces the farthest point
                                // only when it lies further along dir beyond the IsPositive
                                // tolerance, so near-ties keep the point found first.
                                var rem = p - mostFarawayXyz;
                                var dt = dir.DotProduct(rem);
                                if (dt.IsPositive()) {
                                    mostFarawayXyz = p;
                                }
                            }
                        }
                        j += step;
                    } while (j <= 1.0);
                }
            }
            return Pair.Create(mostCloseXyz, mostFarawayXyz);
        }
        /// <summary>
        /// Get the intersection part of two solid objects.
        /// </summary>
        /// <param name="main">Main solid.</param>
        /// <param name="other">Other solid.</param>
        /// <returns>The intersected part.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Solid IntersectSolid(this Solid main, Solid other) {
            // If either input fails IsValid, including a null input, the result is null and the
            // Boolean operation is never called.
            if (main.IsValid() && other.IsValid()) {
                return BooleanOperationsUtils.ExecuteBooleanOperation(main, other, BooleanOperationsType.Intersect);
            } else {
                return null;
            }
        }

        /// <summary>
        /// The union set of two solids.
        /// </summary>
        /// <param name="main">Main solid.</param>
        /// <param name="other">Other solid.</param>
        /// <returns>The union part.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Solid UnionSolid(this Solid main, Solid other) {
            // A valid solid paired with an invalid or null one is returned as is. This lets
            // callers start an accumulator at null: null.UnionSolid(a) returns a, and the next
            // call unions a with b. If both are invalid, the result is null.
            if (main.IsValid() && (!other.IsValid())) {
                return main;
            } else if (!main.IsValid() && other.IsValid()) {
                return other;
            } else if (!main.IsValid() && !other.IsValid()) {
                return null;
            } else {
                return BooleanOperationsUtils.ExecuteBooleanOperation(main, other, BooleanOperationsType.Union);
            }
        }

        /// <summary>
        /// Boolean function of difference.
        /// </summary>
        /// <remarks>
        /// 此处与Revit API原生的Solid对象处理函数不同，当Solid为空时Revit API会直接返回异常，
        /// 而此处是返回值为空，不会抛出异常。
        /// </remarks>
        /// <param name="sld">需要剪切Solid.</param>
        /// <param name="cutPln">剪切平面.</param>
        /// <returns>The result object of the original solid object cut by a plane.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Solid CutBy(this Solid sld, Plane cutPln) {
            // Invalid or null input gives null; any other solid is cut by the plane through
            // CutWithHalfSpace.
            if (!sld.IsValid()) {
                return null;
            }
            return BooleanOperationsUtils.CutWithHalfSpace(sld, cutPln);
        }

        /// <summary>
        /// Try getting a valid solid object of a specific element.
        /// </summary>
        /// <param name="elem">元素.</param>
        /// <param name="outSolid">Output solid.</param>
        /// <returns>True if success.  False otherwise.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static bool TryGetSolid(this Element elem, out Solid outSolid) {
            // Exceptions from GetSolid, such as the one for unsupported categories or a failed
            // assertion, are not caught here. This method therefore returns false only when
            // GetSolid returns null.
            outSolid = elem.GetSolid();
            if (outSolid == null) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// Get the solid object of a specific element.
        /// </summary>
        /// <param name="elem">Element.</param>
        /// <returns>Solid object of the element.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        public static Solid GetSolid(this Element elem) {
            elem.AssertNotNullAndValid("elem");
            // MEP curves, floors and slab edges are read straight from their Fine-detail element
            // geometry.
            if (elem is MEPCurve || elem is Floor || elem is SlabEdge) {
                return getFromGeometry(elem);
            } 

            else if (elem is Wall) {
                // Stacked walls are read through their member walls; every other wall goes
                // straight to its element geometry.
                var bic = elem.GetBuiltInCategory();
                if (bic == BuiltInCategory.OST_StackedWalls) {
                    var members = (elem as Wall).GetStackedWallMembers();//之所用添加这个方法主要是用于计算Wall类型的几何体块
                    Solid res = null;
                    // res starts null, so the first valid member solid becomes res and later ones
                    // are unioned in, while members with no solid leave res unchanged. Each member
                    // goes back through GetSolid, so a member that throws ends the whole call.
                    foreach (var member in members) {
                        res = res.UnionSolid(member.GetSolid());
                    }
                    return res;
                } else {
                    return getFromGeometry(elem);
                }
            }
            else {
                var bic = elem.GetBuiltInCategory();
                // Other elements are chosen by built-in category. MEP fittings use the
                // instance-geometry reader that filters by graphics style. Structural columns,
                // framing and columns try element geometry first and fall back to instance
                // geometry. Any other category throws.
                switch (bic) {
                case BuiltInCategory.OST_ConduitFitting:
                case BuiltInCategory.OST_CableTrayFitting:
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_DuctFitting:
                    return getFromAdptFamilySolids(elem as FamilyInstance);
                case BuiltInCategory.OST_StructuralColumns:
                case BuiltInCategory.OST_StructuralFraming:
                case BuiltInCategory.OST_Columns:
                    return getFromGeometryInstance(elem as FamilyInstance);
                default:
                    throw new ArgumentOutOfRangeException("Element.Category", bic.ToString(), @"不支持从该类别的图元中获取几何实体对象");
                }
            }
        }
        #endregion

        #region 私有辅助函数
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static bool TryGetGeometryElement(Element elem, ViewDetailLevel detailLvl, out GeometryElement geoElem)
        {
            // An element without geometry gives false, so callers fall back to their next source.
            geoElem = getGeometry(elem, detailLvl);
            return geoElem != null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static bool TryGetGeometryInstance(FamilyInstance elem, out GeometryInstance geoInst)
        {
            geoInst = getGeometryInstance(elem);
            return geoInst != null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static Solid getFromGeometry(Element elem)
        {
            GeometryElement geoElem = null;
            if (TryGetGeometryElement(elem, ViewDetailLevel.Fine, out geoElem))
            {
                return ExtractSolidsFromGeoElement(geoElem);
            }
            return null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static GeometryElement getGeometry(Element data, ViewDetailLevel detailLvl)
        {
            // References are not computed and non-visible objects are left out, so solids built
            // from this geometry hold only visible objects at the requested detail level.
            return data.get_Geometry(
                       new Options()
                       {
                           ComputeReferences = false,
                           IncludeNonVisibleObjects = false,
                           DetailLevel = detailLvl
                       });
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        private static GeometryInstance getGeometryInstance(FamilyInstance elem)
        {
            GeometryElement geoElem = null;
            if (TryGetGeometryElement(elem, ViewDetailLevel.Fine, out geoElem))
            {
                GeometryInstance geoInst = null;
                // Every top-level object is scanned and the last GeometryInstance found wins; the
                // result is null when the geometry has none.
                foreach(var geObj in geoElem){
                    var geomInst = geObj as GeometryInstance;
                    if(geomInst != null){
                        geoInst = geomInst;
                    }
                }
                return geoInst;
            }
            return null;
        }

        /// <summary>
        /// 从GeometryElement几何表达中提取出Solid对象
        /// </summary>
        /// <param name="geoElem">A GeometryElement instance.</param>
        /// <returns>Solid object.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static Solid ExtractSolidsFromGeoElement(GeometryElement geoElem){
            geoElem.AssertNotNull("geoElem");
            // geoSolid starts null and grows through UnionSolid, so one qualifying solid is
            // returned as is and several are merged. Solids without positive volume or without
            // edges are skipped, so they never reach the Boolean union; if nothing qualifies, the
            // result is null.
            Solid geoSolid = null;
            foreach (var obj in geoElem)
            {
                var solid = obj as Solid;
                if (solid != null && solid.Volume.IsPositive() && solid.Edges.Size > 0)
                {
                    geoSolid = geoSolid.UnionSolid(solid);
                }
            }
            return geoSolid;
        }

        /// <summary>
        /// Get a solid from the family instance.
        /// </summary>
        /// <param name="elem">FamilyInstance or its sub-instances.</param>
        /// <returns>A solid around the family instance.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static Solid getFromGeometryInstance(FamilyInstance elem)
        {
            GeometryElement geoElem = null;
            if (TryGetGeometryElement(elem, ViewDetailLevel.Fine, out geoElem))
            {
                // The element's own geometry is tried first, and the instance geometry is
                // unwrapped only when that yields no solid.
                Solid geoSolid = ExtractSolidsFromGeoElement(geoElem);
                GeometryInstance geoInst;
                //这里有看官网文档提及GeometryInstance，并在网上查询，实践发现Structural Frames等结构类族必须先通过GeometryInstance才能访问几何数据
                if (geoSolid == null && TryGetGeometryInstance(elem, out geoInst))
                    return ExtractSolidsFromGeoElement(geoInst.GetInstanceGeometry());
                else
                    return geoSolid;
            }
            else
                return null;
        }

        /// <summary>
        /// Get a valid solid from the MEP fitting family instance.
        /// </summary>
        /// <param name="elem">FamilyInstance or its sub-instances.</param>
        /// <returns>The solid of an MEP fitting family instance.</returns>
        [MethodImpl( MethodImplOptions.NoInlining )]
        private static Solid getFromAdptFamilySolids(FamilyInstance elem)
        {
            // Elements outside the MEP fitting set are rejected before any geometry is read.
            if (!ElementPredicates.IsMepFitting(elem))
            {
                throw new InvalidCategoryException(elem.GetBuiltInCategory());
            }
            GeometryInstance geoInst = null;
            if (TryGetGeometryInstance(elem, out geoInst))
            {
                var doc = elem.Document;
                Solid res = null;
                // GetInstanceGeometry returns the family geometry placed by the instance
                // transform. Of the positive-volume solids, only those whose GraphicsStyleId is
                // null, invalid or not resolvable in the document are kept. Each kept solid
                // overwrites res, so the last one is returned rather than a union.
                foreach (var geo in geoInst.GetInstanceGeometry())
                {
                    var solid = geo as Solid;
                    if (solid != null && solid.Volume.IsPositive())
                    {
                        ElementId graphicStyleId = solid.GraphicsStyleId;
                        if (graphicStyleId == null || graphicStyleId == ElementId.InvalidElementId || doc.GetElement(solid.GraphicsStyleId) == null)
                        {
                            res = solid;
                        }
                    }
                }
                return res;
            }
            else
                return null;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        [Obsolete]
        private static Solid getFromAdptConduitSolid(FamilyInstance elem)
        {
            // Accepts only structural columns and throws for anything else. The rest follows
            // getFromGeometryInstance: element solids first, then the instance geometry as a
            // fallback.
            if (elem.GetBuiltInCategory() != BuiltInCategory.OST_StructuralColumns)
            {
                throw new InvalidCategoryException(elem.GetBuiltInCategory());
            }
            GeometryElement geoElem = null;
            if (TryGetGeometryElement(elem, ViewDetailLevel.Fine, out geoElem))
            {
                Solid geoSolid = ExtractSolidsFromGeoElement(geoElem);
                GeometryInstance geoInst = null;
                //这里有看官网文档提及GeometryInstance，并在网上查询，实践发现Structural Frames等结构类族必须先通过GeometryInstance才能访问几何数据
                if (geoSolid == null && TryGetGeometryInstance(elem, out geoInst))
                    return ExtractSolidsFromGeoElement(geoInst.GetInstanceGeometry());
                else
                    return geoSolid;
            }
            else
                return null;
        }
        #endregion
    }
}
