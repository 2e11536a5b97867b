using Autodesk.Revit.DB;

namespace Detection
{
    /// <summary>
    /// 碰撞器的信息
    /// </summary>
    public sealed class ColliderInfo
    {
        /// <summary>
        /// 实例图元Id
        /// </summary>
        public int LinkInstanceId { get; set; }

        /// <summary>
        /// 所参照的图元Id
        /// </summary>
        public int ElementId { get; set; }

        /// <summary>
        /// 碰撞器类型
        /// </summary>
        public ColliderType ColliderType { get; set; }

        /// <summary>
        /// 是否为隔热层
        /// </summary>
        public bool Insulation { get; set; }

        /// <summary>
        /// 碰撞器膨胀值
        /// </summary>
        public double Expand { get; set; }
    }
}
