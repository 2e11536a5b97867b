/*
 * Exception that only passes its message to NaiveException; handlers can tell it apart by its type
 * alone.
 */
using System;
using System.Runtime.CompilerServices;
using RevitCommon;

namespace Detection
{
	[Serializable]
	public class FilterNotExistsException : NaiveException
	{
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FilterNotExistsException(string message) : base(message)
		{
		}
		#endregion
	}
}
