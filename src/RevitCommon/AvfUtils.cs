/*
 * Draws Revit solids in a view as colored analysis results, with one display style, one result
 * schema and one set of field primitives per purpose: highlight in yellow and intersection in red.
 * A caller first creates the named style once per document with CreateHighlightStyle or
 * CreateIntersectionStyle. The schema methods then register a result bound to that style on the
 * view's spatial field manager, or reuse an existing one. The Show methods add one primitive per
 * solid face under that result, and the returned primitive indices are what RemovePrimitives takes
 * to clear the display again. Style and schema names come from AppContext.Global.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Common;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Color = Autodesk.Revit.DB.Color;

namespace RevitCommon
{
    public static class AvfUtils
    {
        /// <summary>
        /// Grid lines are hidden and contour lines are shown on each colored face; GridColor takes
        /// the same color as the fill.
        /// </summary>
        private static AnalysisDisplayColoredSurfaceSettings _create_color_surface_settings(Color color)
        {
            return new AnalysisDisplayColoredSurfaceSettings()
            {
                ShowGridLines = false,
                GridColor = color,
                ShowContourLines = true,
            };
        }

        /// <summary>
        /// MinColor and MaxColor are the same color, so any value the field holds renders in that
        /// one color.
        /// </summary>
        private static AnalysisDisplayColorSettings _create_color_settings(Color color)
        {
            return new AnalysisDisplayColorSettings()
            {
                MinColor = color,
                MaxColor = color,
                ColorSettingsType = AnalysisDisplayStyleColorSettingsType.SolidColorRanges,
            };
        }

        /// <summary>
        /// Sets ten steps with 0.1 rounding, but hides both the legend and the data description, so
        /// no legend appears in the view.
        /// </summary>
        private static AnalysisDisplayLegendSettings _create_legend_settings()
        {
            return new AnalysisDisplayLegendSettings
            {
                NumberOfSteps = 10,
                Rounding = 0.1d,
                ShowDataDescription = false,
                ShowLegend = false,
            };
        }

        /// <summary>
        /// Only the document and the name are checked; the color is passed as given to both the
        /// surface settings and the color settings.
        /// </summary>
        public static AnalysisDisplayStyle CreateColorStyle(
            Document doc, string name, Color color)
        {
            doc.AssertNotNull(nameof(doc));
            name.AssertNotNullOrEmpty(nameof(name));

            var settingsSurface = _create_color_surface_settings(color);
            var settingsColor = _create_color_settings(color);
            var settingsLegend = _create_legend_settings();
            var displayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(
                doc, name, settingsSurface, settingsColor, settingsLegend);

            return displayStyle;
        }

        public static AnalysisDisplayStyle GetStyle(
            Document doc, string name)
        {
            doc.AssertNotNull(nameof(doc));
            name.AssertNotNullOrEmpty(nameof(name));

            // Finds a style by name through GetFirstElement. The Get and Create methods below
            // treat a null result as meaning no such style exists.
            var displayStyle = doc.GetFirstElement<AnalysisDisplayStyle>(name);
            return displayStyle;
        }

        public static AnalysisDisplayStyle GetHighlightStyle(
            Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            var displayStyle = GetStyle(doc, AppContext.Global.HighlightStyleName);
            return displayStyle;
        }

        public static AnalysisDisplayStyle CreateHighlightStyle(
            Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            // A second call after the style exists throws NotSupportedException instead of
            // creating a duplicate name. Callers that may run twice should check GetHighlightStyle
            // first.
            var displayStyle = GetHighlightStyle(doc);
            if (displayStyle != null)
            {
                throw new NotSupportedException(
                    $"HighlightStyle 已经存在。");
            }

            displayStyle = CreateColorStyle(doc,
                AppContext.Global.HighlightStyleName, ColorUtils.Yellow);
            return displayStyle;
        }

        public static AnalysisDisplayStyle GetIntersectionStyle(
            Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            var displayStyle = GetStyle(doc, AppContext.Global.IntersectionStyleName);
            return displayStyle;
        }

        public static AnalysisDisplayStyle CreateIntersectionStyle(
            Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            // Follows the same pattern as the highlight style, using IntersectionStyleName and
            // red.
            var style = GetIntersectionStyle(doc);
            if (style != null)
            {
                throw new NotSupportedException(
                    $"IntersectionStyle 已经存在。");
            }

            style = CreateColorStyle(doc,
                AppContext.Global.IntersectionStyleName, ColorUtils.Red);
            return style;
        }

        public static SpatialFieldManager GetOrCreateSpatialFieldManager(View view)
        {
            view.AssertNotNull(nameof(view));

            // Reuses the view's existing manager. A new manager is created with one measurement
            // per point, which matches the single value each ValueAtPoint carries in
            // _get_open_bounding_box_uvs.
            return SpatialFieldManager.GetSpatialFieldManager(view)
                   ?? SpatialFieldManager.CreateSpatialFieldManager(view, 1);
        }

        public static int GetOrCreateHighlightSchema(View view)
        {
            view.AssertNotNull(nameof(view));

            // A schema already registered under the highlight name, compared with OrdinalEquals,
            // is reused and its result index returned, so repeated calls on one view register it
            // only once.
            var sfm = view.GetOrCreateSpatialFieldManager();
            var registeredResults = sfm.GetRegisteredResults();
            foreach (var resultId in registeredResults)
            {
                var schema = sfm.GetResultSchema(resultId);
                if (schema.Name.OrdinalEquals(
                    AppContext.Global.HighlightSchemaName, true))
                    return resultId;
            }

            // Reaching this point needs CreateHighlightStyle to have run for this document. With
            // no style, the null check throws and no schema is registered.
            var highlightStyle = GetHighlightStyle(view.Document);
            highlightStyle.AssertNotNull(nameof(highlightStyle));

            var resultSchema = new AnalysisResultSchema(
                AppContext.Global.HighlightSchemaName,
                AppContext.Global.HighlightSchemaName)
            {
                AnalysisDisplayStyleId = highlightStyle.Id
            };

            // _show_solid passes the index returned by RegisterResult to
            // UpdateSpatialFieldPrimitive, which ties each face to this schema and its style.
            return sfm.RegisterResult(resultSchema);
        }

        public static int GetOrCreateIntersectionSchema(View view)
        {
            view.AssertNotNull(nameof(view));

            var sfm = view.GetOrCreateSpatialFieldManager();
            var registeredResults = sfm.GetRegisteredResults();
            foreach (var resultId in registeredResults)
            {
                var schema = sfm.GetResultSchema(resultId);
                if (schema.Name.OrdinalEquals(
                    AppContext.Global.IntersectionSchemaName, true))
                    return resultId;
            }

            // CreateIntersectionStyle must have run first, just as the highlight schema needs its
            // style.
            var intersectionStyle = GetIntersectionStyle(view.Document);
            intersectionStyle.AssertNotNull(nameof(intersectionStyle));

            var resultSchema = new AnalysisResultSchema(
                AppContext.Global.IntersectionSchemaName,
                AppContext.Global.IntersectionSchemaName)
            {
                AnalysisDisplayStyleId = intersectionStyle.Id
            };

            return sfm.RegisterResult(resultSchema);
        }

        /// <summary>
        /// Gives the face a two-point field at the corners of its UV bounding box, (Min.U, Min.V)
        /// and (Max.U, Max.V), with the values 0.0 and 10.0 listed in the same order.
        /// </summary>
        private static void _get_open_bounding_box_uvs(Face face,
            out IList<UV> points, out IList<ValueAtPoint> values)
        {
            face.AssertNotNull(nameof(face));

            var pts = new List<UV>();
            var uvBbox = face.GetBoundingBox();
            pts.Add(new UV(uvBbox.Min.U, uvBbox.Min.V));
            pts.Add(new UV(uvBbox.Max.U, uvBbox.Max.V));

            // One list is filled, wrapped, cleared and refilled, so the first ValueAtPoint is
            // built from the list holding 0.0 and the second from the list holding 10.0.
            var val = new List<double>();
            values = new List<ValueAtPoint>();
            val.Add(0.0);
            values.Add(new ValueAtPoint(val));
            val.Clear();
            val.Add(10.0);
            values.Add(new ValueAtPoint(val));

            points = pts;
        }

        private static IList<int> _show_solid(View view, Solid solid, int result)
        {
            view.AssertNotNull(nameof(view));
            solid.AssertNotNull(nameof(solid));

            var sfm = GetOrCreateSpatialFieldManager(view);
            var primitives = new List<int>();
            // Each face gets its own primitive with the identity transform, so a cube yields six
            // indices. All of them are returned so the caller can remove them later.
            foreach (Face face in solid.Faces)
            {
                var primitive = sfm.AddSpatialFieldPrimitive(face, Transform.Identity);
                IList<UV> points;
                IList<ValueAtPoint> values;
                _get_open_bounding_box_uvs(face, out points, out values);
                var domainPoints = new FieldDomainPointsByUV(points);
                var valueAtPoints = new FieldValues(values);
                sfm.UpdateSpatialFieldPrimitive(primitive,
                    domainPoints, valueAtPoints, result);

                primitives.Add(primitive);
            }

            return primitives;
        }

        public static IList<int> ShowHighlightSolid(View view, Solid solid)
        {
            view.AssertNotNull(nameof(view));
            solid.AssertNotNull(nameof(solid));

            var result = GetOrCreateHighlightSchema(view);
            return _show_solid(view, solid, result);
        }

        public static IList<int> ShowIntersectionSolid(View view, Solid solid)
        {
            view.AssertNotNull(nameof(view));
            solid.AssertNotNull(nameof(solid));

            var result = GetOrCreateIntersectionSchema(view);
            return _show_solid(view, solid, result);
        }

        /// <summary>
        /// The schema is looked up once for the whole collection, and the indices from every solid
        /// are merged into one list in iteration order.
        /// </summary>
        public static IList<int> ShowHighlightSolids(View view, ICollection<Solid> solids)
        {
            view.AssertNotNull(nameof(view));
            solids.AssertNotNull(nameof(solids));

            var result = GetOrCreateHighlightSchema(view);
            var primitives = new List<int>();
            foreach (var solid in solids)
            {
                var primitive = _show_solid(view, solid, result);
                primitives.AddRange(primitive);
            }

            return primitives;
        }

        public static IList<int> ShowIntersectionSolids(View view, ICollection<Solid> solids)
        {
            view.AssertNotNull(nameof(view));
            solids.AssertNotNull(nameof(solids));

            var result = GetOrCreateIntersectionSchema(view);
            var primitives = new List<int>();
            foreach (var solid in solids)
            {
                var primitive = _show_solid(view, solid, result);
                primitives.AddRange(primitive);
            }

            return primitives;
        }
        
        /// <summary>
        /// Revit's ArgumentException from removing the index is swallowed, so an index the manager
        /// rejects is ignored without an error. If the view has no manager yet, one is created
        /// first.
        /// </summary>
        public static void RemovePrimitives(View view, int primitive)
        {
            view.AssertNotNull(nameof(view));

            var sfm = GetOrCreateSpatialFieldManager(view);

            try
            {
                sfm.RemoveSpatialFieldPrimitive(primitive);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException)
            {
            }
        }
        
        public static void RemovePrimitives(View view, ICollection<int> primitives)
        {
            view.AssertNotNull(nameof(view));
            primitives.AssertNotNull(nameof(primitives));

            var sfm = GetOrCreateSpatialFieldManager(view);
            // The catch sits inside the loop, so one rejected index does not stop the others from
            // being removed.
            foreach (var primitive in primitives)
            {
                try
                {
                    sfm.RemoveSpatialFieldPrimitive(primitive);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                }
            }
        }
    }
}
