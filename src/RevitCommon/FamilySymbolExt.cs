/*
 * Answers two questions about a family type. It finds whether the type's tee angle can be set by
 * placing a throwaway instance, and it finds which MEP part type its family has.
 */
using Autodesk.Revit.DB;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class FamilySymbolExt
    {
        #region 属性

        /// <summary> 判断族类型是否具有用于设定管件角度的参数。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool CanSetTeeAngle(this FamilySymbol symbol)
        {
            symbol.AssertNotNullAndValid(nameof(symbol));

            var document = symbol.Document;
            // A SubTransaction needs an open Transaction on the document. The finally block always
            // rolls back, so the instance placed at the origin never stays in the model. The
            // result is read before the rollback.
            using (var transaction = new SubTransaction(document))
            {
                transaction.Start();

                try
                {
                    var famInstance = document.Create.NewFamilyInstance(XYZ.Zero, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                    return famInstance.GetTeeBranchConnector().CanSetAngle();
                }
                finally
                {
                    transaction.RollBack();
                }
            }
        }

        #endregion 属性

        #region 族类型系统分类类型属性

        /// <summary> 获取指定族类型的 Revit 机电构件的类型。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PartType GetMepPartType(this FamilySymbol symbol)
        {
            // A symbol without a family reports Undefined instead of throwing.
            if (null == symbol.Family)
            {
                return PartType.Undefined;
            }

            return symbol.Family.GetMepPartType();
        }

        #endregion 族类型系统分类类型属性
    }
}
