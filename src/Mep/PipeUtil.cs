/*
 * Reads and writes pipe diameters and pipe insulation on Revit Pipe and FlexPipe elements.
 * GetPipeDiameter and GetPipeDiameterForOpening map a SizeType to the nominal, outer or inner
 * diameter parameter. For SizeType.Insulation they add twice the insulation thickness from
 * MepElementUtil. Writes run in a SubTransaction, so an enclosing Transaction must already be
 * open, and failures there are reported through Diagnostic and rolled back. Insulation is found
 * through the first id from PipeInsulation.GetInsulationIds, and copying removes the target's
 * insulation before recreating it from the source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Common;
using JetBrains.Annotations;
using RevitCommon;
using Pipe = Autodesk.Revit.DB.Plumbing.Pipe;

namespace Mep
{
    public static class PipeUtil
    {
        /// <summary>
        /// 利用枚举类型的不同计算管道直径或尺寸
        /// </summary>
        /// <param name="pipe">管道图元</param>
        /// <param name="sizeType">尺寸类型，枚举</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetPipeDiameter(Pipe pipe, SizeType sizeType)
        {
            // Insulation is measured from the outer diameter. For example, outer diameter 0.2 with
            // insulation 0.05 gives 0.2 + 2 × 0.05 = 0.3. Nominal is the Diameter property, not a
            // parameter read.
            switch (sizeType)
            {
                case SizeType.Insulation:
                    return GetPipeOutsideDiameter(pipe) + 2 * MepElementUtil.GetInsulationThickness(pipe);
                case SizeType.Outside:
                    return GetPipeOutsideDiameter(pipe);
                case SizeType.Nominal:
                    return pipe.Diameter;
                case SizeType.Inside:
                    return GetPipeInsideDiameter(pipe);
                default:
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(sizeType), sizeType.ToString());
            }
        }

        /// <summary>
        /// 按照用途获取管道的直径
        /// </summary>
        /// <remarks>因为管道有内衬，对于墙暗的操作而言，是使用保温厚度 + 定位线所代表的直径</remarks>       
        /// <param name="pipe">管道图元</param>
        /// <param name="sizeType">尺寸类型，枚举</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetPipeDiameterForOpening(Pipe pipe, SizeType sizeType)
        {
            // Differs from GetPipeDiameter only in the Insulation case, which starts from the
            // nominal Diameter instead of the outer diameter. Nominal 0.18 with insulation 0.05
            // gives 0.28, while GetPipeDiameter with outer 0.2 gives 0.3.
            switch (sizeType)
            {
                case SizeType.Insulation:
                    return pipe.Diameter + 2 * MepElementUtil.GetInsulationThickness(pipe);
                case SizeType.Outside:
                    return GetPipeOutsideDiameter(pipe);
                case SizeType.Nominal:
                    return pipe.Diameter;
                case SizeType.Inside:
                    return GetPipeInsideDiameter(pipe);
                default:
                    throw ExceptionHelper.ArgumentOutOfRange(nameof(sizeType), sizeType.ToString());
            }
        }

        /// <summary>
        /// 返回管道的外径
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetPipeOutsideDiameter([NotNull] MEPCurve pipe)
        {
            // The element is validated before the type check. Anything other than Pipe or
            // FlexPipe, ducts included, throws ArgumentWrongType.
            pipe.AssertNotNullAndValid("pipe");
            if (pipe is Pipe || pipe is FlexPipe)
            {
                var p = pipe.get_Parameter(BuiltInParameter
                    .RBS_PIPE_OUTER_DIAMETER);
                return p.AsDouble();
            }

            throw ExceptionHelper.ArgumentWrongType("pipe");
        }

        /// <summary>
        /// 返回管道的内径
        /// </summary>
        /// <param name="pipe"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetPipeInsideDiameter([NotNull] MEPCurve pipe)
        {
            // This method does not call AssertNotNullAndValid first, so a null argument fails the
            // type check and surfaces as ArgumentWrongType.
            if (pipe is Pipe || pipe is FlexPipe)
            {
                var p = pipe.get_Parameter(BuiltInParameter
                    .RBS_PIPE_INNER_DIAMETER);
                return p.AsDouble();
            }

            throw ExceptionHelper.ArgumentWrongType("pipe");
        }

        /// <summary>
        /// 设定管道的公称直径
        /// </summary>
        /// <param name="pipe">目标管道</param>
        /// <param name="diameter">数字</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPipeNominalDiameter([NotNull] MEPCurve pipe, double diameter)
        {
            if (!(pipe is Pipe) && !(pipe is FlexPipe))
                throw ExceptionHelper.ArgumentWrongType("pipe");
            if (!diameter.IsPositive())
                throw ExceptionHelper.ArgumentMustBePositive("diameter", diameter.ToString("F4"));
            // Parameter lookup, setting and commit all sit inside the try. A missing parameter or
            // a rejected value is reported and rolled back, and no exception reaches the caller.
            using (var trans = new SubTransaction(pipe.Document))
            {
                try
                {
                    var p =
                        pipe.get_Parameter(BuiltInParameter
                            .RBS_PIPE_DIAMETER_PARAM);
                    trans.Start();
                    p.Set(diameter);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    e.Diagnostic();
                    trans.RollBack();
                }
            }
        }

        #region 管道保温

        /// <summary>
        /// 判断一个对象是否可以进行管道保温
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>       
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanPipeInsulation([NotNull] Element elem)
        {
            // The test is category-based and includes pipe fittings, while
            // SetPipeInsulationThickness accepts only Pipe and FlexPipe instances.
            var category = elem.GetBuiltInCategory();
            return category == BuiltInCategory.OST_PipeCurves || category == BuiltInCategory.OST_FlexPipeCurves ||
                   category == BuiltInCategory.OST_PipeFitting;
        }

        /// <summary>
        /// 管道保温
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PipeInsulation GetPipeInsulation(Element elem)
        {
            elem.AssertNotNullAndValid("elem");
            try
            {
                // The first id is converted with as, so an element of another type gives null.
                // ArgumentException from the lookup also gives null.
                var ids = PipeInsulation.GetInsulationIds(elem.Document, elem.Id);
                if (ids.Count > 0) return elem.Document.GetElement(ids.First()) as PipeInsulation;
                return null;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException e)
            {
                e.Diagnostic();
                //因为选中的组里有管道，所以出现了这个错误
                return null;
            }
        }

        /// <summary>
        /// 判断一个管道是否保温
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasPipeInsulation(Element elem) => GetPipeInsulation(elem) != null;

        /// <summary>
        /// 设置图元的保温层厚度
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="thickness"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPipeInsulationThickness([NotNull] Element elem, double thickness)
        {
            elem.AssertNotNullAndValid("elem");
            // Pipe fittings are rejected here by type even though CanPipeInsulation accepts their
            // category.
            if (!(elem is Pipe) && !(elem is FlexPipe)) throw ExceptionHelper.ArgumentWrongType("elem");
            if (!InsulationLiningBase.IsValidThickness(thickness))
                throw ExceptionHelper.ArgumentOutOfRange("thickness", thickness.ToString("F4"));
            using (var trans = new SubTransaction(elem.Document))
            {
                var pipeIns = GetPipeInsulation(elem);
                // With no insulation there is nothing to resize, so the method returns without
                // starting the sub-transaction.
                if (pipeIns == null)
                {
                    //不知道为什么在线管的info上看到了内衬和保温，事实上都没有。
                    return;
                }

                try
                {
                    trans.Start();
                    pipeIns.Thickness = thickness;
                    trans.Commit();
                }
                catch (Exception e)
                {
                    e.Diagnostic();
                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// 复制保温层
        /// </summary>
        /// <param name="main">主体</param>
        /// <param name="refer">复制源</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyPipeInsulation([NotNull] Element main, [NotNull] Element refer)
        {
            // Both elements must be in an insulation-capable pipe category, otherwise the target's
            // insulation is left untouched.
            if (!CanPipeInsulation(main) || !CanPipeInsulation(refer))
                return;
            // The target's insulation is removed before the source is read, so a source without
            // insulation leaves the target bare.
            main.RemoveInsulation();
            var pipeIns = GetPipeInsulation(refer);
            if (pipeIns == null) return;
            using (var tran = new SubTransaction(main.Document))
            {
                tran.Start();
                // The recreated insulation copies the source's type id and thickness onto the
                // target element.
                PipeInsulation.Create(main.Document, main.Id, pipeIns.GetTypeId(), pipeIns.Thickness);
                tran.Commit();
            }
        }

        #endregion 管道保温
    }
}
