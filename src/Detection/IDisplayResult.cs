/*
 * Holds an IResult for display as tree roots kept in an ObservableCollection, which raises change
 * notifications to anything bound to it.
 */
using System.Collections.ObjectModel;

namespace Detection
{
    /// <summary>
    /// 展示出来的results
    /// </summary>
    public interface IDisplayResult
    {
        IResult Result { get; }

        /// <summary>
        /// 全部树型结构根节点
        /// </summary>
        ObservableCollection<IResultItem> AllItems { get; }

        void SetResult(IResult result);

        /// <summary>
        /// Nullable, unlike IResult.Count.
        /// </summary>
        int? RecordCount { get; }

        void Clear();

        int RemoveRecords(params IResultRecord[] resultRecords);

        void ClearItems();

        void ClearRecords();
    }
}
