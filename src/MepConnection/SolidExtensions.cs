/*
 * Null-tolerant Boolean helpers for Revit solids. Each method first checks its inputs with IsValid
 * and, when a check fails, returns null or the valid operand instead of calling
 * BooleanOperationsUtils. Intersection and union also catch any exception from the Boolean
 * operation, report it through Diagnostic and return null. Callers of all three methods must
 * therefore handle a null result.
 */
namespace MepConnection 
{
    using System;
    using Autodesk.Revit.DB;
    using Common;
    using RevitCommon;
    
    public static class SolidExtensions
    {
        /// <summary>
        /// parameter is allow null
        /// this func consiter with basic extension, not utility
        /// </summary>
        /// <param name="main"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        internal static Solid IntersectAllowNull(this Solid main, Solid other)
        {
            bool vMainOk = main.IsValid();
            bool vOtherOk = other.IsValid();
            
            // Intersection needs both solids to be valid. If either one is not, the result is
            // null, because intersecting with nothing yields no solid.
            if(vMainOk && vOtherOk)
            {
                try
                {
                    return BooleanOperationsUtils.ExecuteBooleanOperation(main, other,
                        BooleanOperationsType.Intersect);
                }
                catch (Exception ex)
                {
                    ex.Diagnostic();
                    return null;
                }
            }
            return null;
        }
        
        internal static Solid UnionAllowNull(this Solid main, Solid other)
        {
            bool vMainOk = main.IsValid();
            bool vOtherOk = other.IsValid();
            
            if(vMainOk && vOtherOk)
            {
                try
                {
                    return BooleanOperationsUtils.ExecuteBooleanOperation(main, 
                        other, BooleanOperationsType.Union);
                }   
                catch (Exception ex)
                {
                    ex.Diagnostic();
                    return null;
                }
            }
            else if(vMainOk && !vOtherOk)
            {
                return main;
            }
            else if(!vMainOk && vOtherOk)
            {
                return other;
            }
            else
            {
                return null;
            }
        }
        
        /// <summary>
        /// 获取solid根据平面切割的solid碰撞
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="cutPlane"></param>
        /// <returns>return null if solid is invalid</returns>
        internal static Solid CutByAllowNull(this Solid solid, Plane cutPlane)
        {
            // An invalid solid returns null before the plane is checked, so a null plane throws
            // only when the solid is valid.
            if(!solid.IsValid())
            {
                return null;
            }
            
            cutPlane.AssertNotNull(nameof(cutPlane));
            
            return BooleanOperationsUtils.CutWithHalfSpace(solid, cutPlane);
        }
    }
}
