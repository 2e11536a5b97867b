/*
 * Resolves the cross-section and direction of an MEPCurve held in an ElemWrap, and expresses both
 * in the current document's coordinates when the element comes from a linked model. GetSectionSize
 * and GetSectionSizeForOpening differ only in the flag they pass to GetSectionSizeCore.
 * GetSectionSizeCore builds the section through GetSection and then lets the section measure
 * itself against the two vectors. GetSection and GetSelfDirection each check the element type and
 * apply the link transform on their own.
 */
using System;

using Autodesk.Revit.DB;

using Common;

namespace RevitCommon {
    public static class ElemWrapUtils {
        /// <summary>
        /// 获取构件的区域对象。<para/>
        /// 如果构件是链接，则区域对象已变换到当前文档的坐标系。
        /// </summary>
        /// <param name="elemWrap"></param>
        /// <param name="sizeType"></param>
        /// <param name="isForOpening"></param>
        /// <returns></returns>
        public static ISection GetSection(ElemWrap elemWrap, SizeType sizeType, bool isForOpening) {
            elemWrap.AssertNotNull(nameof(elemWrap));
            // The pattern match rejects every element that is not an MEPCurve with an
            // ArgumentException, so later steps can rely on the curve-specific extension methods.
            if(!(elemWrap.Elem is MEPCurve mEPCurve)) 
                throw new ArgumentException("构件类型不正确，必须是 MEPCurve 派生类型。");

            // The flag only picks which curve extension builds the section; both receive the same
            // sizeType, so the choice of nominal, outside, inside or insulated size is made there.
            var section = isForOpening
                ? mEPCurve.GetSectionForOpening(sizeType)
                : mEPCurve.GetSection(sizeType);

            // A linked element's geometry is in the link's own coordinates, so it is mapped
            // through the link instance's Transform. Without this, sections of linked elements
            // would be placed or rotated wrongly against host elements.
            if(elemWrap.IsLinked) {
                section = SectionUtils.CreateTransformed(section, elemWrap.LinkInstanceWrap.Transform);
            }

            return section;
        }
        /// <summary>
        /// 获取构件可以提供给一组矢量的的各种尺寸。<para/>
        /// 包括沿主矢量两侧、沿切矢量两侧和反切矢量的尺寸。<para/>
        /// 给定的主矢量默认是长度矢量，切矢量默认是宽度矢量。
        /// </summary>
        /// <param name="elemWrap"></param>
        /// <param name="vector1">一个主矢量，但不要求方向一致</param>
        /// <param name="vector2">一个切矢量，但不要求垂直主矢量，因为会反切矢量，求得最小二面角</param>
        /// <param name="sizeType"></param>
        /// <param name="isForOpening"></param>
        /// <returns>从小到大的尺寸</returns>
        private static Tuple<double, double, double, double, double> GetSectionSizeCore(ElemWrap elemWrap, XYZ vector1, XYZ vector2, SizeType sizeType, bool isForOpening) {
            elemWrap.AssertNotNull(nameof(elemWrap));
            vector1.AssertNotNull(nameof(vector1));
            vector2.AssertNotNull(nameof(vector2));
            var section = GetSection(elemWrap, sizeType, isForOpening);
            // The vectors are passed on unchanged while the section may already be transformed, so
            // callers must give vectors in current-document coordinates.
            return section.GetSectionSizeOn(vector1, vector2);
        }

        /// <summary>
        /// 获取构件可以提供给一组矢量的的各种的尺寸。<para/>
        /// 包括沿主矢量两侧、沿切矢量两侧和反切矢量的尺寸。<para/>
        /// 给定的主矢量默认是长度矢量，切矢量默认是宽度矢量。
        /// </summary>
        /// <param name="elemWrap"></param>
        /// <param name="vector1">一个主矢量，但不要求方向一致</param>
        /// <param name="vector2">一个切矢量，但不要求垂直主矢量，因为会反切矢量，求得最小二面角</param>
        /// <param name="sizeType"></param>
        /// <returns>从小到大的尺寸</returns>
        public static Tuple<double, double, double, double, double> GetSectionSize(
            ElemWrap elemWrap, XYZ vector1, XYZ vector2, SizeType sizeType) {
            return GetSectionSizeCore(elemWrap, vector1, vector2, sizeType, false);
        }
        /// <summary>
        /// 获取构件可以提供给一组矢量的的各种尺寸，<para/>
        /// 如果构件是相关墙，则给出的尺寸更大以包含构件而直接用于墙开洞。
        /// </summary>
        /// <param name="elemWrap"></param>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <param name="sizeType"></param>
        /// <returns></returns>
        public static Tuple<double, double, double, double, double> GetSectionSizeForOpening(
            ElemWrap elemWrap, XYZ vector1, XYZ vector2, SizeType sizeType) {
            // The only difference from GetSectionSize is the true flag, which routes through the
            // curve's opening-specific section.
            return GetSectionSizeCore(elemWrap, vector1, vector2, sizeType, true);
        }
        /// <summary>
        /// 这个函数用于获取管件的方向。<para/>
        /// 如果管件是链接，则方向矢量已变换到当前文档的坐标系。
        /// </summary>
        /// <param name="elemWrap"></param>
        /// <param name="orient"></param>
        /// <returns></returns>
        public static XYZ GetSelfDirection(ElemWrap elemWrap, RevitOrient orient) {
            elemWrap.AssertNotNull(nameof(elemWrap));
            if(!(elemWrap.Elem is MEPCurve mEPCurve))
                throw new ArgumentException("构件类型不正确，必须是 MEPCurve 派生类型。");

            var vec = mEPCurve.GetSelfDirection(orient);

            if(elemWrap.IsLinked) {
                // OfVector applies only the rotation part of the link transform and ignores its
                // translation, which is right for a direction; a point-style transform would shift
                // the vector.
                vec = elemWrap.LinkInstanceWrap.Transform.OfVector(vec);
            }

            return vec;
        } 
    }

}
