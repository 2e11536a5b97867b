/*
 * Wraps common Revit document tasks as static helpers: finding links and families, loading family
 * types, querying elements, drawing temporary model curves, and running delegates inside
 * transactions. The geometry helpers build on each other. Solids split into faces, faces into edge
 * loops, edges into tessellated points, and every straight segment ends in DrawLine, which creates
 * its own sketch plane through CreateSketchPlaneContainsLine. The drawing and loading helpers
 * change the document, so Revit requires them to run inside an open transaction; the Invoke,
 * InvokeSub and InvokeGroup helpers provide one and close it according to the status the delegate
 * leaves. Every method carries NoInlining, so each keeps its own stack frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Common;
using Line = Autodesk.Revit.DB.Line;

namespace RevitCommon
{
    /// <summary>
    /// 文档扩展静态类
    /// </summary>
    public static class DocumentExtensions
    {
        /// <summary>
        /// 创建草绘平面
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="plane"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SketchPlane CreateSketchPlane(Document doc, Plane plane)
        {
            // Thin wrapper over SketchPlane.Create; like every creating call here it needs an open
            // transaction on doc.
            return SketchPlane.Create(doc, plane);
        }

        /// <summary>
        /// 创建包含直线的草绘平面
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SketchPlane CreateSketchPlaneContainsLine(Document doc, Line line)
        {
            // Derives a plane through the line's start point (or Origin for an unbound line) whose
            // normal is perpendicular to the line direction, so the line lies in the resulting
            // sketch plane.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }
            if (line == null)
            {
                throw new ArgumentNullException(nameof(line));
            }

            //构建平面
            var origin = line.IsBound ? line.GetEndPoint(0) : line.Origin;
            var otherPoint = line.IsBound ? line.GetEndPoint(1) : line.Origin + line.Direction;
            XYZ temp = null;
            // Crossing a vertical direction with BasisZ would give a zero vector and no plane, so
            // BasisX is used for directions that IsVertical accepts.
            if (line.Direction.IsVertical())
            {
                temp = XYZ.BasisX;
            }
            else
            {
                temp = XYZ.BasisZ;
            }

            // Example: direction (1,0,0) × BasisZ gives (0,-1,0), a plane through origin
            // containing the X axis; direction (0,0,1) × BasisX gives (0,1,0), which still
            // contains the vertical line.
            var normal = line.Direction.CrossProduct(temp);
            var plane = PlaneRevit.CreateByNormalAndOrigin(normal, origin);

            return SketchPlane.Create(doc, plane);
        }

        /// <summary>
        /// 获取文档中的外部资源
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<ExternalFileReference> GetExternalFileReferences(this Document doc)
        {
            // Walks every element id that ExternalFileUtils reports and keeps only references of
            // type RevitLink; with no links the result is an empty list.
            doc.AssertNotNull(nameof(doc));
            var refs = new List<ExternalFileReference>();
            ICollection<ElementId> foundRefIds = ExternalFileUtils.GetAllExternalFileReferences(doc);

            foreach (var foundRef in foundRefIds)
            {
                if (doc.GetElement(foundRef).IsExternalFileReference())
                {
                    var exRef = doc.GetElement(foundRef).GetExternalFileReference();
                    // Other external reference types, such as CAD or keynote files, are dropped
                    // here.
                    if (exRef.ExternalFileReferenceType == ExternalFileReferenceType.RevitLink)
                    {
                        refs.Add(exRef);
                    }
                }
            }

            return refs;
        }

        /// <summary>
        /// 获取模型内的所有已加载的链接
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RevitLinkInstance> GetLinkInstances(this Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            var links = new List<RevitLinkInstance>();

            // The collector yields RevitLinkInstance elements; instances whose link is not loaded
            // are filtered out below.
            var collector = doc.OfClass<RevitLinkInstance>();
            foreach (var element in collector)
            {
                var instance = element as RevitLinkInstance;
                // IsLoaded decides membership, so unloaded links never appear in the returned
                // list.
                if (instance.IsLoaded())
                {
                    links.Add(instance);
                }
            }

            return links;
        }

        /// <summary>
        /// 返回整体结构的Transform
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="linkElem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform GetLinkInstanceTransform(this Document doc, Element linkElem)
        {
            // Finds the link instance in doc whose link document has the same path as the document
            // that owns linkElem, and returns that instance's total transform.
            doc.AssertNotNull(nameof(doc));
            linkElem.AssertNotNull(nameof(linkElem));

            //获取链接文档的绝对路径
            var linkDocPath = linkElem.Document.PathName;

            //遍历所有类型是RevitLinkInstance的Instance实例，找到符合条件的的并返回transform
            foreach (RevitLinkInstance i in new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)))
            {
                // Instances whose link document is null (not loaded) are skipped; paths are
                // compared with OrdinalEquals, and the first match wins, so if one link is placed
                // several times only the first instance's transform is returned.
                if (i.GetLinkDocument() != null && linkDocPath.OrdinalEquals(i.GetLinkDocument().PathName))
                {
                    return i.GetTotalTransform();
                }
            }

            // Null when linkElem's document is not linked into doc or no matching instance is
            // loaded.
            return null;
        }

        /// <summary>
        /// 获取文档中的所有链接类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<RevitLinkType> GetLinkTypes(this Document doc)
        {
            // Returns every RevitLinkType in the document, whether or not an instance of it is
            // loaded.
            doc.AssertNotNull(nameof(doc));
            var links = new List<RevitLinkType>();

            var collector = doc.OfClass<RevitLinkType>();
            foreach (var element in collector)
            {
                var type = element as RevitLinkType;
                links.Add(type);
            }

            return links;
        }

        /// <summary>
        /// 加载或者返回已存在的族类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyPath"></param>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetOrLoadAllSymbol(Document doc, string familyPath, string symbolName)
        {
            // Family documents are rejected because loading a family into a family document is not
            // what these helpers are meant for. The check throws the exception that ArgumentWrongType builds.
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            familyPath.AssertNotNullOrEmpty(nameof(familyPath));
            symbolName.AssertNotNullOrEmpty(nameof(symbolName));

            var collFamily = new FilteredElementCollector(doc).OfClass(typeof(Family));
            // The family comes from GetOrLoadFamily, so an already present family is reused and
            // otherwise the file at familyPath is loaded.
            var familyDoc = doc.GetOrLoadFamily(familyPath);

            if (familyDoc == null)
            {
                return null;
            }

            // Only symbols of that one family are searched; each id is resolved through doc and
            // compared by exact name.
            var symbolSet = familyDoc.GetFamilySymbolIds();

            foreach (var e in symbolSet)
            {
                if (doc.GetElement(e) is FamilySymbol symbol)
                {
                    if (symbol.Name.OrdinalEquals(symbolName))
                    {
                        return symbol;
                    }
                }
            }

            // Null when no symbol of the family has the requested name.
            return null;
        }

        /// <summary>
        /// 加载或者返回已存在的族
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyPath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Family GetOrLoadFamily(Document doc, string familyPath)
        {
            // Looks for an existing family whose name equals the file name of familyPath without
            // extension, and only loads the file when none is found.
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            familyPath.AssertNotNullOrEmpty(nameof(familyPath));

            var coll = new FilteredElementCollector(doc).OfClass(typeof(Family));
            // Example: a path ending in "Door A.rfa" gives the name "Door A", which must match the
            // family name exactly under OrdinalEquals.
            var name = Path.GetFileNameWithoutExtension(familyPath);

            if (!(coll.FirstOrDefault(a => a.Name.OrdinalEquals(name)) is Family family))
            {
                // The bool returned by LoadFamily is not checked, so the result is whatever
                // LoadFamily writes to the out parameter.
                doc.LoadFamily(familyPath, out family);
            }

            return family;
        }

        /// <summary>
        /// 加载或者返回已存在的族类型
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyPath"></param>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FamilySymbol GetOrLoadOneSymbol(this Document doc, string familyPath, string symbolName)
        {
            // Tries the family already in the document first; if the family or the named symbol is
            // missing, only that one symbol is loaded from the file with LoadFamilySymbol.
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            familyPath.AssertNotNullOrEmpty(nameof(familyPath));
            symbolName.AssertNotNullOrEmpty(nameof(symbolName));

            var collFamily = new FilteredElementCollector(doc).OfClass(typeof(Family));
            var name = Path.GetFileNameWithoutExtension(familyPath);
            // The family is matched by the file name without extension, as in GetOrLoadFamily.
            if (collFamily.FirstOrDefault(a => a.Name.OrdinalEquals(name)) is Family
                family)
            {
                var symbolSet = family.GetFamilySymbolIds();

                foreach (var e in symbolSet)
                {
                    if (doc.GetElement(e) is FamilySymbol symbol)
                    {
                        if (symbol.Name.OrdinalEquals(symbolName))
                        {
                            return symbol;
                        }
                    }
                }
            }

            FamilySymbol loadedSymbol = null;
            // Also reached when the family exists but lacks symbolName, so a symbol missing from
            // the project can be added from the file.
            var isSuccess = doc.LoadFamilySymbol(familyPath, symbolName,
                out loadedSymbol);
            if (!isSuccess)
            {
                // A failed load is reported as an exception whose message says the family type
                // does not exist, instead of returning null.
                throw new InvalidOperationException($"族类型 {symbolName} 不存在。");
            }

            return loadedSymbol;
        }

        /// <summary>
        /// 获取文档的UI文档
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UIDocument GetUiDocument(this Document doc)
        {
            // Delegates to DocumentUtils, which decides how the UI document is found.
            return DocumentUtils.GetUiDocument(doc);
        }

        /// <summary>
        /// 判断当前模型中是否有某个元素
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasElement(Document doc, ElementId id)
        {
            // Resolves the id in doc and reports true only for a non-null element that is still a
            // valid object.
            doc.AssertNotNull(nameof(doc));
            id.AssertNotNull(nameof(id));

            try
            {
                // The element wrapper is disposed once the check is done; only the bool leaves
                // this method.
                using (var testE = doc.GetElement(id))
                {
                    if (testE != null && testE.IsValidObject)
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup is passed to DiagnosticUtils and turned into
                // false.
                Common.DiagnosticUtils.Diagnostic(e);
                return false;
            }
        }

        /// <summary>
        /// 判断两个文档是否相同
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSame(Document doc, Document other)
        {
            // Comparison rules live in DocumentUtils.IsSame.
            return DocumentUtils.IsSame(doc, other);
        }

        /// <summary>
        /// 切换当前激活文档
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SwitchCurrentDocument(this Document doc)
        {
            // The return value is whatever DocumentUtils.SwitchCurrentDocument reports.
            return DocumentUtils.SwitchCurrentDocument(doc);
        }

        /// <summary>
        /// 获取指定类型的收集器。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FilteredElementCollector OfClass<T>(Document doc)
            where T : Element
        {
            // Creates a fresh collector on each call, filtered to elements of class T.
            return new FilteredElementCollector(doc).OfClass(typeof(T));
        }

        /// <summary>
        /// 获取文档中指定名称的某种第一个类型。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetFirstElement<T>(Document doc, string name)
            where T : Element
        {
            // Lookup and name matching are done by DocumentUtils.GetFirstElement.
            return DocumentUtils.GetFirstElement<T>(doc, name);
        }

        /// <summary>
        /// 根据Id列表获取元素列表
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetElements(this Document doc, ICollection<ElementId> ids)
        {
            // Resolution of each id, including ids not in doc, is left to
            // DocumentUtils.GetElements.
            return DocumentUtils.GetElements(doc, ids);
        }

        /// <summary>
        /// 获取类型化的 Revit 清单类型。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc"></param>
        /// <param name="names"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetTypesByFamilyName<T>(Document doc, params string[] names) where T : ElementType
        {
            // Returns the element types of class T whose FamilyName equals any of names, ignoring
            // case under ordinal rules.
            doc.AssertNotNull(nameof(doc));
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            var collector = new FilteredElementCollector(doc);
            var elements = collector.OfClass(typeof(T)).Cast<T>();
            // The filter is deferred: the collector is walked only when the caller enumerates, and
            // an empty names array yields an empty sequence.
            return elements.Where(a => names.Any(
                name => a.FamilyName.Equals(name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// 获取文档中的指定管道类型。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="shape"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<DuctType> GetDuctTypesByShape(this Document doc, DuctShape shape)
        {
            doc.AssertNotNull(nameof(doc));
            if (doc.IsFamilyDocument)
            {
                throw ExceptionHelper.ArgumentWrongType(nameof(doc));
            }

            // Each shape maps to its system family name in both Chinese and English, and either
            // one matches.
            switch (shape)
            {
                case DuctShape.Rectangular:
                    return doc.GetTypesByFamilyName<DuctType>(
                        "矩形风管",
                        "Rectangular Duct");
                case DuctShape.Oval:
                    return doc.GetTypesByFamilyName<DuctType>(
                        "椭圆形风管",
                        "Oval Duct");
                case DuctShape.Round:
                    return doc.GetTypesByFamilyName<DuctType>(
                        "圆形风管",
                        "Round Duct");
                default:
                    // Any DuctShape other than the three handled values is rejected.
                    throw new ArgumentOutOfRangeException(nameof(shape));
            }
        }

        /// <summary>
        /// 使用一条线来绘制直线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelLine DrawLine(Document doc, XYZ point1, XYZ point2)
        {
            // Draws a model line between two points on a sketch plane built to contain it,
            // returning null instead of drawing when the points are too close.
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

            // 太小的线无法绘制。
            var dist = point1.DistanceTo(point2);
            // Segments shorter than Constants.ShortCurveTolerance would be too small for
            // Line.CreateBound, so they are skipped with a null result.
            if (dist < Constants.ShortCurveTolerance)
            {
                return null;
            }

            // Family documents create the curve through FamilyCreate and project documents through
            // Create, so the helper works in both kinds of document.
            var line = Line.CreateBound(point1, point2);

            //创建平面
            var plane = doc.CreateSketchPlaneContainsLine(line);

            //创建模型线
            var modelCurve = doc.IsFamilyDocument ? doc.FamilyCreate.NewModelCurve(line, plane) : doc.Create.NewModelCurve(line, plane);

            // NewModelCurve returns a ModelCurve; the cast gives the ModelLine, or null when the
            // created curve is not one.
            return modelCurve as ModelLine;
        }

        /// <summary>
        /// 绘制曲线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curve"></param>
        /// <param name="originPoint"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ModelCurve InternalDrawSamePlaneCurve(
            this Document doc,
            Autodesk.Revit.DB.Curve curve,
            XYZ originPoint,
            XYZ normal)
        {
            //构建平面
            var plane = PlaneRevit.CreateByNormalAndOrigin(normal, originPoint);
            // The sketch plane goes through originPoint with the given normal; callers pass the
            // curve's own center and normal, so the curve lies in that plane.
            var sketchPlane = doc.CreateSketchPlane(plane);

            //创建模型线
            return doc.Create.NewModelCurve(curve, sketchPlane);
        }

        /// <summary>
        /// 绘制曲线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawCurves(this Document doc, Autodesk.Revit.DB.Curve curve)
        {
            // Picks a drawing strategy by curve type and always returns the created curves in a
            // ModelCurveArray.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (curve == null)
            {
                throw new ArgumentNullException(nameof(curve));
            }

            var modelCurveArray = new ModelCurveArray();
            // A line becomes one DrawLine call between its two end points, so a very short line
            // adds DrawLine's null result.
            if (curve is Line line)
            {
                //绘制直线
                modelCurveArray.Append(doc.DrawLine(curve.GetEndPoint(0),
                    curve.GetEndPoint(1)));
                return modelCurveArray;
            }

            // Arcs and ellipses are planar, so each is drawn whole on a sketch plane through its
            // center with its normal.
            if (curve is Arc arc)
            {
                //圆弧
                var origin = arc.Center;
                var normal = arc.Normal;

                modelCurveArray.Append(doc.InternalDrawSamePlaneCurve(arc, origin, normal));
                return modelCurveArray;
            }

            //椭圆
            if (curve is Ellipse ellipse)
            {
                var origin = ellipse.Center;
                var normal = ellipse.Normal;
                modelCurveArray.Append(doc.InternalDrawSamePlaneCurve(ellipse, origin, normal));
                return modelCurveArray;
            }

            //其他曲线
            var points = curve.Tessellate();
            // Other curves, such as splines, are replaced by straight segments between consecutive
            // tessellation points; five points give four lines.
            var lastPoint = points.First();

            foreach (var point in points.Skip(1))
            {
                modelCurveArray.Append(doc.DrawLine(lastPoint, point));
                lastPoint = point;
            }

            return modelCurveArray;
        }

        /// <summary>
        /// 绘制Loop曲线。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="curveLoop"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawCurveLoop(this Document doc, CurveLoop curveLoop)
        {
            // Copies the loop's curves into one CurveArray and draws them all on a single sketch
            // plane taken from the loop's plane.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (curveLoop == null)
            {
                throw new ArgumentNullException(nameof(curveLoop));
            }

            var array = new CurveArray();

            foreach (var curve in curveLoop)
            {
                array.Append(curve);
            }

            // The loop must be planar for GetPlane to give the plane that all curves are drawn on.
            var plane = curveLoop.GetPlane();
            var sketchPlane = doc.CreateSketchPlane(plane);
            return doc.Create.NewModelCurveArray(array, sketchPlane);
        }

        /// <summary>
        /// 绘制多段线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawPolygon(Document doc, List<XYZ> points)
        {
            // Draws a closed polygon: one line between each pair of consecutive points, plus a
            // closing line from the last point back to the first.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (points == null)
            {
                throw new ArgumentNullException(nameof(points));
            }

            var start = XYZ.Zero;
            var lastPoint = XYZ.Zero;
            var isFirst = true;

            var curves = new ModelCurveArray();

            ModelLine modelLine = default;
            foreach (var point in points)
            {
                if (isFirst)
                {
                    start = point;
                    isFirst = false;
                }
                else
                {
                    // Each segment runs from the current point back to the previous one; for
                    // points A, B, C the lines are B→A, C→B and finally C→A.
                    modelLine = doc.DrawLine(point, lastPoint);
                    curves.Append(modelLine);
                }

                lastPoint = point;
            }

            // The closing segment is always drawn, even with fewer than two points, where start
            // and lastPoint are the same point or both XYZ.Zero.
            modelLine = doc.DrawLine(lastPoint, start);
            curves.Append(modelLine);

            return curves;
        }

        /// <summary>
        /// 绘制多段线数组
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="loops"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArrArray DrawPolygons(
            this Document doc,
            List<List<XYZ>> loops)
        {
            // Each inner list becomes its own closed polygon through DrawPolygon, appended in
            // input order.
            doc.AssertNotNull(nameof(doc));
            loops.AssertNotNull(nameof(loops));

            var curveArr = new ModelCurveArrArray();

            foreach (var points in loops)
            {
                var modelCurveArray = doc.DrawPolygon(points);
                curveArr.Append(modelCurveArray);
            }

            return curveArr;
        }

        /// <summary>
        /// 绘制面的每个三角面的法向
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawFaceTriNormals(this Document doc, Face face)
        {
            // Triangulates the face and draws, for each triangle, a unit-length line from its
            // centroid along its normal.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (face == null)
            {
                throw new ArgumentNullException(nameof(face));
            }

            var mesh = face.Triangulate();
            var numTriangles = mesh.NumTriangles;
            var modelCurveArray = new ModelCurveArray();

            for (var i = 0; i < numTriangles; i++)
            {
                var triangle = mesh.get_Triangle(i);
                // Centroid is the vertex average; for (0,0,0), (3,0,0) and (0,3,0) it is (1,1,0).
                var center = (triangle.get_Vertex(0) + triangle.get_Vertex(1) +
                              triangle.get_Vertex(2)) / 3;
                var v1 = triangle.get_Vertex(1) - triangle.get_Vertex(0);
                var v2 = triangle.get_Vertex(2) - triangle.get_Vertex(0);
                // The normal follows vertex order by the right-hand rule; for the triangle above,
                // (3,0,0) × (0,3,0) = (0,0,9), normalized to (0,0,1), giving a line from (1,1,0)
                // to (1,1,1).
                var normal = v1.CrossProduct(v2).Normalize();
                var modelLine = doc.DrawLine(center, center + normal);

                modelCurveArray.Append(modelLine);
            }

            return modelCurveArray;
        }

        /// <summary>
        /// 绘制 Edge
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="edge"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArray DrawEdge(Document doc, Edge edge)
        {
            // Draws an edge as straight segments through its tessellation points; n points give n
            // - 1 lines, each on its own sketch plane from DrawLine.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (edge == null)
            {
                throw new ArgumentNullException(nameof(edge));
            }

            // PLANAR_TOLERANCE风险值过大，所以这里使用自己的实现
            var points = edge.Tessellate().ToList();

            var modelCurveArray = new ModelCurveArray();
            // Pairs each point with the next, so the loop stops one before the end.
            for (var i = 0; i < points.Count - 1; i++)
            {
                var modelLine =
                    doc.DrawLine(points[i], points[i + 1]);

                modelCurveArray.Append(modelLine);
            }

            return modelCurveArray;
        }

        /// <summary>
        /// 绘制边线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="edges"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArrArray DrawEdges(this Document doc, List<Edge> edges)
        {
            // One ModelCurveArray per edge, in list order; a null list fails at the foreach since
            // there is no argument check.
            var ret = new ModelCurveArrArray();
            foreach (var item in edges)
            {
                var edg = doc.DrawEdge(item);
                ret.Append(edg);
            }

            return ret;
        }

        /// <summary>
        /// 绘制边线
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="edges"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ModelCurveArrArray DrawEdges(Document doc, EdgeArray edges)
        {
            // Same as the list overload, but walks Revit's EdgeArray, whose items are cast to
            // Edge.
            var ret = new ModelCurveArrArray();
            foreach (Edge item in edges)
            {
                var edg = doc.DrawEdge(item);
                ret.Append(edg);
            }

            return ret;
        }

        /// <summary>
        /// 绘制 Face 的 EdgeArray 。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="face"></param>
        /// <param name="drawNormal"></param>
        /// <param name="normalLen"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ModelCurveArrArray> DrawFaceEadges(Document doc, Face face, bool drawNormal = false, double normalLen = 1.0)
        {
            // Each edge loop of the face, outer boundary and any holes, becomes one
            // ModelCurveArrArray in the returned list.
            var ret = new List<ModelCurveArrArray>();
            foreach (EdgeArray item in face.EdgeLoops)
            {
                var eds = doc.DrawEdges(item);
                ret.Add(eds);
            }

            // 绘制法向量
            if (drawNormal)
            {
                // Only planar faces have a normal drawn; other face types are skipped without
                // notice.
                if (face is PlanarFace planarFace)
                {
                    var origin = planarFace.Origin;
                    // The line runs from the face origin along FaceNormal scaled by normalLen in
                    // internal length units; with normalLen 2 and normal (0,0,1) from (0,0,0) it
                    // ends at (0,0,2), and it is not part of the returned list.
                    var normal = origin + planarFace.FaceNormal * normalLen;
                    var modelLine = doc.DrawLine(origin, normal);
                }
            }

            return ret;
        }

        /// <summary>
        /// 绘制 Face 的 Edge 数组 。
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="solid"></param>
        /// <param name="drawNormal"></param>
        /// <param name="normalLen"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<List<ModelCurveArrArray>> DrawSolid(this Document doc, Solid solid, bool drawNormal = false, double normalLen = 1.0)
        {
            // Draws the edge loops of every face of the solid, returning one list of loop arrays
            // per face, in the solid's face order.
            if (doc == null)
            {
                throw new ArgumentNullException(nameof(doc));
            }

            if (solid == null)
            {
                throw new ArgumentNullException(nameof(solid));
            }

            var ret = new List<List<ModelCurveArrArray>>();
            // drawNormal and normalLen pass straight through to each face's drawing.
            foreach (Face item in solid.Faces)
            {
                var eds = doc.DrawFaceEadges(item, drawNormal, normalLen);
                ret.Add(eds);
            }

            return ret;
        }

        /// <summary>
        /// 使用事务化的方式执行一个委托
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="action"></param>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Invoke(this Document doc, Action<Transaction> action, string name = "DOC_INVOKE")
        {
            // Opens a named transaction, runs the delegate with it, then settles it based on the
            // status the delegate left.
            using (var t = new Transaction(doc, name))
            {
                t.Start();
                action.Invoke(t);
                // The delegate may commit or roll back itself; a transaction still Started is
                // committed, one in Error is rolled back, and other statuses are left alone. If
                // the delegate throws, the switch is skipped and the exception leaves the using
                // block.
                switch (t.GetStatus())
                {
                    case TransactionStatus.Started:
                        t.Commit();
                        break;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        break;
                    // Error status is rolled back so no partial change is kept.
                    case TransactionStatus.Error:
                        t.RollBack();
                        break;
                }
            }
        }

        /// <summary>
        /// 使用事务化的方式执行一个委托并返回结果
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="doc"></param>
        /// <param name="func"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult Invoke<TResult>(this Document doc, Func<Transaction, TResult> func, string name = "DOC_INVOKE")
        {
            // Same status handling as the void overload, but returns the delegate's result in
            // every case, including after a rollback.
            using (var t = new Transaction(doc, name))
            {
                t.Start();
                var result = func.Invoke(t);
                switch (t.GetStatus())
                {
                    case TransactionStatus.Started:
                        t.Commit();
                        return result;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        break;
                    case TransactionStatus.Error:
                        t.RollBack();
                        break;
                }

                // Reached when the delegate already ended the transaction or it was rolled back
                // here; the result is returned unchanged.
                return result;
            }
        }

        /// <summary>
        /// 使用事务化的方式执行一个委托
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="action"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeSub(this Document doc, Action<SubTransaction> action)
        {
            // A SubTransaction can only start inside an already open transaction on doc.
            using (var t = new SubTransaction(doc))
            {
                t.Start();
                action.Invoke(t);
                // Only Started and Error are acted on; any other status the delegate leaves is
                // kept as is.
                switch (t.GetStatus())
                {
                    case TransactionStatus.Started:
                        t.Commit();
                        break;
                    case TransactionStatus.Error:
                        t.RollBack();
                        break;
                }
            }
        }

        /// <summary>
        /// 使用事务化的方式执行一个委托并返回结果
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="doc"></param>
        /// <param name="func"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult InvokeSub<TResult>(this Document doc, Func<SubTransaction, TResult> func)
        {
            // Runs within an open outer transaction and returns the delegate's result whether the
            // sub-transaction was committed or rolled back.
            using (var t = new SubTransaction(doc))
            {
                t.Start();
                var result = func.Invoke(t);
                switch (t.GetStatus())
                {
                    case TransactionStatus.Started:
                        t.Commit();
                        break;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        break;
                    case TransactionStatus.Error:
                        t.RollBack();
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// 使用事务化的方式执行一个委托
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="action"></param>
        /// <param name="name"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InvokeGroup(this Document doc, Action<TransactionGroup> action, string name = "DOC_INVOKE")
        {
            // Groups the transactions the delegate runs; a group still Started afterwards is
            // committed and one in Error is rolled back.
            using (var group = new TransactionGroup(doc, name))
            {
                group.Start();
                action.Invoke(group);
                switch (group.GetStatus())
                {
                    case TransactionStatus.Started:
                        group.Commit();
                        break;
                    case TransactionStatus.Error:
                        group.RollBack();
                        break;
                }
            }
        }

        /// <summary>
        /// 使用事务化的方式执行一个委托并返回结果
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="doc"></param>
        /// <param name="func"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TResult InvokeGroup<TResult>(this Document doc, Func<TransactionGroup, TResult> func, string name = "DOC_INVOKE")
        {
            // Same group handling as the void overload; the delegate's result is returned whatever
            // the group's final status.
            using (var group = new TransactionGroup(doc, name))
            {
                group.Start();
                var result = func.Invoke(group);
                switch (group.GetStatus())
                {
                    case TransactionStatus.Started:
                        group.Commit();
                        return result;
                    case TransactionStatus.RolledBack:
                    case TransactionStatus.Committed:
                        break;
                    case TransactionStatus.Error:
                        group.RollBack();
                        break;
                }

                return result;
            }
        }
    }
}
