/*
 * Finds every point where a line meets a regular MEP curve element and wraps each one in a
 * RayHitResult. The constructor computes all hits up front and stores them read-only. After that,
 * Any and enumeration only read the stored list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public sealed class RayHitResultSet : IEnumerable<RayHitResult>
    {
        /// <summary>
        ///     构造函数
        /// </summary>
        public RayHitResultSet(Element elem, Line ray)
        {
            elem.AssertValidElement("elem");
            ray.AssertNotNull("ray");

            // Same restriction as RayHitResult: any element that is not a regular MEP element
            // reaches the throw below.
            if (elem.IsRegularMep())
            {
                Document = elem.Document;
                ElementId = elem.Id;
                Ray = ray;

                var allResults = new List<RayHitResult>();

                // Each entry pairs a hit point (Key) with the face it lies on (Value), passed to
                // RayHitResult in that order.
                var mepInsecResults = (elem as MEPCurve)
                    .MepCurveIntersectLine(ray);
                foreach (var result in mepInsecResults)
                    allResults.Add(new RayHitResult(elem, ray, result.Key, result.Value));

                // The read-only wrapper stops callers from adding or removing hits.
                HitResults = allResults.AsReadOnly();
                return;
            }

            throw new ArgumentOutOfRangeException("elem", "不能对非常规直管线图元求射线几何命中点。");
        }

        public Document Document { get; }

        public ElementId ElementId { get; }

        public Line Ray { get; }

        public ReadOnlyCollection<RayHitResult> HitResults { get; }

        /// <summary>
        ///     命中的点集合若不为空，返回true
        /// </summary>
        public bool Any()
        {
            // Returns false when the line misses the element.
            return HitResults.Any();
        }

        /// <summary>
        ///     命中点集合的迭代器
        /// </summary>
        public IEnumerator<RayHitResult> GetEnumerator()
        {
            return HitResults.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return HitResults.GetEnumerator();
        }
    }
}
