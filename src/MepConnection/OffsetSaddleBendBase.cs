/*
 * Base for an offset or saddle bend on one or two MEP curves. The constructor checks the curves
 * and keeps the document of the first one. Execute then runs the subclass's PreBreak and Reconnect
 * steps, in that order, inside one SubTransaction. It commits when both succeed; on any exception
 * it rolls back, records diagnostics and rethrows. Subclasses can record through IsPreBroken that
 * the break step has run.
 */
using System;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;
using System.Runtime.CompilerServices;

namespace MepConnection
{
    public abstract class OffsetSaddleBendBase : IOffsetSaddleBend
    {
        public const string SADDLE_BEND_DIM_ERROR = "翻弯尺寸不足，请尝试增加角度、距离，或减少高度。";
        public const string START_EQUAL_END = "翻弯的起点和终点重合。";

        /// <summary>
        /// Takes exactly one or two curves: a null or empty array fails the first assertion, and
        /// three curves throw out-of-range with value 3 against the range 1 to 2.
        /// </summary>
        protected OffsetSaddleBendBase(params MEPCurve[] elems)
        {
            elems.AssertNotNullOrEmpty(nameof(elems));
            if(elems.Length < 1 || elems.Length > 2)
            {
                throw ExceptionHelper.ArgumentOutOfRange($"{nameof(elems)}.{nameof(elems.Length)}", elems.Length, 1, 2);
            }
            //由于进入函数前会先完成对应偏移检查，故可以省略对ValidateOffsetSaddleBendParam函数的调用
            elems.AssertValidElements();
            elems.AssertUnpinned();
            elems.AssertSameDocument();
            elems.AssertDifferentElement();
            elems.AssertRegularMeps();
            // Using the first element's document covers all of them, because AssertSameDocument
            // has already required every element to share one.
            m_Doc = elems[0].Document;   //OSB不会跨Document执行，故以第1个管道的Document为准
        }

        protected Document Doc
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return m_Doc; }
        }

        /// <summary>
        /// 是否已经执行过PreBreak操作
        /// </summary>
        public bool IsPreBroken
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get;
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            protected set;
        }

        /// <summary>
        /// 解除连接
        /// 1）在当前文档上，创建一个新管道
        /// 2）对原管道进行修剪
        /// </summary>
        public abstract void PreBreak();

        /// <summary>
        /// 重新接回断裂部分：
        /// 1）在PreBreak时创建的新管道上生成翻弯
        /// 2）将原来断裂的两个末端与翻弯的两个端点都连接器，形成连接和一体
        /// 
        /// 注意：
        /// 由于新生成的管道可能存在于另一个文档中，需要先将新管道从另一文档的剪贴板复制到当前文档
        /// </summary>
        public abstract void Reconnect();

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public virtual void Execute()
        {
            using(var t = new SubTransaction(Doc))
            {
                t.Start();

                try
                {
                    this.PreBreak();
                    this.Reconnect();
                    if(t.HasStarted()) t.Commit();
                }
                catch (Exception ex)
                {
                    // Rolling back undoes whatever PreBreak created or trimmed, so a failed
                    // Reconnect leaves no half-broken curves; the bare throw keeps the original
                    // stack trace.
                    t.RollBack();
                    ex.Diagnostic();
                    throw;
                }
            }
        }

        private readonly Document m_Doc;
    }
}
