/*
 * Finds the face or edge of a Revit solid that matches a given geometry object once a transform is
 * applied to that object, and decides such matches within a tolerance. FindInHost scans solids,
 * takes a solid's faces or edges according to the kind of object sought, and hands each candidate
 * together with the sought object to AlmostEquals. AlmostEquals requires identical runtime types
 * and then dispatches to a comparer for curves, edges (through their curves), faces or points.
 * Each comparer tests scalar properties as they are, and maps the sought object's points with
 * OfPoint and its directions with OfVector before comparing them with the candidate's.
 */
using System;
using System.Collections.Generic;
using Common;

namespace RevitCommon {
    public static class GeometryObjectUtils {
        #region FindInHost

        /// <summary>
        /// 在 sldsInHost 中查找与 raw 相等的几何体(考虑到余量)
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.GeometryObject FindInHost(
            IEnumerable<Autodesk.Revit.DB.Solid> sldsInHost,
            Autodesk.Revit.DB.GeometryObject raw,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            // Solids are tried in enumeration order and the first non-null match wins, so the
            // earliest solid holding a match decides the result; an empty sequence yields null.
            // Each per-solid call swallows its own comparison errors, but an exception from its
            // argument checks still leaves this loop.
            foreach (var sldInHost in sldsInHost) {
                var result = FindInHost(sldInHost, raw, tran, tolerance);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// 在 sldInHost 中查找与 raw 相等的几何体(考虑到余量)
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Autodesk.Revit.DB.GeometryObject FindInHost(
            Autodesk.Revit.DB.Solid sldInHost,
            Autodesk.Revit.DB.GeometryObject raw,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            // These checks sit before the try block, so anything they raise reaches the caller
            // instead of being turned into a null result by the catch below.
            sldInHost.AssertNotNull("sldInHost");
            raw.AssertNotNull("raw");
            tran.AssertNotNull("tran");
            tolerance.AssertPositive("tolerance");
            try {
                var listGeo = new List<Autodesk.Revit.DB.GeometryObject>();
                // Only faces and edges are searched: for any other kind of raw, such as a Curve or
                // Point, neither branch runs and null is returned without any comparison, although
                // AlmostEquals itself handles those kinds.
                if (raw is Autodesk.Revit.DB.Face) {
                    // The candidate is passed as refer and raw stays raw, so tran is applied to
                    // the sought object and never to the host's faces; the first face that matches
                    // is returned and later ones are not examined.
                    listGeo.AddRange((IEnumerable<Autodesk.Revit.DB.GeometryObject>)RevitArrayUtils.AsIEnumerable(sldInHost.Faces));
                    foreach (var eachGeo in listGeo) {
                        if (AlmostEquals(eachGeo, raw, tran, tolerance))
                            return eachGeo;
                    }
                }
                else if (raw is Autodesk.Revit.DB.Edge) {
                    listGeo.AddRange((IEnumerable<Autodesk.Revit.DB.GeometryObject>)RevitArrayUtils.AsIEnumerable(sldInHost.Edges));
                    foreach (var eachGeo in listGeo) {
                        if (AlmostEquals(eachGeo, raw, tran, tolerance))
                            return eachGeo;
                    }
                }

                return null;
            }
            catch (Exception e) {
                // Any exception from a comparison, including NotImplementedException for a face or
                // curve kind with no comparer, ends the search in this solid with null, so a later
                // face or edge of the same solid that would match is never reached.
                DiagnosticUtils.Diagnostic(e, "计算几何对象相等性时引发异常，将返回 null");
                return null;
            }
        }

        #endregion FindInHost

        #region comparision

        /// <summary>
        /// 判断两个几何是否几何相似
        /// </summary>
        /// <param name="refer">参照几何体</param>
        /// <param name="raw">待比较的几何体</param>
        /// <param name="tran">坐标变换，先对 raw 施加变换</param>
        /// <param name="tolerance">余量</param>
        /// <exception cref="NotImplementedException"></exception>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool AlmostEquals(
            Autodesk.Revit.DB.GeometryObject refer,
            Autodesk.Revit.DB.GeometryObject raw,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            tran.AssertNotNull("tran");
            refer.AssertNotNull("refer");
            raw.AssertNotNull("raw");

            // The test uses exact runtime types, not assignability, so a Line and an Arc are
            // unequal without further work; it also guarantees that the as-casts below never yield
            // null.
            var type1 = refer.GetType();
            var type2 = raw.GetType();
            if (type1 != type2) 
                return false;
                
            // Because the types already match, refer is of the same kind as raw. Edges are
            // compared only as the curves returned by AsCurve, so two edges whose curves agree
            // count as equal.
            if (raw is Autodesk.Revit.DB.Curve)
                return AlmostEqualsCurve(refer as Autodesk.Revit.DB.Curve, raw as Autodesk.Revit.DB.Curve, tran, tolerance);
            else if (raw is Autodesk.Revit.DB.Edge)
                return AlmostEqualsCurve((refer as Autodesk.Revit.DB.Edge).AsCurve(), (raw as Autodesk.Revit.DB.Edge).AsCurve(), tran, tolerance);
            else if (raw is Autodesk.Revit.DB.Face)
                return AlmostEqualsFace(refer as Autodesk.Revit.DB.Face, raw as Autodesk.Revit.DB.Face, tran, tolerance);
            else if (raw is Autodesk.Revit.DB.Point)
                return AlmostEqualsPoint(refer as Autodesk.Revit.DB.Point, raw as Autodesk.Revit.DB.Point, tran, tolerance);
            else
                throw new NotImplementedException("<" + type1.Name + "> 尚未实现");
        }

        #region curve

        /// <summary>
        /// Generic filters come first: same runtime type, same boundedness and cyclicity, and
        /// approximate lengths within tolerance, with the length compared without tran. A failed
        /// filter returns false without throwing; only a pair that passes them and is not an Arc,
        /// CylindricalHelix, Ellipse or Line throws NotImplementedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsCurve(
            Autodesk.Revit.DB.Curve curve1,
            Autodesk.Revit.DB.Curve curve2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            // The type check is repeated because on the Edge path AlmostEquals matched only the
            // edges' types; the curves from AsCurve can still differ, for example a line against
            // an arc.
            var type1 = curve1.GetType();
            var type2 = curve2.GetType();
            if (type1 == type2
                && curve1.IsBound == curve2.IsBound
                && curve1.IsCyclic == curve2.IsCyclic
                && curve1.ApproximateLength.AlmostEquals(curve2.ApproximateLength, tolerance)) {
                // Arcs compare radius, centre and frame directions, so two equal arcs at
                // different positions do not compare as equal.
                if (curve2 is Autodesk.Revit.DB.Arc)
                    return AlmostEqualsArc(curve1 as Autodesk.Revit.DB.Arc, curve2 as Autodesk.Revit.DB.Arc, tran, tolerance);
                else if (curve2 is Autodesk.Revit.DB.CylindricalHelix)
                    return AlmostEqualsHelix(curve1 as Autodesk.Revit.DB.CylindricalHelix, curve2 as Autodesk.Revit.DB.CylindricalHelix, tran, tolerance);
                else if (curve2 is Autodesk.Revit.DB.Ellipse)
                    return AlmostEqualsEllipse(curve1 as Autodesk.Revit.DB.Ellipse, curve2 as Autodesk.Revit.DB.Ellipse, tran, tolerance);
                else if (curve2 is Autodesk.Revit.DB.Line)
                    return AlmostEqualsLine(curve1 as Autodesk.Revit.DB.Line, curve2 as Autodesk.Revit.DB.Line, tran, tolerance);
                else
                    throw new NotImplementedException(type1.TypeName() + "尚未未实现相等性比较");
            }
            return false;
        }

