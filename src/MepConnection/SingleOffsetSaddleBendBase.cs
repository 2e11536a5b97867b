using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System.Runtime.CompilerServices;

namespace MepConnection
{
    /// <summary>
    /// 单管偏移 / 弧管的基类
    /// </summary>
    public abstract class SingleOffsetSaddleBendBase : OffsetSaddleBendBase
    {
        /// <summary>
        /// 主管
        /// </summary>
        public MEPCurve MainElem { get; protected set; }

        /// <summary>
        /// 中心偏移
        /// </summary>
        public double CenterOffset { get; protected set; }

        /// <summary>
        /// 角度
        /// </summary>
        public double AngleRad { get; protected set; }



        /// <summary>
        /// 弯曲方向
        /// </summary>
        protected XYZ BendVector { get; set; }

        /// <summary>
        /// 元素的自身Front坐标
        /// </summary>
        protected XYZ ElemSelfFront { get; set; }

        #region 结果

        /// <summary>
        /// 打断后的管道元素
        /// </summary>
        protected List<MEPCurve> BrokenElems { get; } = new List<MEPCurve>();

        /// <summary>
        /// 偏移段的管道元素
        /// </summary>
        protected List<MEPCurve> ClimbElems { get; } = new List<MEPCurve>();

        #endregion

        /// <summary>
        /// Shared checks: start must be an inner point of the curve, sideVec nonzero and not along
        /// the run, offset positive and angle nonzero.
        /// </summary>
        protected SingleOffsetSaddleBendBase(MEPCurve elem, XYZ start, double sideOffset, double angle, XYZ sideVec)
            : base(elem)
        {
            start.AssertNotNull(nameof(start));
            using (var line = elem.GetLine())
            {
                if (!line.Contains(start) || line.IsEndPoint(start))
                {
                    throw new PointNotInCurveExcepion();
                }
            }

            sideVec.AssertNotZeroVector(nameof(sideVec));

            MainElem = elem;
            ElemSelfFront = MainElem.GetSelfDirection(RevitOrient.Front);
            if (sideVec.IsParallelTo(ElemSelfFront))
            {
                throw new ParallelException("偏移方向与管线方向平行");
            }

            if (!sideOffset.IsPositive())
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(sideOffset), sideOffset);
            }

            if (angle.IsAlmostZero())
            {
                throw ExceptionHelper.ArgumentOutOfRange(nameof(angle), angle);
            }

            BendVector = GetBendVector(sideVec);
            CenterOffset = Math.Abs(sideOffset);
            AngleRad = AngleUtils.ToAcute2(angle);
        }
        
        /// <summary>
        /// 设计偏移方向，用于确定偏移的方向 和 行进方向.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected XYZ GetBendVector(XYZ oriSideVec)
        {
            // Round curves get their side vector from a separate call; the result sets BendVector.
            if (MainElem.IsRound())
                return MainElem.GetRoundSideVector(oriSideVec);

            return MainElem.GetSideVector(oriSideVec);
        }
    }
}
