/*
 * Reads and writes cable tray dimensions. The getters return the element's Width and Height
 * properties, while the setters write the built-in width or height parameter inside a
 * SubTransaction on the element's document and report success as a bool instead of throwing. The
 * setters need a transaction already open on that document, as Revit requires for any
 * SubTransaction.
 */
using System;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

using Common;



namespace RevitCommon
{
    /// <summary>
    /// 电缆桥架实用方法。
    /// </summary>
    public static class CableTrayUtil
    {
        /// <summary>
        /// 获取电缆桥架的宽度。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static double GetWidth(CableTray elem)
        {
            return elem.Width;
        }

        /// <summary>
        /// 获取电缆桥架的高度。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static double GetHeight(CableTray elem)
        {
            return elem.Height;
        }

        /// <summary>
        /// 设置电缆桥架的宽度。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetWidth(CableTray elem, double d)
        {
            // The value is checked before anything changes, so a value that GreaterThan does not
            // accept as above zero, such as 0 or a negative, throws rather than returning false.
            if (!d.GreaterThan(0))
            {
                throw new ArgumentOutOfRangeException("d");
            }

            using (var trans = new SubTransaction(elem.Document))
            {
                try
                {
                    // d is passed straight to Parameter.Set, so it must be in Revit's internal
                    // length units.
                    var param = elem.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM);
                    trans.Start();
                    param.Set(d);
                    trans.Commit();
                    return true;

                }
                catch (Exception)
                {
                    // Any exception, including one from a missing parameter or a rejected value,
                    // rolls back the sub-transaction and becomes a false result, so the cause does
                    // not reach the caller.
                    trans.RollBack();
                    return false;
                }
            }

        }

        /// <summary>
        /// 设置电缆桥架的高度。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetHeight(CableTray elem, double d)
        {
            if (!d.GreaterThan(0))
            {
                throw new ArgumentOutOfRangeException("d");
            }

            using (var trans = new SubTransaction(elem.Document))
            {
                try
                {
                    // Same flow as SetWidth, but it writes the height parameter instead.
                    var param = elem.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM);
                    trans.Start();
                    param.Set(d);
                    trans.Commit();
                    return true;

                }
                catch (Exception)
                {
                    trans.RollBack();
                    return false;
                }
            }
        }
    }
}
