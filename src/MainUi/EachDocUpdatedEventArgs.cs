namespace MainUi
{
    /// <summary>
    /// 升级一个文档后的事件参数（DocUpdater.EachDocUpdated）：在升级前的参数上加上结果。
    /// </summary>
    public class EachDocUpdatedEventArgs : EachDocUpdatingEventArgs
    {
        #region Info
        /// <summary>
        /// 处理说明，如“文档已经是当前 Revit 版本，复制到目标位置。”；正常升级时为 null。
        /// </summary>
        public string Info { get; set; }
        #endregion

        #region HasError
        /// <summary>
        /// 是否出错；出错时 Error 为错误信息。
        /// </summary>
        public bool HasError { get; set; }
        #endregion

        #region Error
        public string Error { get; set; }
        #endregion
    }
}
