/*
 * Result set for the simple parallel detection type: it tags itself as DetectType.Parallel and
 * accepts only ParallelResultRecord items. Numbering, indexing and events stay with ResultBase.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Detection
{
    /// <summary>
    /// 简单平行结果。
    /// </summary>
    [Serializable]
    public class ParallelResult : ResultBase, ISerializable
    {


        #region Constructors

        public ParallelResult(Autodesk.Revit.DB.Document doc, IRule rule) : base(doc, rule)
        {
            this.DetectType = DetectType.Parallel;
        }

        #endregion

        public override void Add(IResultRecord record)
        {
            if (!(record is ParallelResultRecord))
            {
                // Thrown before base.Add runs, so a wrong-typed record changes nothing.
                throw new ArgumentException("record：类型不正确。");
            }

            base.Add(record);
        }

        public override void AddRange(ICollection<IResultRecord> records)
        {
            if (records == null)
            {
                return;
            }

            // Every item is checked before any is added, so one wrong-typed item rejects the whole
            // batch. A null collection is ignored.
            foreach (var item in records)
            {
                if (!(item is ParallelResultRecord))
                {
                    throw new ArgumentException("record：类型不正确。");
                }
            }

            base.AddRange(records);
        }

        #region 序列化

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected ParallelResult(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }


        #endregion
    }
}
