/*
 * Contract for a detection outcome: a collection of result records tagged with a unique id, a
 * detect type, detect info and a document GUID. Records can be checked, fetched or removed either
 * as record objects or by their two wrapped elements. The four RemoveHostRelated overloads work
 * from ids or wrapped elements, singly or in collections, and each returns a list of records.
 * Three events report records added, records removed and the result cleared.
 */
using System;
using System.Collections.Generic;
using RevitCommon;
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
    public interface IResult : IXmlSerialize
    {
        Guid UniqueId { get; }

        DetectType DetectType { get; }

        DetectInfo DetectInfo { get; }

        /// <summary>
        /// The pair-based lookups here, in GetRecord and in the second Remove take two wrapped
        /// elements instead of a record object.
        /// </summary>
        bool Exists(ElemWrap elemWrap1, ElemWrap elemWrap2);

        bool Exists(IResultRecord record);

        void Add(IResultRecord record);

        void AddRange(ICollection<IResultRecord> records);

        IResultRecord GetRecord(ElemWrap elemWrap1, ElemWrap elemWrap2);

        bool Remove(IResultRecord record);
        bool Remove(ElemWrap elemWrap1, ElemWrap elemWrap2);

        /// <summary>
        /// 若关联的主体删除或 Unpin，移除依附于主体的记录
        /// </summary>
        /// <param name="id">主体 ID</param>
        IList<IResultRecord> RemoveHostRelated(ElementId id);

        /// <summary>
        /// 若关联的主体删除或 Unpin，移除依附于主体的记录
        /// </summary>
        /// <param name="elemWrap">主体</param>
        IList<IResultRecord> RemoveHostRelated(ElemWrap elemWrap);

        /// <summary>
        /// 若关联的主体删除或 Unpin，移除依附于主体的记录
        /// </summary>
        /// <param name="ids">主体 id，不含链接 id</param>
        IList<IResultRecord> RemoveHostRelated(ICollection<ElementId> ids);

        /// <summary>
        /// 若关联的主体删除或 Unpin，移除依附于主体的记录
        /// </summary>
        /// <param name="elemWraps">主体</param>
        IList<IResultRecord> RemoveHostRelated(ICollection<ElemWrap> elemWraps);

        void Clear();

        int Count { get; }

        bool IsEmpty();

        ICollection<IResultRecord> Records { get; }

        /// <summary>
        /// Returns a set, so an element that appears in several records is listed once.
        /// </summary>
        ISet<ElemWrap> GetAllElements();

        Guid DocGuid { get; }

        /// <summary>
        /// 当result添加记录时
        /// </summary>
        event EventHandler<RecordAddedEventArgs> RecordAdded;

        /// <summary>
        /// 当result移除记录时
        /// </summary>
        event EventHandler<RecordRemovedEventArgs> RecordRemoved;

        /// <summary>
        /// 当result清除记录时
        /// </summary>
        event EventHandler<EventArgs> ResultCleared;
    }
}
