/*
 * Adds extension methods to Duct and to FamilyInstance fittings so callers can query, remove and
 * copy insulation and lining as instance calls. Each of these passes its arguments unchanged to
 * the matching DuctUtil method. The remaining methods read routing defaults straight from the
 * duct's DuctType.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Mep
{
    /// <summary>
    /// 风管扩展
    /// </summary>
    public static class DuctExt
    {
        /// <summary>
        /// 获取风管保温.
        /// </summary>
        /// <param name="duct">通风管道</param>
        /// <returns>风管保温。</returns>
        public static DuctInsulation GetDuctInsulation(this Duct duct)
        {
            return DuctUtil.GetDuctInsulation(duct);
        }

        /// <summary>
        /// Fitting overload: Duct derives from MEPCurve, not FamilyInstance, so a Duct argument
        /// binds to the overload above and fittings bind here.
        /// </summary>
        public static DuctInsulation GetDuctInsulation(this FamilyInstance ductFitting)
        {
            return DuctUtil.GetDuctInsulation(ductFitting);
        }

        /// <summary>
        /// 有内衬?
        /// </summary>
        /// <param name="duct">通风管道</param>
        /// <returns>有内衬?</returns>
        public static bool HasLining(this Duct duct)
        {
            return DuctUtil.HasDuctLining(duct);
        }

        /// <summary>
        /// 获取风管内衬.
        /// </summary>
        /// <param name="duct">通风管道</param>
        /// <returns>风管内衬，如果无.</returns>
        public static DuctLining GetLining(this Duct duct)
        {
            return DuctUtil.GetDuctLining(duct);
        }

        /// <summary>
        /// 获取风管内衬.
        /// </summary>
        /// <param name="fitting">管道件族</param>
        /// <returns>风管内衬，如果无.</returns>
        public static DuctLining GetLining(this FamilyInstance fitting)
        {
            return DuctUtil.GetDuctLining(fitting);
        }

        /// <summary>
        /// 移除内衬.
        /// </summary>
        /// <param name="duct">通风管道</param>
        public static void RemoveLining(this Duct duct)
        {
            DuctUtil.RemoveDuctLining(duct);
        }

        /// <summary>
        /// Same forwarding as the Duct overload, applied to a fitting.
        /// </summary>
        public static void RemoveLining(this FamilyInstance fitting)
        {
            DuctUtil.RemoveDuctLining(fitting);
        }

        /// <summary>
        /// 当前风管Copy的内衬.
        /// </summary>
        /// <param name="current">当前通风管道</param>
        /// <param name="refer">参考元素.</param>
        public static void CopyLining(this Duct current, Element refer)
        {
            DuctUtil.CopyDuctLining(current, refer);
        }

        /// <summary>
        /// The fitting is passed first and refer second, matching the argument order of the Duct
        /// overload.
        /// </summary>
        public static void CopyLining(this FamilyInstance fitting, Element refer)
        {
            DuctUtil.CopyDuctLining(fitting, refer);
        }
        

        /// <summary>
        /// Marked Obsolete, so every call site gets a compiler warning. The value comes from the
        /// routing preference manager of the duct's type, not from the duct itself.
        /// </summary>
        [Obsolete]
        public static PreferredJunctionType GetPreferredJunctionType(this Duct duct)
        {
            var type = duct.DuctType;
            var mgr = type.RoutingPreferenceManager;
            return mgr.PreferredJunctionType;
        }

        /// <summary>
        /// These three getters read the Tee, Tap and Elbow family symbols assigned on the duct's
        /// DuctType, so every duct of the same type returns the same symbol.
        /// </summary>
        public static FamilySymbol GetDefaultTee(this Duct duct)
        {
            return duct.DuctType.Tee;
        }

        public static FamilySymbol GetDefaultTap(this Duct duct)
        {
            return duct.DuctType.Tap;
        }

        public static FamilySymbol GetDefaultElbow(this Duct duct)
        {
            return duct.DuctType.Elbow;
        }
    }
}
