using System;

namespace MainUi
{
    /// <summary>
    /// 升级一个文档前的事件参数（DocUpdater.EachDocUpdating）。
    /// </summary>
    public class EachDocUpdatingEventArgs : EventArgs
    {
        #region SourceDocPath
        /// <summary>
        /// 源文档的完整路径。
        /// </summary>
        public string SourceDocPath { get; set; }
        #endregion

        #region TargetDocPath
        /// <summary>
        /// 目标文档的完整路径：源文档相对源路径的位置，放到目标路径下。
        /// </summary>
        public string TargetDocPath { get; set; }
        #endregion

        #region OriginalFormat
        /// <summary>
        /// 源文档保存时的 Revit 版本（BasicFileInfo.Format），读取失败时为 null。
        /// </summary>
        public string OriginalFormat { get; set; }
        #endregion
    }
}
