/*
 * Builds readable diagnostic strings for Revit API objects such as elements, MEP curves, bounding
 * boxes, transforms, faces, curves, surfaces, connectors and vectors, mostly through ToString2
 * extension overloads, and adds small pluralising and number-formatting helpers. The overloads are
 * layered: a more specific overload casts its argument to a base type and calls that base overload
 * to write a header line, then appends its own name/value lines joined with LineConcat. For
 * example, a PlanarFace writes the Face text, which starts with the GeometryObject text, which
 * starts with the APIObject text. A null argument produces StringExt.STR_NULL from the base
 * header, and the detail lines are skipped. The digit argument is passed down as the precision of
 * "F" number formats, and most overloads first make it non-negative.
 */
namespace RevitCommon
{
    using System;
    using System.Linq;
    using System.Text;
    using Autodesk.Revit.DB;

    using Common;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Format and string concatenation utilities.
    /// </summary>
    public static class ToStringUtils
    {
        #region To string

        /// <summary>
        /// String returning an element's .NET type
        /// name, id and built-in category.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Element elem)
        {
            StringBuilder s = new StringBuilder();

            // Null is tested before IsValidObject because reading a member of a null reference
            // would throw. An element that is no longer valid is not queried for its Id or
            // category.
            if (null == elem)
            {
                s.Append(StringExt.STR_NULL);
            }
            else if (!elem.IsValidObject)
            {
                s.Append(StringExt.INVALID_ELEM);
            }
            else
            {
                // The header is the type name, the integer id and the built-in category, joined
                // with LineConcat.
                s.Append(DiagnosticUtils.TypeName(elem).LineConcat(elem.Id.IntegerValue.ToString()).LineConcat(elem.GetBuiltInCategory().ToString()));
            }
            return s.ToString();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this MEPCurve elem, int digit = 2)
        {
            // A negative precision is made positive so that the "F" format stays meaningful; for
            // example, -3 becomes 3 and gives "F3".
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // The cast makes this call bind to the Element overload. Without the cast it would
            // bind to this MEPCurve overload and recurse without end. Null and invalid curves
            // still get their header here.
            s.AppendLine(((Element)elem).ToString2());

            if (null != elem && elem.IsValidObject)
            {
                // GetAnalyCurve is tried only when GetCurve returns null. If both return null,
                // only the element header is written.
                Curve curve = elem.GetCurve() ?? elem.GetAnalyCurve();
                if (curve != null)
                {
                    s.Append(curve.ToString2(digit));
                }
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this APIObject apiObj)
        {
            StringBuilder s = new StringBuilder();

            if (null == apiObj)
            {
                s.Append(StringExt.STR_NULL);
            }
            else
            {
                // The type name is followed by a space and then either "ReadOnly" or nothing, so a
                // writable object's text ends with a space.
                s.Append(DiagnosticUtils.TypeName(apiObj) + " " + (apiObj.IsReadOnly ? "ReadOnly" : string.Empty));
            }

            return s.ToString();
        }


        /// <summary>
        /// Format BoundingBoxXYZ as string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          BoundingBoxXYZ box, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // This method is not an extension, so box.ToString2() binds to the APIObject overload.
            // A null box therefore yields only the STR_NULL header.
            s.AppendLine(box.ToString2());

            if (null != box)
            {
                string str = StringExt.NameValue("Min", box.Min.ToString2(digit));

                str = str.LineConcat(StringExt.NameValue("Max", box.Max.ToString2(digit)));

                s.Append(str);
            }
            return s.ToString();
        }


        /// <summary>
        /// Format BoundingBoxUV as string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BoundingBoxUvToString(BoundingBoxUV box, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();
            // Unlike the BoundingBoxXYZ version, this method writes no type header; a null box
            // gives only STR_NULL.
            if (null == box)
            {
                s.Append(StringExt.STR_NULL);
            }
            else
            {
                // Min and Max are UV values, so each is formatted as a two-component pair.
                s.Append(StringExt.NameValue("Min", box.Min.ToString2(digit)).LineConcat(StringExt.NameValue("Max", box.Max.ToString2(digit))));
            }
            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Transform tran, int digit = 3)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // The cast selects the APIObject header instead of recursing into this overload.
            s.AppendLine(((APIObject)tran).ToString2());

