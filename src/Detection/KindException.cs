/*
 * Exception that carries the IKind it concerns along with a message. Handlers read that kind back
 * through the read-only Kind property.
 */
using System;
using System.Runtime.CompilerServices;
using RevitCommon;
using Common;

namespace Detection
{
    /// <summary>
    /// 工况错误
    /// </summary>
    [Serializable]
    public class KindException : NaiveException
    {
        /// <summary>
        /// Set once in the constructor and never changed; whatever is passed, including null, is
        /// stored.
        /// </summary>
        private readonly IKind _kind;

        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KindException(IKind kind, string message) : base(message)
        {
            _kind = kind;
        }
        #endregion

        #region 属性
        public IKind Kind
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _kind;
        }
        #endregion
    }
}
