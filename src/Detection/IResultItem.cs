/*
 * Tree nodes for the result list. Each IResultItem wraps one element as a host, pipe or opening
 * entry and refers to its record and owning IDisplayResult. It exposes display fields such as
 * names, level and offset, and holds child items added through Add.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 碰撞记录列表项的类型
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// 主体
        /// </summary>
        Host,

        /// <summary>
        /// 管道
        /// </summary>
        Pipe,

        /// <summary>
        /// 开洞
        /// </summary>
        Opening
    }

    /// <summary>
    /// 碰撞结果列表项
    /// </summary>
    public interface IResultItem
    {
        IDisplayResult DisplayResult { get; set; }

        ItemType ItemType { get; set; }

        IResultRecord Record { get; set; }

        ElemWrap ElemWrap { get; set; }

        bool IsLinked { get; }

        BitmapImage LinkImage { get; }

        string Name { get; }

        string CategoryName { get; }

        string FamilyName { get; }

        string SymbolName { get; }

        string LevelName { get; }

        /// <summary>
        /// Nullable here, while IElemWrap.Offset is a plain double.
        /// </summary>
        double? Offset { get; }

        bool IsValid { get; }

        void RaisePropertyChanged();

        IList<IResultItem> Children { get; }

        void Add(IResultItem resultItem);

        /// <summary>
        /// Children is an IList, so HasChildren is a separate flag alongside it.
        /// </summary>
        bool HasChildren { get; }
    }
}