        /// <summary>
        /// Example with an identity tran: an arc of radius 5 centred at the origin matches only
        /// another arc of radius 5 centred at the origin whose normal and X and Y directions also
        /// agree.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsArc(
            Autodesk.Revit.DB.Arc arc1,
            Autodesk.Revit.DB.Arc arc2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            // The centre is mapped with OfPoint, so translation in tran applies to it. The frame
            // directions are mapped with OfVector, which carries direction only.
            return arc1.Radius.AlmostEquals(arc2.Radius, tolerance)
                && arc1.Center.IsAlmostEqualTo(tran.OfPoint(arc2.Center), tolerance)
                && arc1.Normal.IsAlmostEqualTo(tran.OfVector(arc2.Normal), tolerance)
                && arc1.XDirection.IsAlmostEqualTo(tran.OfVector(arc2.XDirection), tolerance)
                && arc1.YDirection.IsAlmostEqualTo(tran.OfVector(arc2.YDirection), tolerance);
        }

        /// <summary>
        /// Handedness must match exactly; height, pitch and radius are compared within tolerance,
        /// and the base point and all three frame vectors after mapping helix2 by tran.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsHelix(
            Autodesk.Revit.DB.CylindricalHelix helix1,
            Autodesk.Revit.DB.CylindricalHelix helix2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            return helix1.IsRightHanded == helix2.IsRightHanded   // 右手定则
                && helix1.Height.AlmostEquals(helix2.Height, tolerance)
                && helix1.Pitch.AlmostEquals(helix2.Pitch, tolerance)
                && helix1.Radius.AlmostEquals(helix2.Radius, tolerance)
                && helix1.BasePoint.IsAlmostEqualTo(tran.OfPoint(helix2.BasePoint), tolerance)
                && helix1.XVector.IsAlmostEqualTo(tran.OfVector(helix2.XVector), tolerance)
                && helix1.YVector.IsAlmostEqualTo(tran.OfVector(helix2.YVector), tolerance)
                && helix1.ZVector.IsAlmostEqualTo(tran.OfVector(helix2.ZVector), tolerance);
        }

        /// <summary>
        /// RadiusX is compared with RadiusX and RadiusY with RadiusY, so an otherwise identical
        /// ellipse whose X and Y axes are swapped fails unless its two radii are equal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsEllipse(
            Autodesk.Revit.DB.Ellipse e1,
            Autodesk.Revit.DB.Ellipse e2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            return e1.RadiusX.AlmostEquals(e2.RadiusX, tolerance)
                && e1.RadiusY.AlmostEquals(e2.RadiusY, tolerance)
                && e1.Center.IsAlmostEqualTo(tran.OfPoint(e2.Center), tolerance)
                && e1.Normal.IsAlmostEqualTo(tran.OfVector(e2.Normal), tolerance)
                && e1.XDirection.IsAlmostEqualTo(tran.OfVector(e2.XDirection), tolerance)
                && e1.YDirection.IsAlmostEqualTo(tran.OfVector(e2.YDirection), tolerance);
        }

        /// <summary>
        /// Only origin and direction are checked here, since length was already checked in
        /// AlmostEqualsCurve. Example: with tran a translation by (10,0,0), a raw line with origin
        /// (0,0,0) and direction (1,0,0) maps to origin (10,0,0) with direction still (1,0,0), so
        /// it matches a reference line with those values; a reference with direction (-1,0,0) does
        /// not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsLine(
            Autodesk.Revit.DB.Line l1,
            Autodesk.Revit.DB.Line l2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            return l1.Origin.IsAlmostEqualTo(tran.OfPoint(l2.Origin), tolerance)
                && l1.Direction.IsAlmostEqualTo(tran.OfVector(l2.Direction), tolerance);
        }

        #endregion curve

        #region face

        /// <summary>
        /// Generic face filters: exact runtime type, area within tolerance (compared without tran),
        /// equal edge-loop counts and equal HasRegions. Passing pairs go to a kind-specific
        /// overload; only conical, cylindrical and planar faces have one, and any other kind that
        /// passes the filters throws NotImplementedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsFace(
            Autodesk.Revit.DB.Face face1,
            Autodesk.Revit.DB.Face face2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            var type1 = face1.GetType();
            var type2 = face2.GetType();
            if (type1 == type2
                && face1.Area.AlmostEquals(face2.Area, tolerance)
                && face1.EdgeLoops.Size == face2.EdgeLoops.Size
                && face1.HasRegions == face2.HasRegions) {
                // Types are matched with == against typeof, so only these exact classes are
                // routed. The as-casts give the arguments a more specific static type, which makes
                // overload resolution pick the conical, cylindrical or planar overload; without
                // them the call would resolve to this same method and recurse.
                if (type1 == typeof(Autodesk.Revit.DB.ConicalFace))
                    return AlmostEqualsFace(face1 as Autodesk.Revit.DB.ConicalFace, face2 as Autodesk.Revit.DB.ConicalFace, tran, tolerance);
                else if (type1 == typeof(Autodesk.Revit.DB.CylindricalFace))
                    return AlmostEqualsFace(face1 as Autodesk.Revit.DB.CylindricalFace, face2 as Autodesk.Revit.DB.CylindricalFace, tran, tolerance);
                else if (type1 == typeof(Autodesk.Revit.DB.PlanarFace))
                    return AlmostEqualsFace(face1 as Autodesk.Revit.DB.PlanarFace, face2 as Autodesk.Revit.DB.PlanarFace, tran, tolerance);
                else
                    throw new NotImplementedException(type1.TypeName() + "尚未实现相等性比较");
            }
            return false;
        }

        /// <summary>
        /// The half angle is compared with the same tolerance as the points and vectors; both
        /// radius vectors and the axis are mapped with OfVector, the origin with OfPoint.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsFace(
            Autodesk.Revit.DB.ConicalFace conicalFace1,
            Autodesk.Revit.DB.ConicalFace conicalFace2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            return conicalFace1.HalfAngle.AlmostEquals(conicalFace2.HalfAngle, tolerance)
                && conicalFace1.get_Radius(0).IsAlmostEqualTo(tran.OfVector(conicalFace2.get_Radius(0)), tolerance)
                && conicalFace1.get_Radius(1).IsAlmostEqualTo(tran.OfVector(conicalFace2.get_Radius(1)), tolerance)
                && conicalFace1.Origin.IsAlmostEqualTo(tran.OfPoint(conicalFace2.Origin), tolerance)
                && conicalFace1.Axis.IsAlmostEqualTo(tran.OfVector(conicalFace2.Axis), tolerance);
        }

        /// <summary>
        /// Same vector and origin tests as for conical faces, with no half angle to compare.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsFace(
            Autodesk.Revit.DB.CylindricalFace cylindricalFace1,
            Autodesk.Revit.DB.CylindricalFace cylindricalFace2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            return cylindricalFace1.get_Radius(0).IsAlmostEqualTo(tran.OfVector(cylindricalFace2.get_Radius(0)), tolerance)
                && cylindricalFace1.get_Radius(1).IsAlmostEqualTo(tran.OfVector(cylindricalFace2.get_Radius(1)), tolerance)
                && cylindricalFace1.Origin.IsAlmostEqualTo(tran.OfPoint(cylindricalFace2.Origin), tolerance)
                && cylindricalFace1.Axis.IsAlmostEqualTo(tran.OfVector(cylindricalFace2.Axis), tolerance);
        }

        /// <summary>
        /// A face whose normal points the opposite way fails here even if it lies in the same
        /// plane.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsFace(
            Autodesk.Revit.DB.PlanarFace planarFace1,
            Autodesk.Revit.DB.PlanarFace planarFace2,
            Autodesk.Revit.DB.Transform tran,
            double tolerance) {
            return planarFace1.Origin.IsAlmostEqualTo(tran.OfPoint(planarFace2.Origin), tolerance)
                && planarFace1.FaceNormal.IsAlmostEqualTo(tran.OfVector(planarFace2.FaceNormal), tolerance)
                && planarFace1.XVector.IsAlmostEqualTo(tran.OfVector(planarFace2.XVector), tolerance)
                && planarFace1.YVector.IsAlmostEqualTo(tran.OfVector(planarFace2.YVector), tolerance);
        }

        #endregion face

        #region point

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool AlmostEqualsPoint(
            Autodesk.Revit.DB.Point point1,
            Autodesk.Revit.DB.Point point2,
            Autodesk.Revit.DB.Transform revitTran,
            double tolerance) {
            return point1.Coord.IsAlmostEqualTo(revitTran.OfPoint(point2.Coord), tolerance);
        }

        #endregion point

        #endregion comparision
    }
}
