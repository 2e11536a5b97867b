/*
 * Tells whether a family parameter is shared. It calls the non-public getParameter method through
 * reflection and reads IsShared on the Parameter that comes back.
 */
using Autodesk.Revit.DB;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class FamilyParameterExt
    {
        #region 属性

        /// <summary> 检查是否为共享族参数。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsShared(this FamilyParameter familyParameter)
        {
            var type = familyParameter.GetType();
            var method = type.GetMethod("getParameter", BindingFlags.Instance | BindingFlags.NonPublic);
            // If the runtime type has no such instance method, an InvalidOperationException is
            // thrown instead of invoking anything.
            if (null == method)
            {
                throw new System.InvalidOperationException("没有找到 getParameter 方法。");
            }

            var result = method.Invoke(familyParameter, new object[] { }) as Parameter;
            return result.IsShared;
        }

        #endregion 属性
    }
}
