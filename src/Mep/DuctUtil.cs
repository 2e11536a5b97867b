/*
 * Reads and writes the size, insulation and lining of Revit duct elements. The size getters start
 * from the element's own Width, Height or Diameter. They add twice the insulation thickness or
 * subtract twice the lining thickness, and the lining thickness comes from GetDuctLiningThickness.
 * Every write runs inside a SubTransaction on the element's document, so the caller must already
 * have a Transaction open. The insulation and lining helpers find the attached layer through the
 * InsulationLiningBase id lookups and return null when a lookup throws ArgumentException. The copy
 * methods remove the target's layer before recreating it from the source's type id and thickness.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Common;
using JetBrains.Annotations;
using RevitCommon;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;

namespace Mep
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal static class DuctUtil
    {
        /// <summary>
        /// Only rectangular or oval Duct and FlexDuct elements are accepted; round ducts throw.
        /// Outside and Nominal both return the raw Width. For example, with Width 1.0 and
        /// insulation 0.1, Insulation gives 1.0 + 2 × 0.1 = 1.2. With lining 0.05, Inside gives 1.0
        /// − 2 × 0.05 = 0.9.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctWidth(MEPCurve elem, SizeType sizeType)
        {
            elem.AssertNotNullAndValid("elem");
            if (!(elem is Duct) && !(elem is FlexDuct)) throw ExceptionHelper.ArgumentWrongType("elem", elem.GetType().Name, typeof(Duct));
            // Round ducts have no meaningful Width, so asking for one is an invalid operation
            // rather than a zero result.
            if (elem.IsRound()) throw new InvalidOperationException("圆管不能获取宽度");
            // ReSharper disable once SwitchStatementMissingSomeCases
            var width = elem.Width;
            switch (sizeType)
            {
                case SizeType.Insulation:
                    return width + 2 * MepElementUtil.GetInsulationThickness(elem);
                case SizeType.Outside:
                case SizeType.Nominal:
                    return width;
                // GetDuctLiningThickness throws ArgumentOutOfRangeException for elements that
                // cannot carry lining, and returns 0 when the lining parameter is absent, so
                // Inside equals Outside for unlined ducts.
                case SizeType.Inside:
                    return width - 2 * GetDuctLiningThickness(elem);
                default:
                    throw ExceptionHelper.ArgumentOutOfRange("sizeType", sizeType.ToString());
            }
        }

        /// <summary>
        /// Mirrors GetDuctWidth on the Height property. Insulation adds the thickness on both
        /// sides, and Inside subtracts the lining on both sides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctHeight(MEPCurve elem, SizeType sizeType)
        {
            elem.AssertNotNullAndValid("elem");
            if (!(elem is Duct) && !(elem is FlexDuct)) throw ExceptionHelper.ArgumentWrongType("elem");
            if (elem.IsRound()) throw new InvalidOperationException("圆管不能获取高度");
            // ReSharper disable once SwitchStatementMissingSomeCases
            var height = elem.Height;
            switch (sizeType)
            {
                case SizeType.Insulation:
                    return height + 2 * MepElementUtil.GetInsulationThickness(elem);
                case SizeType.Outside:
                case SizeType.Nominal:
                    return height;
                case SizeType.Inside:
                    return height - 2 * GetDuctLiningThickness(elem);
                default:
                    throw ExceptionHelper.ArgumentOutOfRange("sizeType", sizeType.ToString());
            }
        }

        /// <summary>
        /// Round counterpart of the width and height getters: non-round ducts throw. Diameter 0.8
        /// with insulation 0.05 gives 0.9 for Insulation, and with lining 0.02 gives 0.76 for
        /// Inside.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctDiameter(MEPCurve elem, SizeType sizeType)
        {
            elem.AssertNotNullAndValid("elem");
            if (!(elem is Duct) && !(elem is FlexDuct))
                throw ExceptionHelper.ArgumentWrongType("elem");
            if (!elem.IsRound())
                throw new InvalidOperationException("非圆管不能获取直径");
            // ReSharper disable once SwitchStatementMissingSomeCases
            var diameter = elem.Diameter;
            switch (sizeType)
            {
                case SizeType.Insulation:
                    return diameter + MepElementUtil.GetInsulationThickness(elem) * 2;
                case SizeType.Outside:
                case SizeType.Nominal:
                    return diameter;
                case SizeType.Inside:
                    return diameter - GetDuctLiningThickness(elem) * 2;
                default:
                    throw ExceptionHelper.ArgumentOutOfRange("sizeType", sizeType.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDuctWidth(MEPCurve elem, double width)
        {
            elem.AssertNotNull("elem");
            // Unlike the getters, this checks the mechanical category rather than the Duct or FlexDuct types.
            if (!elem.IsOfMechanical()) throw ExceptionHelper.ArgumentWrongType("elem");
            if (elem.IsRound()) throw new InvalidOperationException("圆管不能设置宽度");
            // Zero and negative widths are rejected before any transaction starts, and the value
            // is formatted to four decimals for the message.
            if (!width.IsPositive()) throw ExceptionHelper.ArgumentMustBePositive("width", width.ToString("F4"));
            // SubTransaction only works inside an already started Transaction on the same
            // document. Any failure below is reported through Diagnostic and rolled back instead
            // of being thrown, so the caller gets no exception.
            using (var trans = new SubTransaction(elem.Document))
            {
                try
                {
                    using (var param = elem.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM))
                    {
                        trans.Start();
                        // When the element has no width parameter, nothing is set but the empty
                        // sub-transaction is still committed.
                        param?.Set(width);
                        trans.Commit();
                    }
                }
                catch (Exception e)
                {
                    e.Diagnostic();
                    trans.RollBack();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDuctHeight(MEPCurve elem, double height)
        {
            elem.AssertNotNull("elem");
            if (!elem.IsOfMechanical()) throw ExceptionHelper.ArgumentWrongType("elem");
            if (elem.IsRound()) throw new InvalidOperationException("圆管不能设置高度");
            // Same guard order as SetDuctWidth: null check, mechanical category, not round,
            // positive value.
            if (!height.IsPositive()) throw ExceptionHelper.ArgumentMustBePositive("height", height.ToString("F4"));
            using (var trans = new SubTransaction(elem.Document))
            {
                try
                {
                    var param = elem.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM);
                    trans.Start();
                    param?.Set(height);
                    trans.Commit();
                }
                catch (Exception e)
                {
                    e.Diagnostic();
                    trans.RollBack();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDuctDiameter(MEPCurve elem, double diameter)
        {
            elem.AssertNotNull("elem");
            if (!elem.IsOfMechanical()) throw ExceptionHelper.ArgumentWrongType("elem");
            if (!elem.IsRound())
                throw new InvalidOperationException("非圆管不能设置直径");
            if (!diameter.IsPositive()) throw ExceptionHelper.ArgumentMustBePositive("diameter", diameter.ToString("F4"));
            // Unlike the width and height setters, this catch discards the exception without
            // calling Diagnostic before rolling back.
            using (var trans = new SubTransaction(elem.Document))
            {
                try
                {
                    var param = elem.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM);
                    trans.Start();
                    param?.Set(diameter);
                    trans.Commit();
                }
                catch
                {
                    trans.RollBack();
                }
            }
        }

        #region 风管保温层

        /// <summary>
        /// Only the first id returned by GetInsulationIds is examined. If that element is not a
        /// DuctInsulation it is disposed and null is returned, and a lookup that throws
        /// ArgumentException also yields null.
        /// </summary>
        [NotNull]
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DuctInsulation GetDuctInsulation(Element elem)
        {
            try
            {
                var ids = InsulationLiningBase.GetInsulationIds(elem.Document, elem.Id);
                if (ids.Any())
                {
                    var ds = elem.Document.GetElement(ids.First());
                    if (ds is DuctInsulation ductIns)
                    {
                        return ductIns;
                    }

                    // The looked-up element is released here only on the mismatch path; a matching
                    // DuctInsulation is handed to the caller undisposed.
                    ds?.Dispose();
                    return null;
                }

                return null;
            }
            catch (ArgumentException)
            {
                //因为选中的组里有管道，所以出现了这个错误
                return null;
            }
        }

        [NotNull]
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasDuctInsulation(Element elem)
        {
            // Presence is decided solely by whether GetDuctInsulation finds a DuctInsulation as
            // the first insulation id.
            var ductInsulation = GetDuctInsulation(elem);
            return ductInsulation != null;
        }

        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDuctInsulationThickness([NotNull] Element elem, double thickness)
        {
            elem.AssertNotNull("elem");

            // The thickness is validated by InsulationLiningBase before the presence check, so an
            // invalid value throws even for an element without insulation.
            if (!InsulationLiningBase.IsValidThickness(thickness))
                throw new ArgumentOutOfRangeException("thickness",
                    $@"Invalid thickness: {thickness}");

            // Elements without duct insulation are left unchanged silently, unlike
            // SetDuctLiningThickness, which throws in the same situation.
            if (!HasDuctInsulation(elem)) return;
            using (var trans = new SubTransaction(elem.Document))
            {
                try
                {
                    trans.Start();
                    // The insulation is looked up a second time here, after HasDuctInsulation
                    // already fetched it once.
                    GetDuctInsulation(elem).Thickness = thickness;
                    trans.Commit();
                }
                catch
                {
                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// 删除图元的风管保温层
        /// </summary>
        /// <param name="elem"></param>
        [NotNull]
        [SuppressMessage("ReSharper", "RedundantCatchClause")]
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveDuctInsulation([NotNull] Element elem)
        {
            elem.AssertNotNullAndValid("elem");
            using (var trans = new SubTransaction(elem.Document))
            {
                // The sub-transaction starts before the try, so only ArgumentException from the id
                // lookup or deletion rolls back here. Other exceptions leave this method with the
                // sub-transaction still started.
                trans.Start();
                try
                {
                    var ids = InsulationLiningBase.GetInsulationIds(elem.Document, elem.Id);
                    foreach (var id in ids)
                    {
                        // Invalid ids are skipped so that Delete is called only for real
                        // insulation elements. With no ids, the commit is empty.
                        if(id != ElementId.InvalidElementId)
                            elem.Document.Delete(id);
                    }

                    trans.Commit();
                }
                catch (ArgumentException)
                {
                    //因为选中的组里有管道，所以出现了这个错误
                    trans.RollBack();
                }
            }
        }

        /// <summary>
        /// 复制保温层
        /// </summary>
        /// <param name="main">主体</param>
        /// <param name="refer">复制源</param>
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyDuctInsulation([NotNull] Element main, [NotNull] Element refer)
        {
            // CanDuctInsulation must hold for both elements, otherwise nothing is changed, not
            // even removal from the target.
            if (!main.CanDuctInsulation() || !refer.CanDuctInsulation())
                return;
            // The target's insulation is deleted before the source is read. If the source turns
            // out to have none, the target ends with no insulation at all.
            RemoveDuctInsulation(main);
            var ductIns = GetDuctInsulation(refer);
            if (ductIns == null) return;
            using (var tran = new SubTransaction(main.Document))
            {
                tran.Start();
                // The new layer reuses the source insulation's type id and thickness, so both
                // elements end with matching insulation.
                DuctInsulation.Create(main.Document, main.Id, ductIns.GetTypeId(), ductIns.Thickness);
                tran.Commit();
            }
        }

        #endregion 风管保温层

        #region 风管内衬

        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetDuctLiningThickness([NotNull] Element elem)
        {
            // Callers such as GetDuctWidth with SizeType.Inside reach this check, so asking for
            // the inside size of an element outside the lining categories throws here.
            if (!elem.CanLining())
                throw new ArgumentOutOfRangeException("elem", elem.GetBuiltInCategory().ToString());
            var p = elem.get_Parameter(BuiltInParameter.RBS_REFERENCE_LINING_THICKNESS);
            // RBS_REFERENCE_LINING_THICKNESS is read as a raw double in internal units. A missing
            // parameter gives 0, not an exception.
            return p?.AsDouble() ?? 0;
        }

        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasDuctLining([NotNull] Element elem)
        {
            // Presence follows GetDuctLining, which returns null both for unlined elements and for
            // elements failing CanDuctLining.
            var ductIns = GetDuctLining(elem);
            return ductIns != null;
        }

        /// <summary>
        /// 获取风管内衬
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        [NotNull]
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        [SuppressMessage("ReSharper", "RedundantCatchClause")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DuctLining GetDuctLining([NotNull] Element elem)
        {
            try
            {
                // Elements that MepElementUtil.CanDuctLining rejects return null without any id
                // lookup.
                if (MepElementUtil.CanDuctLining(elem))
                {
                    var ids = InsulationLiningBase.GetLiningIds(elem.Document, elem.Id);
                    // The explicit cast assumes the first lining id resolves to a DuctLining, and
                    // only that first id is used.
                    if (ids.Any()) return (DuctLining) elem.Document.GetElement(ids.First());
                    return null;
                }

                return null;
            }
            catch (ArgumentException e)
            {
                e.Diagnostic();
                //因为选中的组里有管道，所以出现了这个错误
                return null;
            }
        }

        [NotNull]
        [SuppressMessage("ReSharper", "SuspiciousTypeConversion.Global")]
        [SuppressMessage("ReSharper", "RedundantCatchClause")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveDuctLining([NotNull] Element elem)
        {
            elem.AssertNotNullAndValid("elem");
            using (var trans = new SubTransaction(elem.Document))
            {
                // As in RemoveDuctInsulation, only ArgumentException is caught and rolled back,
                // here after being reported through Diagnostic.
                trans.Start();
                try
                {
                    var ids = InsulationLiningBase.GetLiningIds(elem.Document, elem.Id);
                    foreach (var id in ids)
                    {
                        // Every lining id except InvalidElementId is deleted, so an element with
                        // several linings loses all of them.
                        if(id != ElementId.InvalidElementId)
                            elem.Document.Delete(id);
                    }

                    trans.Commit();
                }
                catch (ArgumentException e)
                {
                    e.Diagnostic();
                    //因为选中的组里有管道，所以出现了这个错误
                    trans.RollBack();
                }
            }
        }

        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDuctLiningThickness([NotNull] Element elem, double thickness)
        {
            elem.AssertNotNull("elem");
            // Checks run in order: positive value, lining-capable category, then the
            // InsulationLiningBase range. The first failing check decides which exception is
            // thrown.
            if (!thickness.GreaterThan(0))
                throw ExceptionHelper.ArgumentMustBePositive("thickness", thickness.ToString());
            if (!MepElementUtil.CanDuctLining(elem))
                throw new ArgumentOutOfRangeException("elem", elem.GetBuiltInCategory().ToString());

            if (!InsulationLiningBase.IsValidThickness(thickness))
                throw new ArgumentOutOfRangeException("thickness",
                    $@"Invalid thickness: {thickness}");

            // The sub-transaction is created before the presence check but is started only on the
            // branch that actually changes the thickness.
            using (var trans = new SubTransaction(elem.Document))
            {
                if (HasDuctLining(elem))
                {
                    try
                    {
                        trans.Start();
                        // The thickness is applied through a fresh GetDuctLining lookup. A failure
                        // is reported through Diagnostic and rolled back, not rethrown.
                        GetDuctLining(elem).Thickness = thickness;
                        trans.Commit();
                    }
                    catch (Exception e)
                    {
                        e.Diagnostic();
                        trans.RollBack();
                    }
                }
                else
                {
                    // A missing lining is a caller error here, whereas SetDuctInsulationThickness
                    // quietly returns for missing insulation.
                    throw new InvalidOperationException($"Duct {elem.Id} has no lining.");
                }
            }
        }

        /// <summary>
        /// 复制内衬
        /// </summary>
        /// <param name="main">主体</param>
        /// <param name="refer">复制源</param>
        [NotNull]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CopyDuctLining([NotNull] Element main, [NotNull] Element refer)
        {
            // This guard uses the CanLining extension, while GetDuctLining itself filters with
            // MepElementUtil.CanDuctLining.
            if (!main.CanLining() || !refer.CanLining())
                return;
            // The existing lining is removed first, so the target ends without lining whenever the
            // source has none.
            RemoveDuctLining(main);
            // The source lining object is disposed when the block ends, after its type id and
            // thickness have been copied into the new lining.
            using (var ductIns = GetDuctLining(refer))
            {
                if (ductIns != null)
                {
                    using (var tran = new SubTransaction(main.Document))
                    {
                        tran.Start();
                        DuctLining.Create(main.Document, main.Id, ductIns.GetTypeId(), ductIns.Thickness);
                        tran.Commit();
                    }
                }
            }
        }

        #endregion 风管内衬
    }
}
