/*
 * Reads a family's MEP part type from its FAMILY_CONTENT_PART_TYPE parameter.
 */
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// 提供有关Family的属性的扩展操作
    /// </summary>
    public static class FamilyExt
    {
        /// <summary>
        /// 判断族实例的部件类型，需要提前激活目标族类型
        /// </summary>
        /// <param name="family">族实例</param>
        /// <returns>族实例的部件类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PartType GetMepPartType(this Family family)
        {
            family.AssertValidElement(nameof(family));
            using (Parameter typ = family.get_Parameter(BuiltInParameter.FAMILY_CONTENT_PART_TYPE))
            {
                // If the family lacks that parameter, -1 is cast to PartType, so callers get that
                // value instead of an exception; the using block disposes the Parameter after
                // reading.
                return (PartType)(typ != null ? typ.AsInteger() : -1);
            }
        }
    }
}
