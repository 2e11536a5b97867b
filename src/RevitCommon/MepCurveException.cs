/*
 * Exceptions raised when an MEP curve is no longer as expected after a connect operation. The
 * abstract base records the curve's direction from before the operation in OriginalDirection. Each
 * sealed subclass fixes a Chinese message for its case: the curve element became invalid, its end
 * connectors became invalid, or the curve was reversed. The reversed case can also capture the
 * curve and its current direction.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    public abstract class MepCurveException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MepCurveException() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MepCurveException(XYZ dir)
        {
            OriginalDirection = dir;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MepCurveException(XYZ dir, string msg) : base(msg)
        {
            OriginalDirection = dir;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MepCurveException(XYZ dir, string msg, Exception innerEx) : base(msg, innerEx)
        {
            OriginalDirection = dir;
        }

        public XYZ OriginalDirection { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] protected set; }
    }

    public sealed class MepCurveInvalidException : MepCurveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveInvalidException(XYZ dir) : base(dir, "在执行连接操作之后，管线图元变为无效的图元。") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveInvalidException(XYZ dir, Exception innerEx) :
            base(dir, "在执行连接操作之后，管线图元变为无效的图元。", innerEx) { }
    }

    public sealed class EndConnectorInvalidException : MepCurveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EndConnectorInvalidException(XYZ dir) : base(dir, "在执行连接操作之后，管线两端的连接件变为无效的连接件。") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EndConnectorInvalidException(XYZ dir, Exception innerEx) : base(dir,
                                                                               "在执行连接操作之后，管线两端的连接件变为无效的连接件。",
                                                                               innerEx) { }
    }

    public sealed class MepCurveLineInvertedException : MepCurveException
    {
        private readonly MEPCurve    _elem;
        private readonly XYZ         _elemDirection;

        /// <summary>
        /// The text is built on every read from the stored element and OriginalDirection via
        /// ToStringUtils.ToString2. This overrides the message any constructor of this class passes
        /// to the base.
        /// </summary>
        public override string Message
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "在执行连接操作之后，管线被反向。 管线图元：" + ToStringUtils.ToString2(Elem, 2) + " 初始方向："
                         + ToStringUtils.ToString2(OriginalDirection, 4); }
        }

        /// <summary>
        /// Reads the curve's direction at construction and normalizes it. ElemDirection is
        /// therefore the unit direction at the moment of throwing and can be compared with
        /// OriginalDirection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveLineInvertedException([NotNull] MEPCurve elem, XYZ oriDir) : base(oriDir)
        {
            _elem = elem;

            _elemDirection = elem.GetDirectionVector().Normalize();
        }

        /// <summary>
        /// This constructor and the next leave the element and ElemDirection unset (null).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveLineInvertedException(XYZ dir) : base(dir, "在执行连接操作之后，管线被反向。") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveLineInvertedException(XYZ dir, Exception innerEx) : base(dir, "在执行连接操作之后，管线被反向。", innerEx) { }

        private MEPCurve Elem { [MethodImpl(MethodImplOptions.NoInlining)] get { return _elem; } }

        public XYZ ElemDirection { [MethodImpl(MethodImplOptions.NoInlining)] get { return _elemDirection; } }
    }
}
