/*
 * Lets GetSolids be called directly on a GeometryElement by passing the element to
 * GeometryElementUtils.GetSolids, which supplies the returned list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    ///     GeometryElement 类的扩展函数。
    /// </summary>
    public static class GeometryElementExtensions
    {
        /// <summary>
        ///     以列表格式返回几何图元的所有实体和组件实例实体。
        /// </summary>
        /// <param name="geoElem">几何图元。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Solid> GetSolids(this GeometryElement geoElem)
        {
            return GeometryElementUtils.GetSolids(geoElem);
        }
    }
}
