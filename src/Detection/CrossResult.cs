/*
 * Collects cross detection records for one document and rule, and accepts only CrossResultRecord
 * instances. Add and AddRange check each record's type before handing it to ResultBase. A record
 * of the wrong type, including a null one, raises ArgumentException. Serialization defers entirely
 * to ResultBase, and this class adds no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 交叉检测结果。
    /// </summary>
    [Serializable]
    public class CrossResult : ResultBase, ISerializable
    {
        #region Constructor

        /// <param name="doc">检测结果所属的项目文档。</param>
        /// <param name="rule">检测规则。</param>
        public CrossResult(Document doc, IRule rule)
            : base(doc, rule)
        {
            // DetectInfo.GetRule uses this value together with the rule name to find the rule, so
            // it must stay the cross type.
            DetectType = DetectType.Cross;
        }

        #endregion // Constructor

        #region ResultBase Members

        /// <summary>
        /// 添加一个视图的检测结果。
        /// </summary>
        /// <param name="record">单次检测结果集合。</param>
        /// <exception cref="ArgumentException"><paramref name="record"/>类型不正确。</exception>
        /// <remarks>
        /// 添加成功，触发<see cref="ResultBase.RecordAdded"/>事件。
        /// </remarks>
        public override void Add(IResultRecord record)
        {
            // The as cast rejects both null and records of another detection type, such as
            // collision or opening records.
            var crossResultRecord = record as CrossResultRecord;
            if (crossResultRecord == null)
            {
                throw new ArgumentException(@"record：类型不正确。");
            }

            base.Add(crossResultRecord);
        }


        /// <summary>
        /// 添加其它检测结果中不存在的记录。
        /// 比较通过：记录中的两个元素对象的<see cref="ElemWrap.Id"/>,
        /// <see cref="ElemWrap.VersionGuid"/>与<see cref="ElemWrap.ViewUniqueId"/>
        /// 均相同。因此在<paramref name="records"/>内多个记录之间也会进行比较。
        /// </summary>
        /// <param name="records">新的单次检测结果集合。</param>
        /// <remarks>对<paramref name="records"/>中的每个记录调用<see cref="Add"/>方法。</remarks>
        public override void AddRange(ICollection<IResultRecord> records)
        {
            // A null collection is ignored silently, while a null element inside it fails the type
            // check below and throws.
            if (records == null)
            {
                return;
            }

            // Every record is checked before any is handed on, so one wrong record rejects the
            // whole batch and nothing from it is added.
            foreach (var record in records)
            {
                var crossResultRecord = record as CrossResultRecord;
                if (crossResultRecord == null)
                {
                    throw new ArgumentException(@"record：类型不正确。");
                }
            }

            // The original collection is forwarded, since the loop has shown it holds only cross
            // records.
            base.AddRange(records);
        }

        #endregion // ResultBase Members


        #region Implementation of ISerializable

        /// <summary>
        /// 用序列化此实例所需的数据填充指定的 
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/>。
        /// </summary>
        /// <param name="info">
        ///该方法要填充的 
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/>。
        /// </param>
        /// <param name="context">此序列化的目标。</param>
        /// <exception cref="T:System.Security.SecurityException">
        /// 调用方没有所要求的权限。
        /// </exception>
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // Only what ResultBase writes is serialized.
            base.GetObjectData(info, context);
        }

        #endregion // Implementation of ISerializable


        #region Serialization Constructor

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="info" >存储要填充的序列化对象数据。</param>
        /// <param name="context">此反序列化的源。</param>
        protected CrossResult(SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        #endregion // Serialization Constructor
    }
}
