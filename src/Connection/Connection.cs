/*
 * Defines the exceptions raised when a connection operation leaves a pipeline element unusable or
 * fails to place a fitting. The three sealed ValidMepCurveException subclasses each fix their own
 * message and carry the end direction from before the operation, so a handler can use
 * OriginalDirection to find the affected end again. The fitting exceptions form a separate branch
 * that carries only a message.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Wintellect.PowerCollections;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace Connection
{
    #region Exceptions

    /// <summary>
    /// 在执行连接操作之后，管线与一个有效的图元变为了无效的图元
    /// </summary>
    public abstract class ValidMepCurveException : Exception
    {
        #region 属性
        /// <summary>
        /// 管线连接操作之前，管线变为无效图元的始末端点其中之一的方向向量，用于定位管线
        /// </summary>
        public XYZ OriginalDirection { get; protected set; }
        #endregion

        #region 构造函数

        /// <summary>
        /// Only derived types can construct this. Every constructor stores the direction, so
        /// OriginalDirection is set whichever overload runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ValidMepCurveException(XYZ dir)
        {
            OriginalDirection = dir;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ValidMepCurveException(XYZ dir, string msg) : base(msg)
        {
            OriginalDirection = dir;
        }

        /// <summary>
        /// Keeps the underlying failure as InnerException when a call made during the connection
        /// threw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ValidMepCurveException(XYZ dir, string msg, Exception innerEx) : base(msg, innerEx)
        {
            OriginalDirection = dir;
        }

        #endregion
    }

    /// <summary>
    /// 在执行连接操作之后，管线不再是管线：长度为零、起始点和终止点相同
    /// </summary>
    public sealed class MepCurveInvalidException : ValidMepCurveException
    {
        /// <summary>
        /// Both overloads pass the same fixed message, so callers tell the failure kinds apart by
        /// exception type rather than by Message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveInvalidException(XYZ dir) : base(dir, "在执行连接操作之后，管线图元变为无效的图元。") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveInvalidException(XYZ dir, Exception innerEx) : base(dir, "在执行连接操作之后，管线图元变为无效的图元。", innerEx) { }
    }

    /// <summary>
    /// 在执行连接操作之后，管线的某一个连接件变为无效的连接件（不再连接任何连接件）
    /// </summary>
    public sealed class EndConnectorInvalidException : ValidMepCurveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EndConnectorInvalidException(XYZ dir) : base(dir, "在执行连接操作之后，管线两端的连接件变为无效的连接件。") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EndConnectorInvalidException(XYZ dir, Exception innerEx) : base(dir, "在执行连接操作之后，管线两端的连接件变为无效的连接件。", innerEx) { }
    }

    /// <summary>
    /// 在执行连接操作之后，管线的起始点和终止点对调
    /// </summary>
    public sealed class MepCurveLineInvertedException : ValidMepCurveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveLineInvertedException(XYZ dir) : base(dir, "在执行连接操作之后，管线被反向。") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveLineInvertedException(XYZ dir, Exception innerEx) : base(dir, "在执行连接操作之后，管线被反向。", innerEx) { }
    }

    /// <summary>
    /// Not sealed, so a handler catching this type also catches
    /// FailedInsertCableTrayFittingException.
    /// </summary>
    public class FailedInsertMepFittingException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailedInsertMepFittingException(string msg = "") : base(msg) { }
    }

    public sealed class FailedInsertCableTrayFittingException : FailedInsertMepFittingException
    {
        /// <summary>
        /// Defaults to a message asking the user to check the cable trays' posture; passing a
        /// string replaces it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailedInsertCableTrayFittingException(string msg = "failed to insert tee fitting, if you are connecting CableTray, please check the posture of cable trays") : base(msg) { }
    }
    #endregion
}
