/*
 * Extension methods on a Revit Document group several jobs: shorthand element collectors; lookups
 * of elements, duct types, parameter filters, selection filters and families by id, name or
 * reference; creation of sketch planes and model curves that draw lines, curves, polygons, face
 * normals, edges and solids; transaction wrappers; document identity through a stored Guid; and UI
 * helpers that bring elements into view. Every drawing method that emits straight segments ends in
 * DrawLine, which skips segments shorter than Util.MinLineLength and builds its own sketch plane
 * through CreateSketchPlaneContainsLine. Name lookups scan a FilteredElementCollector and take the
 * first match, so the collector's order decides ties. Most lookups reject family documents before
 * doing any work. Methods that create, load or delete elements change the model, so Revit requires
 * an open transaction around them, which the Invoke family of wrappers can supply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Static extension class; it holds no state, so every call depends only on its arguments and
    /// the document.
    /// </summary>
    public static class DocumentExt
    {
        #region FilteredElementCollector

        /// <summary>
        /// Each of these collector shorthands builds a new FilteredElementCollector over the whole
        /// document, so filters chained onto one result never affect another call's collector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfClass<T>(this Document doc)
            where T : Element
        {
            return new FilteredElementCollector(doc).OfClass(typeof(T));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfClass(this Document doc, Type type)
        {
            return new FilteredElementCollector(doc).OfClass(type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfCategory(this Document doc, BuiltInCategory bic)
        {
            return new FilteredElementCollector(doc).OfCategory(bic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfCategory(this Document doc, ElementId categoryId)
        {
            // An ElementId category goes to OfCategoryId, because OfCategory accepts only the
            // BuiltInCategory enum.
            return new FilteredElementCollector(doc).OfCategoryId(categoryId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfCategories(this Document doc, ICollection<BuiltInCategory> categories)
        {
            return new FilteredElementCollector(doc).OfCategories(categories);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfCategories(this Document doc, ICollection<ElementId> categories)
        {
            return new FilteredElementCollector(doc).OfCategories(categories);
        }
        #endregion

        #region GetElement

        /// <summary>
        /// 尝试通过唯一编码获取特定类型的元素。
        /// 此方法只能获取非 Null 且存活的元素。若指定元素被删除则自动返回 Null。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="doc">项目文档。</param>
        /// <param name="id">唯一id编码。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T TryGetElement<T>(this Document doc, ElementId id) where T : Element
        {
            // The `as T` cast gives null both for a missing element and for an element of another
            // type, and IsValidObject turns a deleted element into null as well, so callers only
            // ever test for null.
            var elem = doc.GetElement(id) as T;
            return elem != null && elem.IsValidObject ? elem : null;
        }

        /// <summary>
        /// 获取特定类型的元素。此方法只能获取非 Null 且存活的元素。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="doc">项目文档。</param>
        /// <param name="id">唯一的 Element Id。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetElement<T>(this Document doc, ElementId id) where T : Element
        {
            var elem = doc.GetElement(id) as T;
            // Unlike TryGetElement, this passes the cast result, which may be null, to
            // AssertValidElement under the name of id instead of returning null.
            elem.AssertValidElement(nameof(id));
            return elem;
        }

        /// <summary>
        /// 获取项目中第一个指定名称的指定类型的元素。
        /// 返回第一个名称匹配的元素。
        /// </summary>
        /// <typeparam name="T">元素类型。</typeparam>
        /// <param name="doc">项目文档。</param>
        /// <param name="name">元素名称，默认为空。</param>
        /// <returns>查找到的元素。若不存在这个元素则返回 Null。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetFirstElement<T>(this Document doc, string name = null)
            where T : Element
        {
            // Every public lookup in this class that starts this way validates the document first
            // and then throws ExceptionHelper.ArgumentWrongType for family documents, so only
            // project documents get past this point.
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var collector = new FilteredElementCollector(doc);
            // A null name matches the first element of type T; otherwise the name must match
            // exactly, ordinal and case-sensitive. When several elements share the name, the
            // collector's order decides which one comes back, and null means none matched.
            var result = collector.OfClass(typeof(T)).FirstOrDefault(x => name == null || x.Name.Equals(name, StringComparison.Ordinal))
                       as T;

            return result;
        }

        /// <summary>
        /// 通过一组 Id 批量获取 <see cref="Element"/>。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="ids">一组要查找元素的 Id。</param>
        /// <remarks>
        /// 返回新的列表，列表顺序与传入 Id 集合一致。
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetElements(this Document doc, IEnumerable<ElementId> ids)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var elements = new List<Element>();
            // A null id sequence gives an empty list rather than an exception.
            if (ids != null)
            {
                foreach (var elementId in ids)
                {
                    // One slot is added per id, including ids that find nothing, for which
                    // GetElement gives null, so index i of the result always lines up with the
                    // i-th id.
                    elements.Add(doc.GetElement(elementId));
                }
            }

            return elements;
        }

        /// <summary>
        /// 通过一组 <see cref="Reference"/> 批量获取元素。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="references">引用的参照集合。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetElements(this Document doc, IEnumerable<Reference> references)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var elements = new List<Element>();
            // One element is added per reference, in the order the references are enumerated.
            foreach (var reference in references)
            {
                elements.Add(doc.GetElement(reference));
            }

            return elements;
        }

        /// <summary>
        /// 通过指定选择过滤器，根据过滤器筛选出的一组元素。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="selectionFilterName">选择过滤器名称。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetElements(this Document doc, string selectionFilterName)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // 获取指定名称的选择过滤器元素
            SelectionFilterElement filter = GetSelectionFilter(doc, selectionFilterName);
            // GetSelectionFilter returns null when no filter has the name; the assertion turns
            // that case into an error before GetElementIds is called.
            filter.AssertNotNull(nameof(filter));

            ICollection<ElementId> iCollection = filter.GetElementIds();

            // Delegates to the ElementId overload, which repeats the document checks and keeps the
            // result in the same order as the filter's id collection.
            return GetElements(doc, iCollection);
        }

        #endregion

        #region GetTypesByFamilyName

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetTypesByFamilyName<T>(this Document doc, params string[] names)
            where T : ElementType
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var collector = new FilteredElementCollector(doc);
            // The query is deferred: the Where clause runs only when the caller enumerates the
            // result, and it reads names at that time. A type matches when its FamilyName equals
            // any of the names, ignoring case, so an empty names array matches nothing.
            var types = collector.OfClass(typeof(T)).Cast<T>()
                .Where(x => names.Any(name => x.FamilyName.Equals(name, StringComparison.OrdinalIgnoreCase)));

            return types;
        }

        /// <summary>
        /// 通过风管形状枚举获取对应的风管类型。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="shape">风管形状。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<DuctType> GetDuctTypesByShape(this Document doc, DuctShape shape)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // Each shape is looked up under two family names, one in each spelling listed, so the
            // search succeeds whichever of the two names the duct families carry.
            switch (shape)
            {
                case DuctShape.Rectangular:
                    return doc.GetTypesByFamilyName<DuctType>("矩形风管", "Rectangular Duct");
                case DuctShape.Round:
                    return doc.GetTypesByFamilyName<DuctType>("圆形风管", "Round Duct");
                case DuctShape.Oval:
                    return doc.GetTypesByFamilyName<DuctType>("椭圆形风管", "Oval Duct");
                default:
                    // Any DuctShape value other than the three handled here throws instead of
                    // returning an empty sequence.
                    throw new ArgumentOutOfRangeException(nameof(shape));
            }
        }

        #endregion

        #region ParameterFilter

        /// <summary>
        /// 获取项目中的所有过滤器的集合。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ParameterFilterElement> GetAllParameterFilters(this Document doc)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var collector = new FilteredElementCollector(doc);
            // Filters come back sorted by name; like the other collector queries, the sorting runs
            // when the result is enumerated.
            return collector.OfClass(typeof(ParameterFilterElement)).OrderBy(x => x.Name).Cast<ParameterFilterElement>();
        }

        /// <summary>
        /// 通过名称，获取项目中已经存在的过滤器。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="name">过滤器名称。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ParameterFilterElement GetParameterFilter(this Document doc, string name)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // An empty or null name is rejected before the collector is built.
            name.AssertNotNullOrEmpty(nameof(name));
            var collector = new FilteredElementCollector(doc);
            // Returns the first filter whose Name passes OrdinalEquals with the given name and the
            // flag true, or null when none does.
            return collector.OfClass(typeof(ParameterFilterElement)).FirstOrDefault(a => a.Name.OrdinalEquals(name, true)) as ParameterFilterElement;
        }

        /// <summary>
        /// 通过名称，寻找并删除已经存在的过滤器。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="name">过滤器名称。</param>
        /// <returns>若成功删除了元素则返回 True 否则返回 False。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteParameterFilter(this Document doc, string name)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            name.AssertNotNullOrEmpty(nameof(name));
            // Reuses GetParameterFilter, so the same name matching decides which filter is
            // deleted; only the first match is removed even if other filters share the name.
            var filter = doc.GetParameterFilter(name);
            if (filter == null)
            {
                return false;
            }

            // Deleting changes the model, so this call needs an open transaction, for example one
            // started by Invoke.
            doc.Delete(filter.Id);
            return true;
        }

        /// <summary>
        /// 从给定的参数过滤器数据载入项目中。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="filterModel">参数过滤器数据信息</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportParameterFilter(this Document doc, ParameterFilterElementModel filterModel)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            filterModel.AssertNotNull(nameof(filterModel));
            // FilterIO.CreateFilterFromModel builds the filter in the document from the model; it
            // creates elements, so it also needs an open transaction.
            FilterIO.CreateFilterFromModel(filterModel, doc);
        }

        /// <summary>
        /// 根据指定 xml 文件位置，读取并导入其中的参数过滤器配置。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="path">文件路径。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ImportParameterFilter(this Document doc, string path)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            path.AssertNotNullOrEmpty(nameof(path));
            // The XML file at path is read into a model first.
            ParameterFilterElementModel model = FilterIO.ReadFilterModelXml(path);
            if (model == null)
            {
                // A null model ends the import quietly, with nothing created and no exception
                // raised.
                return;
            }

            FilterIO.CreateFilterFromModel(model, doc);
        }

        #endregion

        #region SelectionFilter

        /// <summary>
        /// 获取项目中的所有选择过滤器。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<SelectionFilterElement> GetAllSelectionFilters(this Document doc)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var collector = new FilteredElementCollector(doc);
            // Unlike GetAllParameterFilters, these results are not sorted; they keep the
            // collector's order.
            return collector.OfClass(typeof(SelectionFilterElement)).Cast<SelectionFilterElement>();
        }

        /// <summary>
        /// 通过名称寻找已存在的的选择器。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="name">选择器名称。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SelectionFilterElement GetSelectionFilter(this Document doc, string name)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            name.AssertNotNullOrEmpty(nameof(name));
            var collector = new FilteredElementCollector(doc);
            // Returns the first selection filter whose Name passes OrdinalEquals with the given
            // name and the flag true, or null when none matches.
            return collector.OfClass(typeof(SelectionFilterElement)).FirstOrDefault(a => a.Name.OrdinalEquals(name, true)) as SelectionFilterElement;
        }

        /// <summary>
        /// 通过名称，寻找并删除已经存在的过滤器。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="name">过滤器名称。</param>
        /// <returns>若成功删除了元素则返回 True 否则返回 False。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteSelectionFilter(this Document doc, string name)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // The name is not checked here because GetSelectionFilter asserts it is neither null
            // nor empty.
            var filter = doc.GetSelectionFilter(name);
            if (filter == null)
            {
                return false;
            }

            // As with parameter filters, the delete needs an open transaction and removes only the
            // first matching filter.
            doc.Delete(filter.Id);
            return true;
        }

        #endregion

        #region Sketch

        /// <summary>
        /// 通过法平面创建草图面。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="plane">法平面。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SketchPlane CreateSketchPlane(this Document doc, Plane plane)
        {
            // SketchPlane.Create adds a new element to the document on each call, so repeated
            // calls make separate sketch planes and need an open transaction.
            return SketchPlane.Create(doc, plane);
        }

        /// <summary>
        /// 创建一个 <see cref="SketchPlane"/> 使其包含指定的线段。
        /// 创建时尽可能的进行了类垂直平面最优化。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="line">用于创建线平面的线。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SketchPlane CreateSketchPlaneContainsLine(this Document doc, Line line)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)line) == null)
            {
                throw new ArgumentNullException(nameof(line));
            }

            // A bound line is anchored at its start point; an unbound line has no end points, so
            // its Origin is used.
            var endPoint = line.IsBound ? line.GetEndPoint(0) : line.Origin;

            // 用于叉乘的基向量
            XYZ crossDir;
            // The plane normal is the line direction crossed with a basis vector, which makes the
            // normal perpendicular to the line, so the plane contains it. A vertical line crossed
            // with Z would give a zero vector, which is why X is used in that case.
            if (line.Direction.IsVertical())
            {
                // 若线段竖直，则叉乘 X 轴，得到 XOZ 平面。
                crossDir = XYZ.BasisX;
            }
            else
            {
                // 否则叉乘 Z 轴，得到包含该线段的竖直平面。
                crossDir = XYZ.BasisZ;
            }
            
            // Examples: direction (1,0,0) × Z = (0,-1,0), a vertical plane through the line;
            // direction (0,0,1) × X = (0,1,0), the XOZ plane. For any non-vertical line the normal
            // has no Z part, so the plane is always vertical.
            var normal = line.Direction.CrossProduct(crossDir);

            var plane = PlaneRevit.CreateByNormalAndOrigin(normal, endPoint);
            var sketchPlane = SketchPlane.Create(doc, plane);

            return sketchPlane;
        }

        /// <summary>
        /// 根据线段创建 <see cref="SketchPlane"/>。
        /// 这个方法会自动创建包含指定线段 <see cref="Autodesk.Revit.DB.Curve"/> 的平面。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="curve">用于创建草图平面的曲线。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SketchPlane CreateSketchPlaneContainsCurve(this Document doc, Curve curve)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)curve) == null)
            {
                throw new ArgumentNullException(nameof(curve));
            }

            // The plane passes through the curve's start point with the normal from GetNormal;
            // NewModelCurve needs the curve to lie in the sketch plane it is given.
            var origin = curve.GetEndPoint(0);
            var normal = curve.GetNormal();

            var plane = PlaneRevit.CreateByNormalAndOrigin(normal, origin);
            var sketchPlane = SketchPlane.Create(doc, plane);

            return sketchPlane;
        }

        #endregion

        #region Draw

        /// <summary>
        /// 根据指定的两个点，在文档中绘制一条直线。
        /// </summary>
        /// <param name="doc">当前使用的文档。</param>
        /// <param name="point1">第一个位置坐标。</param>
        /// <param name="point2">第二个位置坐标。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelLine DrawLine(this Document doc, XYZ point1, XYZ point2)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (point1 == null)
            {
                throw new ArgumentNullException(nameof(point1));
            }

            if (point2 == null)
            {
                throw new ArgumentNullException(nameof(point2));
            }

            // Segments shorter than Util.MinLineLength, including two identical points, create
            // nothing and return null, which callers that append the result pass on unchanged.
            if (point1.DistanceTo(point2) < Util.MinLineLength)
            {
                return null;
            }

            var line = Line.CreateBound(point1, point2);
            var sketchPlane = doc.CreateSketchPlaneContainsLine(line);

            // Family documents create model curves through FamilyCreate and project documents
            // through Create; this is the only drawing method here that makes that choice.
            var curve = doc.IsFamilyDocument ?
                doc.FamilyCreate.NewModelCurve(line, sketchPlane) :
                doc.Create.NewModelCurve(line, sketchPlane);

            // For a straight line, NewModelCurve produces a ModelLine, so the cast keeps the
            // specific type.
            return curve as ModelLine;
        }

        /// <summary>
        /// 根据指定的曲线，在当前文档中绘制一条曲线。
        /// </summary>
        /// <param name="doc">当前的文档。</param>
        /// <param name="curve">曲线信息。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurve DrawCurve(this Document doc, Curve curve)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)curve) == null)
            {
                throw new ArgumentNullException(nameof(curve));
            }

            var sketchPlane = doc.CreateSketchPlaneContainsCurve(curve);
            // The curve is drawn on a plane built by CreateSketchPlaneContainsCurve, so one new
            // sketch plane is created for each curve drawn.
            return doc.Create.NewModelCurve(curve, sketchPlane);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ModelCurve CreateCurveTupeWithFactory(this Document doc, Curve curve, XYZ orgin, XYZ normal)
        {
            // Builds a plane from the given origin and normal and draws the curve on a new sketch
            // plane there; callers pass a curve's own center and normal, so the curve lies in the
            // plane.
            Plane plane = PlaneRevit.CreateByNormalAndOrigin(normal, orgin);
            SketchPlane sketchplane = doc.CreateSketchPlane(plane);
            return doc.Create.NewModelCurve(curve, sketchplane);
        }

        /// <summary>
        /// 根据指定的曲线，在当前文档中绘制曲线或是折线。
        /// </summary>
        /// <remarks>
        /// 直线、圆弧和椭圆直接绘制，其他曲线会转化成线段绘制。
        /// </remarks>
        /// <param name="doc">当前的文档。</param>
        /// <param name="curve">曲线信息。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawCurves(this Document doc, Curve curve)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)curve) == null)
            {
                throw new ArgumentNullException(nameof(curve));
            }

            var modelCurveArray = new ModelCurveArray();

            // 直线
            if (curve is Line line)
            {
                // Straight lines go through DrawLine, so the minimum-length check and the
                // vertical-plane choice apply, and a too-short line adds a null entry.
                modelCurveArray.Append(doc.DrawLine(curve.GetEndPoint(0), curve.GetEndPoint(1)));
                return modelCurveArray;
            }

            // 弧线
            if (curve is Arc arc)
            {
                // An arc lies in the plane through its center with its normal, so that plane is
                // used directly instead of being derived from end points.
                XYZ center = arc.Center;
                XYZ normal = arc.Normal;
                modelCurveArray.Append(doc.CreateCurveTupeWithFactory(arc, center, normal));
                return modelCurveArray;
            }

            // 椭圆
            if (curve is Ellipse ellipse)
            {
                // An ellipse is handled like an arc, on the plane set by its center and normal.
                XYZ center = ellipse.Center;
                XYZ normal = ellipse.Normal;
                modelCurveArray.Append(doc.CreateCurveTupeWithFactory(ellipse, center, normal));
                return modelCurveArray;
            }

            // Any other curve type, such as a spline, is replaced by its tessellation: each pair
            // of consecutive points becomes one straight segment, so n points give n-1 lines.
            IList<XYZ> points = curve.Tessellate();
            XYZ prev = points.First();
            foreach (XYZ point in points.Skip(1))
            {
                modelCurveArray.Append(doc.DrawLine(prev, point));
                prev = point;
            }

            return modelCurveArray;
        }

        /// <summary>
        /// 在项目中绘制一个指定的曲线回路。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <param name="curveLoop">曲线回路信息。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawCurveLoop(this Document doc, CurveLoop curveLoop)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (curveLoop == null)
            {
                throw new ArgumentNullException(nameof(curveLoop));
            }

            // NewModelCurveArray takes a CurveArray, so the loop's curves are copied into one in
            // loop order.
            var array = new CurveArray();
            foreach (Curve item in curveLoop)
            {
                array.Append(item);
            }

            // All curves share one sketch plane taken from the loop itself, so the loop must be
            // planar for GetPlane to give a plane.
            Plane plane = curveLoop.GetPlane();
            SketchPlane sketchPlane = doc.CreateSketchPlane(plane);
            return doc.Create.NewModelCurveArray(array, sketchPlane);
        }

        /// <summary>
        /// 在当前文档中，根据提供的点数组，绘制一个多段线多边形。
        /// </summary>
        /// <remarks>
        /// 点的顺序，表示了这个多边形的边方向及其外接圆弧。
        /// </remarks>
        /// <param name="doc">当前文档。</param>
        /// <param name="points">在当前项目坐标空间下，多边形的所有点按顺序排序的列表。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawPolygon(this Document doc, List<XYZ> points)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }

            // first and prev start at XYZ.Zero only as placeholders; both are overwritten by the
            // first point, except for an empty list.
            XYZ first = XYZ.Zero;
            XYZ prev = XYZ.Zero;
            bool isFirstTime = true;
            var array = new ModelCurveArray();
            ModelLine line = null;
            foreach (XYZ item in points)
            {
                // 记录第一个点位置
                if (isFirstTime)
                {
                    first = item;
                    isFirstTime = false;
                }
                else
                {
                    // Each edge is drawn from the current point back to the previous one. For
                    // points A, B, C this draws B→A and C→B here and then C→A as the closing edge.
                    line = doc.DrawLine(item, prev);
                    array.Append(line);
                }

                prev = item;
            }

            // Closes the polygon from the last point to the first. With an empty list or a single
            // point both ends coincide, DrawLine returns null, and a null entry is appended.
            line = doc.DrawLine(prev, first);
            array.Append(line);
            return array;
        }

        /// <summary>
        /// 在当前文档中，根据提供的点数组，绘制多个多段线多边形。
        /// </summary>
        /// <remarks>
        /// 点的顺序，表示了这个多边形的边方向及其外接圆弧。
        /// </remarks>
        /// <param name="doc">当前文档。</param>
        /// <param name="loops">在当前项目坐标空间下，多边形的所有点按顺序排序的列表。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArrArray DrawPolygons(this Document doc, List<List<XYZ>> loops)
        {
            doc.AssertNotNull(nameof(doc));
            loops.AssertNotNull(nameof(loops));

            var array = new ModelCurveArrArray();
            // Each inner list is drawn as its own closed polygon, and the results keep the input
            // order.
            foreach (var maxYLoop in loops)
            {
                var b = doc.DrawPolygon(maxYLoop);
                array.Append(b);
            }

            return array;
        }

        /// <summary>
        /// 可视化显示给定曲面中的所有三角网格法向量。
        /// </summary>
        /// <remarks>
        /// 给定曲面的三角面片是逆时针的，其归一化叉积是法向量。
        /// </remarks>
        /// <param name="doc">文档。</param>
        /// <param name="face">曲面。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawFaceTriNormals(this Document doc, Face face)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)face) == null)
            {
                throw new ArgumentNullException(nameof(face));
            }

            // The face is triangulated, and one line is drawn per triangle, from its centroid
            // along its unit normal, so every line is one internal unit long.
            Mesh mesh = face.Triangulate();
            int n = mesh.NumTriangles;
            var array = new ModelCurveArray();
            for (int i = 0; i < n; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);

                // 三角环网格的质心。我们将绘制从该点开始的法线。
                XYZ center = (triangle.get_Vertex(0) + triangle.get_Vertex(1) + triangle.get_Vertex(2)) / 3.0;

                var faceVa = triangle.get_Vertex(1) - triangle.get_Vertex(0);
                var faceVb = triangle.get_Vertex(2) - triangle.get_Vertex(0);

                // 通过右手法则叉乘面法向量（逆时针）
                XYZ faceNormal = faceVa.CrossProduct(faceVb).Normalize();
                var line = doc.DrawLine(center, center + faceNormal);
                array.Append(line);
            }
            return array;
        }

        /// <summary>
        /// 绘出指定边缘的计算后上顶点。
        /// </summary>
        /// <remarks>
        /// 将边线按图元指定的方式离散为小线段，计算离散后的顶点，并把顶点按顺序绘制出来。
        /// </remarks>
        /// <param name="doc">项目文档。</param>
        /// <param name="edge">边线。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawEdge(this Document doc, Edge edge)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)edge) == null)
            {
                throw new ArgumentNullException(nameof(edge));
            }

            // The edge is tessellated into points, and consecutive pairs become lines, so n points
            // produce n-1 segments, each subject to DrawLine's minimum length.
            var points = edge.Tessellate().ToList();
            var array = new ModelCurveArray();

            for (var i = 0; i < points.Count - 1; i++)
            {
                var a = doc.DrawLine(points[i], points[i + 1]);
                array.Append(a);
            }

            return array;
        }

        /// <summary>
        /// 绘出指定边缘的计算后上顶点。
        /// </summary>
        /// <remarks>
        /// 将边线按图元指定的方式离散为小线段，计算离散后的顶点，并把顶点按顺序绘制出来。
        /// </remarks>
        /// <param name="doc">项目文档。</param>
        /// <param name="edges">边线列表。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArrArray DrawEdges(this Document doc, List<Edge> edges)
        {
            var array = new ModelCurveArrArray();
            // Each edge gets its own ModelCurveArray in the output, in input order.
            foreach (Edge edge in edges)
            {
                var a = doc.DrawEdge(edge);
                array.Append(a);
            }

            return array;
        }

        /// <summary>
        /// 绘出指定边缘的计算后上顶点。
        /// </summary>
        /// <remarks>
        /// 将边线按图元指定的方式离散为小线段，计算离散后的顶点，并把顶点按顺序绘制出来。
        /// </remarks>
        /// <param name="doc">项目文档。</param>
        /// <param name="edges">边线集合。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArrArray DrawEdges(this Document doc, EdgeArray edges)
        {
            var array = new ModelCurveArrArray();
            foreach (Edge edge in edges)
            {
                var a = doc.DrawEdge(edge);
                array.Append(a);
            }

            return array;
        }

        /// <summary>
        /// 绘出指定形状。
        /// </summary>
        /// <remarks>
        /// 将边缘按定义好的计算方式分段，并将所有分段的结果依次绘制出来。
        /// </remarks>
        /// <param name="doc">项目文档。</param>
        /// <param name="face">边缘形状。</param>
        /// <param name="drawNormal">给定一个表示是否要绘制法向的 <see cref="bool"/>。</param>
        /// <param name="normalLen">法向量长度。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ModelCurveArrArray> DrawFaceEadges(this Document doc, Face face, bool drawNormal = false, double normalLen = 1.0)
        {
            var maxYVectorLoopCollection = new List<ModelCurveArrArray>();
            // EdgeLoops holds one EdgeArray per boundary loop of the face, such as an outer loop
            // and the loops of any holes, and each is drawn separately.
            foreach (EdgeArray item in face.EdgeLoops)
            {
                ModelCurveArrArray edges = doc.DrawEdges(item);
                maxYVectorLoopCollection.Add(edges);
            }

            if (drawNormal)
            {
                // 只有目标是平面时才画面法向
                if (face is PlanarFace planarFace)
                {
                    // 取曲面的原点和面外单位法向量
                    XYZ origin = planarFace.Origin;
                    XYZ normal = origin + planarFace.FaceNormal * normalLen;
                    // The normal line starts at the plane's Origin and runs normalLen along
                    // FaceNormal; it is created in the document but left out of the returned list.
                    _ = doc.DrawLine(origin, normal);
                }
            }

            return maxYVectorLoopCollection;
        }

        /// <summary>
        /// 绘出指定几何体。
        /// </summary>
        /// <remarks>
        /// 将几何体所有的平面依次绘出，若指定了法向则一并绘出。
        /// </remarks>
        /// <param name="doc">项目文档。</param>
        /// <param name="solid">一个用于绘出图形的几何体对象。</param>
        /// <param name="drawNormal">给定一个表示是否要绘制法向的 <see cref="bool"/>。</param>
        /// <param name="normalLen">法向量长度。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<ModelCurveArrArray>> DrawSolid(this Document doc, Solid solid, bool drawNormal = false, double normalLen = 1.0)
        {
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (((GeometryObject)solid) == null)
            {
                throw new ArgumentNullException(nameof(solid));
            }

            var result = new List<List<ModelCurveArrArray>>();
            // One entry per face of the solid, each holding that face's drawn edge loops.
            foreach (Face item in solid.Faces)
            {
                List<ModelCurveArrArray> plane = doc.DrawFaceEadges(item, drawNormal, normalLen);
                result.Add(plane);
            }

            return result;
        }
        #endregion

        #region Edit

        /// <summary>
        /// 启动一个区分写权限的 <see cref="Transaction"/>，用于修改文档。
        /// </summary>
        /// <param name="doc">要修改的文档。</param>
        /// <param name="action">被修改的行为。</param>
        /// <param name="name">事务的名字。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Invoke(this Document doc, Action<Transaction> action, string name = "DOC_INVOKE")
        {
            using (var ts = new Transaction(doc, name))
            {
                // The action receives the started transaction and may commit or roll it back
                // itself, so the status is checked afterwards instead of committing blindly.
                ts.Start();
                action(ts);
                // Still Started means the action left it open, so it is committed; already
                // finished transactions are left alone; an Error status is rolled back. An
                // exception from the action skips this switch, and the using block disposes the
                // uncommitted transaction.
                switch (ts.GetStatus())
                {
                    case TransactionStatus.Started:
                        ts.Commit();
                        break;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        break;
                    case TransactionStatus.Error:
                        ts.RollBack();
                        break;
                }
            }
        }

        /// <summary>
        /// 启动一个区分写权限的 <see cref="Transaction"/>，对文档进行修改，并获取返回结果。
        /// </summary>
        /// <typeparam name="TResult">返回值类型。</typeparam>
        /// <param name="doc">要修改的文档。</param>
        /// <param name="func">被修改的行为。</param>
        /// <param name="name">事务的名字。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult Invoke<TResult>(this Document doc, Func<Transaction, TResult> func, string name = "DOC_INVOKE")
        {
            using (var ts = new Transaction(doc, name))
            {
                ts.Start();
                // Same status handling as the Action version; the result is returned in every
                // case, even when the transaction ends in a rollback, so it may describe changes
                // that were undone.
                var result = func(ts);

                switch (ts.GetStatus())
                {
                    case TransactionStatus.Started:
                        ts.Commit();
                        return result;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        return result;
                    case TransactionStatus.Error:
                        ts.RollBack();
                        return result;
                    default:
                        return result;
                }
            }
        }

        /// <summary>
        /// 启动一个区分写权限的 <see cref="SubTransaction"/>，用于修改文档。
        /// </summary>
        /// <param name="doc">要修改的文档。</param>
        /// <param name="action">被修改的行为。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeSub(this Document doc, Action<SubTransaction> action)
        {
            // A SubTransaction can only start inside an open Transaction, so this wrapper must run
            // within Invoke or another started transaction.
            using (var sub = new SubTransaction(doc))
            {
                sub.Start();
                action(sub);
                // Only the Started and Error statuses trigger an action here; any other status
                // leaves the sub-transaction as the action left it.
                switch (sub.GetStatus())
                {
                    case TransactionStatus.Started:
                        sub.Commit();
                        break;
                    case TransactionStatus.Error:
                        sub.RollBack();
                        break;
                }
            }
        }

        /// <summary>
        /// 启动一个区分写权限的 <see cref="SubTransaction"/>，对文档进行修改，并获取返回结果。
        /// </summary>
        /// <typeparam name="TResult">返回值类型。</typeparam>
        /// <param name="doc">要修改的文档。</param>
        /// <param name="func">被修改的行为。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult InvokeSub<TResult>(this Document doc, Func<SubTransaction, TResult> func)
        {
            using (var sub = new SubTransaction(doc))
            {
                sub.Start();
                // As with Invoke, the result is returned whatever the final status of the
                // sub-transaction.
                var result = func(sub);

                switch (sub.GetStatus())
                {
                    case TransactionStatus.Started:
                        sub.Commit();
                        return result;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        return result;
                    case TransactionStatus.Error:
                        sub.RollBack();
                        return result;
                    default:
                        return result;
                }
            }
        }

        /// <summary>
        /// 启动一个区分写权限的 <see cref="TransactionGroup"/>，用于可回退的修改文档。
        /// </summary>
        /// <param name="doc">要修改的文档。</param>
        /// <param name="action">被修改的行为。</param>
        /// <param name="name">事务的名字。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeGroup(this Document doc, Action<TransactionGroup> action, string name = "DOC_INVOKE")
        {
            // A TransactionGroup wraps several transactions and cannot be started while a
            // transaction is open, so the action starts and finishes its own transactions, for
            // example through Invoke.
            using (var tsGroup = new TransactionGroup(doc, name))
            {
                tsGroup.Start();
                action(tsGroup);
                switch (tsGroup.GetStatus())
                {
                    case TransactionStatus.Started:
                        // Commit keeps the inner transactions as separate undo entries;
                        // Assimilate, which is not used here, would merge them into one.
                        tsGroup.Commit();
                        break;
                    case TransactionStatus.Error:
                        tsGroup.RollBack();
                        break;
                }
            }
        }

        /// <summary>
        /// 启动一个区分写权限的 <see cref="TransactionGroup"/>，
        /// 用于可回退的修改文档，并获取返回结果。
        /// </summary>
        /// <typeparam name="TResult">返回值类型。</typeparam>
        /// <param name="doc">要修改的文档。</param>
        /// <param name="func">被修改的行为。</param>
        /// <param name="name">事务的名字。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult InvokeGroup<TResult>(this Document doc, Func<TransactionGroup, TResult> func, string name = "DOC_INVOKE")
        {
            using (var tsGroup = new TransactionGroup(doc, name))
            {
                tsGroup.Start();
                // The result is returned whether the group is committed, rolled back or already
                // finished.
                var result = func(tsGroup);

                switch (tsGroup.GetStatus())
                {
                    case TransactionStatus.Started:
                        tsGroup.Commit();
                        return result;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        return result;
                    case TransactionStatus.Error:
                        tsGroup.RollBack();
                        return result;
                    default:
                        return result;
                }
            }
        }
        #endregion

        #region Ids and Guid

        /// <summary>
        /// 判断文档中是否含有目标图元。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="id">图元 Id</param>
        /// <returns>如果存在则返回 True, 否者返回 False</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasElement(this Document doc, ElementId id)
        {
            doc.AssertNotNull(nameof(doc));
            // The id must be non-null and valid before the lookup is attempted; this assertion is
            // not inside the try block.
            id.AssertNotNullAndValid(nameof(id));

            try
            {
                // The element wrapper is disposed after the check because only its existence and
                // validity matter here.
                using (var element = doc.GetElement(id))
                {
                    if (element != null && element.IsValidObject)
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup is shown through ShowExceptionMessage and reported
                // as false instead of propagating.
                ex.ShowExceptionMessage();
                return false;
            }
        }

        /// <summary>
        /// 获取指定文档的全局唯一的 Guid 编码。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="create">指定当文档没有对应的 Guid 编码时，是否创建一个链接。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Guid GetGuid(this Document doc, bool create = false)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // The Guid is stored under the key "DocumentGuid" through NamedGuidStorage; create
            // decides whether one is made when none is stored, and the out value is returned
            // regardless of the call's own outcome.
            NamedGuidStorage.GetGuid(doc, "DocumentGuid", out var guid, create);
            return guid;
        }
        #endregion

        #region View

        /// <summary>
        /// 获取指定文档，通过应用程序打开的 <see cref="UIDocument"/>。
        /// </summary>
        /// <param name="doc">指定的项目文档。</param>
        /// <param name="allowSwitch">
        /// 指定当当前应用程序中打开的文档和给定的参数文档不一致时，
        /// 是否允许调用这个文档的窗口。
        /// </param>
        /// <exception cref="DocumentPathNullException">文档路径为空。</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UIDocument GetUiDocument(this Document doc, bool allowSwitch)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            var path = doc.PathName;
            // An unsaved document has no PathName, so it can be neither reopened nor activated,
            // and an exception is thrown.
            if (path.IsNullOrEmpty())
            {
                throw new DocumentPathNullException(doc);
            }

            var current = Workspace.UiApp.ActiveUIDocument;
            // The two documents are compared by their stored Guids, with create set to false so
            // this comparison never writes to either document.
            var guid1 = doc.GetGuid(false);
            var guid2 = current.Document.GetGuid(false);

            if (guid1 == guid2)
            {
                return current;
            }

            // For a different document, allowSwitch opens or activates it by path in the UI;
            // otherwise a new UIDocument wraps it without changing the active window.
            return allowSwitch ? Workspace.UiApp.OpenAndActivateDocument(path) : new UIDocument(doc);
        }

        /// <summary>
        /// 获取项目中链接的所有 Revit 文档。
        /// </summary>
        /// <param name="doc">活动文档。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<LinkedDocument> GetLinkedDocuments(this Document doc)
        {
            doc.AssertNotNull(nameof(doc));

            IList<LinkedDocument> links = new List<LinkedDocument>();
            // Each RevitLinkInstance in the document becomes one LinkedDocument, so a model linked
            // several times appears once per instance.
            FilteredElementCollector linkInstances = doc.OfClass<RevitLinkInstance>();

            foreach (Element element in linkInstances)
            {
                var linkInstance = element as RevitLinkInstance;
                var linkedDocument = new LinkedDocument(linkInstance);
                links.Add(linkedDocument);
            }

            return links;
        }

        /// <summary>
        /// 激活一个文档中的特定元素显示在视图窗口中，并选中它。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="id">图元 id。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowElements(this Document doc, ElementId id)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // Passing true may switch the active window to this document so that the element can
            // be shown there.
            UIDocument uiDoc = doc.GetUiDocument(true);
            if (uiDoc == null)
            {
                throw new InvalidOperationException("无法确定当前的 UIDocument。");
            }

            uiDoc.ShowElements(id);
        }

        /// <summary>
        /// 激活一个文档中的特定元素显示在视图窗口中，并选中它。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="elem">图元元素。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowElements(this Document doc, Element elem)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            elem.AssertNotNullAndValid(nameof(elem));
            // Validates the element and forwards its Id to the ElementId overload, which performs
            // the UI work.
            doc.ShowElements(elem.Id);
        }

        /// <summary>
        /// 激活一个文档中的一组元素显示在视图窗口中，并选中它。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        /// <param name="ids">一组图元 id。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowElements(this Document doc, ICollection<ElementId> ids)
        {
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // The same UI lookup as the single-id overload, but the whole id collection is shown
            // at once.
            UIDocument uiDoc = doc.GetUiDocument(true);
            if (uiDoc == null)
            {
                throw new InvalidOperationException("无法确定当前的 UIDocument。");
            }

            uiDoc.ShowElements(ids);
        }
        #endregion

        #region Family

        /// <summary>
        /// 从当前文档中，根据族文件位置获取或载入族。
        /// </summary>
        /// <param name="doc">当前文档。</param>
        /// <param name="familyPath">族文件位置。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Family GetOrLoadFamily(this Document doc, string familyPath)
        {
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            familyPath.AssertNotNullOrEmpty(nameof(familyPath));
            var collector = new FilteredElementCollector(doc).OfClass(typeof(Family));
            // An existing family is matched by the file name without extension, so a path ending
            // in Door.rfa looks for a family named Door.
            var familyName = Path.GetFileNameWithoutExtension(familyPath);
            var family = collector.FirstOrDefault(x => x.Name.OrdinalEquals(familyName, false)) as Family;

            if (family == null)
            {
                // Loading happens only when no family of that name exists; it changes the model
                // and needs an open transaction, and the family comes from LoadFamily's out
                // parameter.
                doc.LoadFamily(familyPath, out family);
            }

            return family;
        }

        /// <summary>
        /// 一个方法库，用于在一个文档中从指定的族文件中获取或加载一个族类型。
        /// </summary>
        /// <param name="doc">要处理的文档。</param>
        /// <param name="familyPath">族文件路径。</param>
        /// <param name="symbolName">族类型的名称。</param>
        /// <returns>返回加载完成的族类型，或 Null 表示无法加载的族。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetOrLoadOneSymbol(this Document doc, string familyPath, string symbolName)
        {
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            familyPath.AssertNotNullOrEmpty(nameof(familyPath));
            symbolName.AssertNotNullOrEmpty(nameof(symbolName));

            var collector = new FilteredElementCollector(doc).OfClass(typeof(Family));
            var familyName = Path.GetFileNameWithoutExtension(familyPath);
            var family = collector.FirstOrDefault(x => x.Name.OrdinalEquals(familyName, false)) as Family;

            if (family != null)
            {
                // Searches the already loaded family's types by name before loading anything, so a
                // type already in the project is reused.
                ISet<ElementId> familySymbols = family.GetFamilySymbolIds();
                foreach (ElementId item in familySymbols)
                {
                    var symbol = doc.GetElement(item) as FamilySymbol;
                    if (symbol.Name.OrdinalEquals(symbolName, false))
                    {
                        return symbol;
                    }
                }
            }

            // When the family or the type is missing, only that one type is loaded from the file,
            // and failure throws rather than returning null.
            var isSuccess = doc.LoadFamilySymbol(familyPath, symbolName, out var newSymbol);
            if (!isSuccess)
            {
                throw new InvalidOperationException("族类型 " + symbolName + " 不存在。");
            }

            return newSymbol;
        }

        /// <summary>
        /// 一个方法库，用于在一个文档中从指定的族文件中获取或加载一个族类型。
        /// 这个方法从 <see cref="Family.GetFamilySymbolIds"/> 中查找所需要的族类型。
        /// </summary>
        /// <param name="doc">要处理的文档。</param>
        /// <param name="familyPath">族文件路径。</param>
        /// <param name="symbolName">族类型的名称。</param>
        /// <returns>返回加载完成的族类型，或 Null 表示无法加载的族。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetOrLoadAllSymbol(this Document doc, string familyPath, string symbolName)
        {
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            familyPath.AssertNotNullOrEmpty(nameof(familyPath));
            symbolName.AssertNotNullOrEmpty(nameof(symbolName));

            // Unlike GetOrLoadOneSymbol, this loads the whole family when it is missing, with all
            // its types, and then searches the types by name.
            var family = doc.GetOrLoadFamily(familyPath);
            if (family == null)
            {
                return null;
            }

            ISet<ElementId> familySymbols = family.GetFamilySymbolIds();
            foreach (ElementId item in familySymbols)
            {
                Element element = doc.GetElement(item);
                // The type check skips ids that do not resolve to a FamilySymbol; when no type
                // name matches, null is returned instead of an exception.
                if (element is FamilySymbol symbol && symbol.Name.OrdinalEquals(symbolName, false))
                {
                    return symbol;
                }
            }

            return null;
        }

        #endregion

        #region Comparer

        /// <summary>
        /// 判断当前文档和指定文档是否相同。
        /// </summary>
        /// <param name="doc">参考文档。</param>
        /// <param name="other">比较的文档。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSame(this Document doc, Document other)
        {
            // Document comparison is delegated entirely to DocumentUtils.IsSame.
            return DocumentUtils.IsSame(doc, other);
        }
        #endregion
    }
}
