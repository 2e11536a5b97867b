using System;
using Autodesk.Revit.DB;
using Common;
using NLog;

namespace RevitCommon
{
    /// <summary>
    /// 点不在曲线内。
    /// </summary>
    [Serializable]
    public sealed class PointNotInCurveExcepion : GeometryObjectException
    {
        /// <summary>
        /// <see cref="PointNotInCurveExcepion"/>
        /// </summary>
        public PointNotInCurveExcepion(params GeometryObject[] objs) : base("点不在曲线内", objs)
        {
        }
    }
}
