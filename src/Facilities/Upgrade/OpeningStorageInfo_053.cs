namespace Facilities.Upgrade
{
    /// <summary>
    /// 开洞工具中用于保存转换好的洞口数据
    /// </summary>
    internal class OpeningStorageInfo_053
    {
        /// <summary>
        /// 宿主的实例Id
        /// </summary>
        public string HostInstanceUniqueId { get; set; }

        /// <summary>
        /// 宿主的类型Id
        /// </summary>
        public string HostUniqueId { get; set; }

        /// <summary>
        /// 管道的实例Id
        /// </summary>
        public string PipeInstanceUniqueId { get; set; }

        /// <summary>
        /// 管道的类型Id
        /// </summary>
        public string PipeUniqueId { get; set; }

        /// <summary>
        /// 保温层
        /// </summary>
        public bool Insulation { get; set; }
    }
}
