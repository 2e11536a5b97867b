/*
 * Wraps an opening element for opening detection and supplies fallback names when that element is
 * no longer valid. FamilyName and SymbolName first use the live element. Next they use the result
 * record, if it is still alive and has a non-empty value. Last they use the rule record. The
 * result record is held through a weak reference, so the wrapper does not keep it alive.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 线性定位元素的洞口检测元素。
    /// </summary>
    public sealed class OpeningElemWrap : ElemWrap, IElemWrap
    {
        private readonly OpeningRuleRecord _mRuleRecord;

        private readonly WeakReference<OpeningResultRecord> _mResultRecord;

        /// <param name="openingElem">洞口。</param>
        /// <param name="ruleRecord">规则。</param>
        /// <param name="resultRecord">检测结果。</param>
        public OpeningElemWrap(Element openingElem, OpeningRuleRecord ruleRecord,
            WeakReference<OpeningResultRecord> resultRecord)
            : base(openingElem)
        {
            // Only the weak reference is checked for null; ruleRecord may be null, and the getters
            // allow for that with ?.
            resultRecord.AssertNotNull(nameof(resultRecord));

            _mRuleRecord = ruleRecord;
            _mResultRecord = resultRecord;
        }

        /// <summary>
        /// 规则。
        /// </summary>
        public OpeningRuleRecord RuleRecord
        {
            get { return _mRuleRecord; }
        }

        /// <summary>
        /// 检测结果。
        /// </summary>
        public WeakReference<OpeningResultRecord> ResultRecord
        {
            get { return _mResultRecord; }
        }

        /// <summary>
        /// 返回<seealso cref="ElemWrap.FamilyName"/>属性。
        /// 如果元素无效，返回<seealso cref="ResultRecord"/>的该属性，
        /// 如果依然无效，返回<seealso cref="RuleRecord"/>的该属性。
        /// </summary>
        public override string FamilyName
        {
            get
            {
                if (IsValid)
                {
                    return base.FamilyName;
                }

                OpeningResultRecord result;
                // Both conditions must hold. For example, an invalid opening whose result record
                // was collected, or has an empty name, falls through to the rule record's name; if
                // the rule record is null, null is returned.
                if (ResultRecord.TryGetTarget(out result) &&
                    !string.IsNullOrEmpty(result.FamilyName))
                {
                    return result.FamilyName;
                }


                return RuleRecord?.FamilyName;
            }
        }

        /// <summary>
        /// 返回<seealso cref="ElemWrap.SymbolName"/>属性。
        /// 如果元素无效，返回<seealso cref="ResultRecord"/>的该属性，
        /// 如果依然无效，返回<seealso cref="RuleRecord"/>的该属性。
        /// </summary>
        public override string SymbolName
        {
            get
            {
                if (IsValid)
                {
                    return base.SymbolName;
                }

                OpeningResultRecord result;
                // Same three-step fallback as FamilyName, applied to the symbol name.
                if (ResultRecord.TryGetTarget(out result) &&
                    !string.IsNullOrEmpty(result.SymbolName))
                {
                    return result.SymbolName;
                }


                return RuleRecord?.SymbolName;
            }
        }
    }
}
