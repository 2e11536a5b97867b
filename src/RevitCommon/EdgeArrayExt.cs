/*
 * Turns a loop of edges into one vertex list by tessellating each edge and joining the pieces,
 * expecting each edge to start where the previous one ended.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public static class EdgeArrayExt
    {
        /// <summary>
        ///     获取面的多边形的顶点序列表。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<XYZ> GetPolygon(this EdgeArray edgeArray)
        {
            // Size is only the starting capacity; tessellation usually gives more points.
            int count = edgeArray.Size;
            var list = new List<XYZ>(count);

            foreach (Edge e in edgeArray)
            {
                IList<XYZ> pnts = e.Tessellate();

                count = list.Count;
                if (0 < count)
                {
                    // The previous edge's last point equals this edge's first point, so it is
                    // removed to avoid a duplicate.
                    list.RemoveAt(count - 1); // 删掉最后一个点。
                }

                list.AddRange(pnts);
            }

            count = list.Count;
            // In a closed loop the final point repeats the first, so it is dropped as well.
            list.RemoveAt(count - 1);

            return list;
        }
    }
}
