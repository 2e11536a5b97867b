using Autodesk.Revit.DB;
using Common;
using NLog;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="BoundingBoxXYZ"/>扩展。
    /// </summary>
    public static class BoundingBoxXyzExtensions
    {
        /// <summary>
        /// 获取模型的中心点坐标。[包围盒的Transform变换的不是尺寸，而是XYZ点]。
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static XYZ GetCenter(this BoundingBoxXYZ box) => BoundingBoxXyzUtils.GetCenter(box);

        /// <summary>
        /// 获取模型的长宽高。
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static XYZ GetSize(this BoundingBoxXYZ box) => BoundingBoxXyzUtils.GetSize(box);

        /// <summary>
        /// 设置包围盒的尺寸。
        /// 如果批量设置模型的长、宽、高，反而速度会慢，因为中间模型多次被调用重新生成。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="size"></param>
        public static void SetSize(this BoundingBoxXYZ box, XYZ size) => BoundingBoxXyzUtils.SetSize(box, size);

        /// <summary>
        /// 获取包围盒某一点的坐标。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public static XYZ GetPoint(this BoundingBoxXYZ box, BoxPosition position) => BoundingBoxXyzUtils.GetPoint(box, position);

        /// <summary>
        /// 点是否在模型之内(含边界)。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool Contains(this BoundingBoxXYZ box, XYZ point) => BoundingBoxXyzUtils.Contains(box, point);

        /// <summary>
        /// 判断包围盒是否为空（所有的属性均为零）。
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static bool IsEmpty(this BoundingBoxXYZ box) => BoundingBoxXyzUtils.IsEmpty(box);

        /// <summary>
        /// 统一缩放尺寸。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="factor"></param>
        public static void Scale(this BoundingBoxXYZ box, double factor) => BoundingBoxXyzUtils.Scale(box, factor);

        /// <summary>
        /// 将此包围盒扩展以包含给定的点。前提：此包围盒与点不在z轴方向。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="points"></param>
        public static void ExpandToContain(this BoundingBoxXYZ box, params XYZ[] points) => BoundingBoxXyzUtils.ExpandToContain(box, points);

        /// <summary>
        /// 将此包围盒扩展以包含给定的包围盒。前提：与此包围盒与点不在z轴方向。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="other"></param>
        public static void ExpandToContain(this BoundingBoxXYZ box, BoundingBoxXYZ other) => BoundingBoxXyzUtils.ExpandToContain(box, other);

        /// <summary>
        /// <see cref="Outline"/>
        /// 注意：<see cref="Outline"/>的坐标是全局坐标，所以在查询时需要自行判断，是否需要应用<see cref="BoundingBoxXYZ"/>的变换。
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static Outline ToOutline(this BoundingBoxXYZ box) => BoundingBoxXyzUtils.ToOutline(box);

        /// <summary>
        /// 创建全局坐标系下的<see cref="Solid"/>形体。
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static Solid ToSolid(this BoundingBoxXYZ box) => BoundingBoxXyzUtils.ToSolid(box);

        /// <summary>
        /// Autodesk.Revit.DB.BoundingBoxXYZ.Intersects方法检测此包围盒是否与指定的包围盒相交。形状相同的模型相连时（即使没有重叠），也会返回True。
        /// </summary>
        /// <param name="box"></param>
        /// <param name="other"></param>
        /// <param name="tolerance">值越大，检测的范围越小（为负值时会包括仅仅相连的面)</param>
        /// <returns></returns>
        public static bool? Intersects(this BoundingBoxXYZ box, BoundingBoxXYZ other, double tolerance = Constants.CollisionTolerance) =>
            BoundingBoxXyzUtils.Intersects(box, other, tolerance);

        /// <summary>
        /// 克隆包围盒。
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static BoundingBoxXYZ Clone(this BoundingBoxXYZ box) => BoundingBoxXyzUtils.Clone(box);
    }
}
