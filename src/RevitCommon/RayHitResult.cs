/*
 * Records one place where a line meets a regular MEP element: the element's document and id, the
 * line, the point hit and the face hit. Only the id is kept, so GetElement looks the element up
 * again in the document on every call. IsValid and AssertValid let callers check the stored values
 * before they use them.
 */
using System;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    ///     射线命中点结果
    /// </summary>
    public sealed class RayHitResult
    {
        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="elem">命中的图元</param>
        /// <param name="ray">射线</param>
        /// <param name="hitPnt">射线与图元的交点</param>
        /// <param name="hitFace">射线与图元相交的图元表面</param>
        internal RayHitResult(Element elem, Line ray, XYZ hitPnt, Face hitFace)
        {
            elem.AssertValidElement("elem");
            ray.AssertNotNull("ray");
            hitPnt.AssertNotNull("hitPnt");
            hitFace.AssertNotNull("hitFace");

            // Only regular MEP elements are accepted; any other element falls through to the throw
            // below, so no instance is ever built for one.
            if (elem.IsRegularMep())
            {
                Document = elem.Document;
                ElementId = elem.Id;
                Ray = ray;
                HitPoint = hitPnt;
                HitFace = hitFace;
                return;
            }

            throw new ArgumentOutOfRangeException("elem", "不能对非常规直管线图元求射线几何命中点。");
        }

        /// <summary>
        ///     命中的射线的文档
        /// </summary>
        public Document Document { get; }

        /// <summary>
        ///     命中的射线图元Id
        /// </summary>
        public ElementId ElementId { get; }

        /// <summary>
        ///     命中的射线
        /// </summary>
        public Line Ray { get; }

        /// <summary>
        ///     射线与图元相交的点
        /// </summary>
        public XYZ HitPoint { get; }

        /// <summary>
        ///     射线与图元相交的图元表面
        /// </summary>
        public Face HitFace { get; }

        /// <summary>
        ///     结果是否有效
        /// </summary>
        public bool IsValid =>
            Document.IsValidObject && ElementId != null && ElementId != ElementId.InvalidElementId &&
            Ray != null && HitPoint != null && HitFace != null;

        /// <summary>
        ///     获取命中的图元
        /// </summary>
        public Element GetElement()
        {
            // The element is resolved from the id each time, so a deleted element can give null
            // here.
            return Document.GetElement(ElementId);
        }


        /// <summary>
        ///     若<see cref="IsValid" />为false，则抛出异常，否则不作任何处理
        /// </summary>
        public void AssertValid()
        {
            // IsValid also checks Document.IsValidObject, so this throws once the document has
            // been closed.
            if (!IsValid)
                throw new InvalidOperationException($"{nameof(RayHitResult)} 包含无效值");
        }
    }
}