            if (null != tran)
            {
                // The origin comes first, then the three basis vectors. The default precision here
                // is three decimals, not two.
                string str = StringExt.NameValue("O", tran.Origin.ToString2(digit)).
                  LineConcat(StringExt.NameValue("X", tran.BasisX.ToString2(digit))).
                  LineConcat(StringExt.NameValue("Y", tran.BasisY.ToString2(digit))).
                  LineConcat(StringExt.NameValue("Z", tran.BasisZ.ToString2(digit)));
                s.Append(str);
            }
            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this GeometryObject geoObj)
        {
            StringBuilder s = new StringBuilder();

            // The header comes from APIObject. Every face, edge and curve overload reaches this
            // method through its own casts.
            s.AppendLine(((APIObject)geoObj).ToString2());

            if (null != geoObj)
            {
                string str = StringExt.NameValue("IsElementGeometry", geoObj.IsElementGeometry.ToString());

                str = str.LineConcat(StringExt.NameValue("Visibility", geoObj.Visibility.ToString() ?? ""));

                s.Append(str);
            }
            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Edge edge, int digit = 2)
        {
            StringBuilder s = new StringBuilder();

            // Edge text is the GeometryObject header, then the full Curve text of AsCurve. That
            // Curve overload applies Math.Abs to digit.
            s.AppendLine(((GeometryObject)edge).ToString2());

            if (null != edge)
            {
                Curve curve = edge.AsCurve();

                if (null != curve)
                {
                    s.Append(curve.ToString2(digit));
                }
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Autodesk.Revit.DB.Face face, int digit = 2)
        {
            StringBuilder s = new StringBuilder();

            s.AppendLine(((GeometryObject)face).ToString2());

            if (null != face)
            {
                string str = StringExt.NameValue("Area", face.Area.ToString2(digit));

                // The loop count is followed by one line per loop giving its edge count. For
                // example, a face with loops of 4 and 3 edges adds "2 EdgeLoops", "4" and "3".
                str = str.LineConcat(face.EdgeLoops.Size.ToString() + " EdgeLoops");

                foreach (EdgeArray ea in face.EdgeLoops)
                {
                    str = str.LineConcat(ea.Size.ToString());
                }

                str = str.LineConcat(StringExt.NameValue("HasRegions", face.HasRegions.ToString()));

                str = str.LineConcat(StringExt.NameValue("IsTwoSided", face.IsTwoSided.ToString()));

                s.Append(str);
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this PlanarFace planar, int digit = 2)
        {
            StringBuilder s = new StringBuilder();

            // All Face lines, which include the GeometryObject and APIObject headers, come before
            // the plane-specific vectors. The cylindrical and conical overloads below follow the
            // same pattern.
            s.AppendLine(((Autodesk.Revit.DB.Face)planar).ToString2(digit));

            if (null != planar)
            {
                string str = StringExt.NameValue("FaceNormal", planar.FaceNormal.ToString2(digit));

                str = str.LineConcat(StringExt.NameValue("Origin", planar.Origin.ToString2(digit)));

                str = str.LineConcat(StringExt.NameValue("XVector", planar.XVector.ToString2(digit)));

                str = str.LineConcat(StringExt.NameValue("YVector", planar.YVector.ToString2(digit)));

                s.Append(str);
            }
            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this CylindricalFace cylindrical, int digit = 2)
        {
            StringBuilder s = new StringBuilder();

            // After the Face header, the cylindrical face adds only its axis and origin.
            s.AppendLine(((Autodesk.Revit.DB.Face)cylindrical).ToString2(digit));

            if (null != cylindrical)
            {
                string str = StringExt.NameValue("Axis", cylindrical.Axis.ToString2(digit));

                str = str.LineConcat(StringExt.NameValue("Origin", cylindrical.Origin.ToString2(digit)));

                s.Append(str);
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this ConicalFace conic, int digit = 2)
        {
            StringBuilder s = new StringBuilder();

            s.AppendLine(((Autodesk.Revit.DB.Face)conic).ToString2(digit));

            if (null != conic)
            {
                string str = StringExt.NameValue("Axis", conic.Axis.ToString2(digit));

                // HalfAngle is converted by RadToDeg before formatting, so it prints in degrees;
                // for example, 0.5236 rad with digit 2 prints about 30.00.
                str = str.LineConcat(StringExt.NameValue("HalfAngle", conic.HalfAngle.RadToDeg().ToString2(digit)));

                str = str.LineConcat(StringExt.NameValue("Origin", conic.Origin.ToString2(digit)));

                s.Append(str);
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Curve curve, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // The header comes from GeometryObject. The Line and Arc overloads call this method
            // first and then add their own lines.
            s.AppendLine(((GeometryObject)curve).ToString2());

            if (null != curve)
            {
                // Only a bound curve has a length, shown in feet. For example, ApproximateLength
                // 10.456 with digit 2 gives "Bound 10.46 ft".
                string str = curve.IsBound ? "Bound " + curve.ApproximateLength.ToString("F" + digit) + " ft" : "Unbound";

                str = str ?? "";
                string empty = curve.IsCyclic ? "Cyclic" : "Not Cyclic";

                empty = empty ?? "";
                string str2 = str.LineConcat(empty);
                // End points are read only for bound curves, because an unbound curve has no ends.
                // GetEndPoint(0) is the start and GetEndPoint(1) is the end.
                if (curve.IsBound)
                {
                    XYZ startPoint = curve.GetEndPoint(0);
                    XYZ endPoint = curve.GetEndPoint(1);
                    str2 = str2.LineConcat(StringExt.NameValue("P0", startPoint.ToString2(digit))).LineConcat(StringExt.NameValue("P1", endPoint.ToString2(digit)));
                }
                s.Append(str2);
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Line line, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // The Curve text, with bound state, cyclic state and end points, precedes the line's
            // origin and direction.
            s.AppendLine(((Curve)line).ToString2(digit));

            if (null != line)
            {
                s.Append(StringExt.NameValue("Ori", line.Origin.ToString2(digit)).LineConcat(StringExt.NameValue("Dir", line.Direction.ToString2(digit))));
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Arc arc, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // The Curve text precedes the arc's center, normal and radius.
            s.AppendLine(((Curve)arc).ToString2(digit));

            if (null != arc)
            {
                s.Append(StringExt.NameValue("Center", arc.Center.ToString2(digit)).LineConcat(StringExt.NameValue("Normal", arc.Normal.ToString2(digit))).LineConcat(StringExt.NameValue("Radius", arc.Radius.ToString2(digit))));
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Surface surface)
        {
            StringBuilder s = new StringBuilder();

            if (null == surface)
            {
                s.Append(StringExt.STR_NULL);
            }
            else
            {
                // A non-null surface is described only by its type name and a validity flag; it
                // has no id.
                s.Append(DiagnosticUtils.TypeName(surface).LineConcat(surface.IsValidObject ? StringExt.VALID : StringExt.INVALID));
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Plane plane, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            // The cast picks the Surface header. The origin and normal are read only when the
            // plane is still valid.
            s.AppendLine(((Surface)plane).ToString2());

            if (null != plane && plane.IsValidObject)
            {
                s.Append(StringExt.NameValue("Ori", plane.Origin.ToString2(digit)).LineConcat(StringExt.NameValue("Nml", plane.Normal.ToString2(digit))));
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(
          this Connector conn, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();

            if (null == conn)
            {
                s.Append(StringExt.STR_NULL);
            }
            else if (!conn.IsValidObject)
            {
                s.Append(StringExt.INVALID);
            }
            else
            {
                // The text gives the connector type, then origin and BasisZ, then the owner
                // element's header from the Element overload.
                string str = conn.ConnectorType.ToString();

                str = str.LineConcat(StringExt.NameValue("Origin", conn.Origin.ToString2(digit)));

                str = str.LineConcat(StringExt.NameValue("BasisZ", conn.BasisZ().ToString2(digit)));

                // Owner.ToString2() binds to the Element overload, so an invalid owner is reported
                // rather than queried.
                str = str.LineConcat(conn.Owner.ToString2());

                s.Append(str);
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(this XYZ xyz, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();
            if (null == xyz)
            {
                s.Append(StringExt.STR_NULL);
            }
            else if (xyz.IsZeroLength())
            {
                string zeroStr = 0d.ToString("F" + digit);
                s.Append("(" + zeroStr + ", " + zeroStr + ", " + zeroStr + ")");
            }
            else
            {
                string actualDigit = "F" + digit;
                // Components use fixed-point format in the current culture. For example, (1.234,
                // -5, 0.5) with digit 2 gives "(1.23, -5.00, 0.50)".
                s.Append("(" + xyz.X.ToString(actualDigit) + ", "
                  + xyz.Y.ToString(actualDigit) + ", "
                  + xyz.Z.ToString(actualDigit) + ")");
            }

            return s.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToString2(this UV uv, int digit = 2)
        {
            digit = Math.Abs(digit);
            StringBuilder s = new StringBuilder();
            if (null == uv)
            {
                s.Append(StringExt.STR_NULL);
            }
            else if (uv.IsZeroLength())
            {
                string zeroStr = 0d.ToString("F" + digit);
                s.Append("(" + zeroStr + ", " + zeroStr + ")");
            }
            else
            {
                string actualDigit = "F" + digit;
                s.Append("(" + uv.U.ToString(actualDigit) + ", "
                  + uv.V.ToString(actualDigit) + ")");
            }
            return s.ToString();
        }

        #endregion // To string

        #region String concatenation

        /// <summary>
        /// Return an 's' to make a plural if n is not one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PluralSuffix(int n)
        {
            // Only exactly 1 drops the suffix: 0 gives "s", 1 gives "", and 2 or any negative
            // number gives "s".
            return 1 == n ? string.Empty : "s";
        }


        /// <summary>
        /// Return an "ies" or "y" to make a plural if n is not one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PluralSuffixY(int n)
        {
            // The caller supplies the stem without its final letter. A count of 1 gives "y"; any
            // other count, including 0, gives "ies".
            return 1 == n ? "y" : "ies";
        }
        #endregion // String concatenation

        #region Toolbox material

        /// <summary>
        /// Return formatted string for a real number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string RealString(double a)
        {
            // At most two decimals are shown and trailing zeros are dropped: 3.14159 gives "3.14",
            // 2.5 gives "2.5" and 4.0 gives "4".
            return a.ToString("0.##");
        }

        /// <summary>
        /// Return string for hash code of a real number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HashString(double a)
        {
            // Nine optional decimals mean values that agree to nine places give the same string;
            // for example, 1.0000000001 gives "1".
            return a.ToString("0.#########");
        }

        /// <summary>
        /// Return string for hash code of a XYZ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HashString(XYZ point)
        {
            if (null == point)
            {
                // Unlike the ToString2 overloads, which print STR_NULL, this method throws on
                // null.
                throw new ArgumentNullException("point");

            }
            // Components are joined by commas with no spaces, e.g. "(1,2.5,0)".
            return string.Format("({0},{1},{2})", HashString(point.X), HashString(point.Y), HashString(point.Z));

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UnitSymbolTypeString(UnitSymbolType u)
        {
            string name = u.ToString();
            // The enum name must start with "UST_". The prefix is cut off, "_SUP_" becomes "^" and
            // the result is lowercased, so UST_M_SUP_2 gives "m^2". A name shorter than four
            // characters makes Substring throw.
            name = name.Substring("UST_".Length).Replace("_SUP_", "^").ToLower();
            return name;
        }

        #endregion // Toolbox material

    }
}
