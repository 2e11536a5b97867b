using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    /// <summary>
    /// 移动一段管线时，另一段管线也随之移动：两者仍相连，未被隔开。
    /// 不是 MepCurveException，所以 catch (MepCurveException) 不捕获它。
    /// </summary>
    [Serializable]
    public sealed class MepCurveNotIsolateException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MepCurveNotIsolateException(ElementId movedId, ElementId linkedId, XYZ moveDirection)
            : base($"移动管线 {movedId} 时，管线 {linkedId} 也随之移动，两者未被隔开。")
        {
            MovedId = movedId;
            LinkedId = linkedId;
            MoveDirection = moveDirection;
        }

        /// <summary>
        /// 被移动的管线。
        /// </summary>
        public ElementId MovedId { get; }

        /// <summary>
        /// 随之移动的管线。
        /// </summary>
        public ElementId LinkedId { get; }

        /// <summary>
        /// 移动方向（单位向量）。
        /// </summary>
        public XYZ MoveDirection { get; }
    }
}
