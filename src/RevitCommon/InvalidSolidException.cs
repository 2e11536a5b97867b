using System;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// 无效的几何体异常。
    /// </summary>
    [Serializable]
    public sealed class InvalidSolidException : NaiveException
    {
        /// <summary>
        /// <see cref="InvalidSolidException"/>
        /// </summary>
        public InvalidSolidException()
            : base("Solid体积必须非零，且Edges与Faces集合非空")
        {
        }
    }
}
