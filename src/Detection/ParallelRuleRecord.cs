/*
 * Defines the record type held by parallel rules. It adds no fields of its own: creating, cloning,
 * type-checked copying, granule splitting and serialization are all handed to DistanceRuleRecord,
 * and this type fixes the concrete type that each of them produces or accepts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Common;
using RevitCommon;

using K1 = Autodesk.Revit.DB.BuiltInCategory;
using K2 = System.Guid;

namespace Detection
{
    [Serializable]
    public sealed class ParallelRuleRecord : DistanceRuleRecord
    {
        #region Ctor

        /// <summary>
        /// Starts both kinds as new, empty KindGroup instances, so a fresh record does not begin
        /// with null kinds.
        /// </summary>
        [DebuggerNonUserCode]
        public static ParallelRuleRecord CreateEmptyRecord()
        {
            return new ParallelRuleRecord
                   {
                       Kind1 = new KindGroup(),
                       Kind2 = new KindGroup()
                   };
        }

        [DebuggerNonUserCode]
        public ParallelRuleRecord()
        {
        }

        [DebuggerNonUserCode]
        private ParallelRuleRecord(ParallelRuleRecord other, Boolean cloneId)
            : base(other, cloneId)
        {
        }

        #endregion

        #region IRuleRecord

        /// <summary>
        /// Accepts only another ParallelRuleRecord. Any other record type, or null, fails the
        /// as-cast and raises InvalidCastException before the base copy runs.
        /// </summary>
        public override void CopyWithoutKinds(IRuleRecord other)
        {
            var record = other as ParallelRuleRecord;
            if (record == null)
            {
                throw new InvalidCastException(nameof(other));
            }
            base.CopyWithoutKinds(other);
        }

        [DebuggerNonUserCode]
        public override IList<IRuleRecord> GetGranuleRecords()
        {
            // Passes its own type to the generic helper, so the split records come back as
            // ParallelRuleRecord.
            return GetGranuleRecords<ParallelRuleRecord>(this);
        }

        [DebuggerNonUserCode]
        public override IRuleRecord Clone(Boolean cloneId)
        {
            return new ParallelRuleRecord(this, cloneId);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion

        #region Deserialization

        /// <summary>
        /// The formatter uses this when a serialized ParallelRuleRecord is read back; all restoring
        /// is left to the base constructor.
        /// </summary>
        [DebuggerNonUserCode]
        private ParallelRuleRecord(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
