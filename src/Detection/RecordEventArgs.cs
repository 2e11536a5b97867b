/*
 * Event arguments that carry the single record added to or removed from a result. Both types
 * reject a null record at construction and expose it read-only, so handlers can rely on
 * ResultRecord being non-null.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 检测事件参数。
    /// </summary>
    public class RecordAddedEventArgs : EventArgs
    {
        private readonly IResultRecord _mResultRecord;

        /// <param name="resultRecord">单次检测结果信息。</param>
        public RecordAddedEventArgs(IResultRecord resultRecord)
        {
            // Throws at construction rather than letting a handler receive a null record.
            resultRecord.AssertNotNull(@"resultRecord");

            _mResultRecord = resultRecord;
        }

        /// <summary>
        /// 单次检测结果信息。
        /// </summary>
        public IResultRecord ResultRecord
        {
            get { return _mResultRecord; }
        }
    }


    /// <summary>
    /// 移除检测结果的事件参数。
    /// </summary>
    public class RecordRemovedEventArgs : EventArgs
    {
        private readonly IResultRecord _mResultRecord;

        /// <param name="resultRecord">单次检测结果信息。</param>
        public RecordRemovedEventArgs(IResultRecord resultRecord)
        {
            // The same non-null rule holds for removal events.
            resultRecord.AssertNotNull(@"resultRecord");

            _mResultRecord = resultRecord;
        }

        /// <summary>
        /// 单次检测结果信息。
        /// </summary>
        public IResultRecord ResultRecord
        {
            get { return _mResultRecord; }
        }
    }
}
