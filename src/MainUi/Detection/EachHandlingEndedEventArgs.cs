using System;
using Autodesk.Revit.DB;

namespace MainUi.Detection
{
    /// <summary>
    /// 分析业务事件参数
    /// </summary>
    public class EachHandlingEndedEventArgs : EventArgs
    {
        /// <summary>
        /// 分析业务事件参数
        /// </summary>
        /// <param name="doc">每次循环分析的文档</param>
        public EachHandlingEndedEventArgs(Document doc)
        {
            // The document is stored as given; null is not checked.
            Doc = doc;
        }

        /// <summary>
        /// 取得或设置每次循环分析的文档
        /// </summary>
        public Document Doc { get; set; }
    }
}
