/*
 * Holds static, settable settings shared by the connection classes. The defaults are a 100 mm
 * short length converted to feet, CommitInvalid off, and a 0.1 degree angle tolerance.
 */
using Autodesk.Revit.DB;
using RevitCommon;

namespace MepConnection
{
    /// <summary>
    /// 管件连接的全局配置
    /// </summary>
    public static class MepConnectionConfig
    {
        static MepConnectionConfig()
        {
            TwoElbowShortLength = DoubleExtensions.UnitMmToFt(100d);
            CommitInvalid = false;
            AngleTolerance = 0.1.DegToRad();
        }

        /// <summary>
        /// ElbowTwo reads this flag to pick two elbows over one for obtuse angles.
        /// </summary>
        public static bool IfDouble45Elbow { get; set; } = false;

        public static double TwoElbowShortLength { get; set; }

        public static bool CommitInvalid { get; set; }

        public static double AngleTolerance { get; set; }
    }
}
