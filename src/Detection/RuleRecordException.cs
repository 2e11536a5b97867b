using System;
using System.Runtime.CompilerServices;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 规则记录的错误<br/>
    /// 跟传入的具体工况无关
    /// </summary>
    [Serializable]
    public class RuleRecordException : NaiveException
    {
        /// <summary>
        /// Set once in the constructor; the rule record is stored as passed, with no null check.
        /// </summary>
        private readonly IRuleRecord _ruleRecord;

        #region 构造函数
        /// <summary>
        /// Keeps the rule record beside the message so handlers can find the record that failed
        /// through RuleRecord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RuleRecordException(IRuleRecord ruleRecord, string message) : base(message)
        {
            _ruleRecord = ruleRecord;
        }
        #endregion

        #region 属性
        public IRuleRecord RuleRecord
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _ruleRecord;
        }
        #endregion
    }
}
