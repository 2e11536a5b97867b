using System;
using Autodesk.Revit.UI;
using Common;
using NLog;

namespace RevitCommon
{
    /// <summary>
    /// 退出处理的异常。
    /// </summary>
    [Serializable]
    public sealed class ExitHandlingException : NaiveException
    {
        /// <summary>
        /// 构造函数。
        /// </summary>
        public ExitHandlingException()
        {
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="message"></param>
        public ExitHandlingException(string message) : base(message)
        {
        }
    }
}
