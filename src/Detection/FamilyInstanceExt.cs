/*
 * Extension helpers on Revit family instances. One tests whether an instance carries the opening
 * schema, and the others turn an instance to the orientation in an OpeningData. RotateOpening
 * works from the instance's own transform and a rotation transform supplied by the data. The
 * obsolete OldRotateOpening reaches the target through up to three RotateElement calls about lines
 * through the data position, re-reading FacingOrientation between them.
 */
using Autodesk.Revit.DB;
using RevitCommon;
using System;
using Common;
namespace Detection
{
    public static class FamilyInstanceExt
    {
        public static bool IsOpening(this FamilyInstance instance)
        {
            // Detection uses stored schema data, not family or category. An instance counts only
            // if it holds the schema whose GUID OpeningSchemaGuid gives.
            return instance.ExistsSchemaGuid(AppContext.SchemaFactory.OpeningSchemaGuid);
        }

        /// <summary>
        /// 旋转预埋件实例
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="openingData"></param>
        [Obsolete("已使用新的方法实现。")]
        public static void OldRotateOpening(this FamilyInstance instance,
             OpeningData openingData)
        {
            var vPosition = openingData.Position;
            var vVector = openingData.Direction;
            XYZ vAxis = null;
            var vRadian = 0.0;
            Line vLine = null;
            //返回基于此实例的框架局部坐标的朝向。
            var vFamilyInstanceFacingOrientation = instance.FacingOrientation;

            //判断是否平行
            if (vFamilyInstanceFacingOrientation.IsParallelTo(vVector))
            {
                // A facing parallel to and matching the target needs no change. An opposite facing
                // is flipped by a half turn (π) about the GetSectionBasisZ axis through the
                // position.
                if (vFamilyInstanceFacingOrientation.IsSameDirectionAs(vVector))
                {
                    return;
                }
                vAxis = vFamilyInstanceFacingOrientation.GetSectionBasisZ();
                vRadian = Math.PI;
                vLine = Line.CreateUnbound(vPosition, vAxis);
                ElementTransformUtils.RotateElement(instance.Document, instance.Id, vLine, vRadian);
                return;
            }
            //构建直线
            vLine = Line.CreateUnbound(vPosition, XYZ.BasisZ);
            //计算绕Z轴旋转的轴角
            var vFacingOrientationNull = vFamilyInstanceFacingOrientation.AngleOnPlaneTo
                (
                vVector.IsVertical() ? XYZ.BasisY : vVector, XYZ.BasisZ);
            ElementTransformUtils.RotateElement(instance.Document, instance.Id,
                   vLine, vFacingOrientationNull);

            //判断是否方向相同
            vFamilyInstanceFacingOrientation = instance.FacingOrientation;
            if (vFamilyInstanceFacingOrientation.IsSameDirectionAs(vVector))
            {
                return;
            }

            // Tilt: rotate about the unit axis perpendicular to both facing and target, by the
            // angle between them measured around that axis.
            vAxis = vFamilyInstanceFacingOrientation.CrossProduct(vVector).Normalize();
            vLine = Line.CreateUnbound(vPosition, vAxis);
            vRadian = vFamilyInstanceFacingOrientation.AngleOnPlaneTo(vVector, vAxis);
            ElementTransformUtils.RotateElement(instance.Document, instance.Id, vLine, vRadian);

            //处理平面的角度问题
            vFamilyInstanceFacingOrientation = instance.FacingOrientation;
            vLine = Line.CreateUnbound(vPosition, vFamilyInstanceFacingOrientation);
            // Roll: spin about the now-correct facing axis by the angle from BasisZ to
            // TopDirection on the plane normal to the facing.
            vRadian = XYZ.BasisZ.AngleOnPlaneTo(openingData.TopDirection, vFamilyInstanceFacingOrientation);
            ElementTransformUtils.RotateElement(instance.Document, instance.Id, vLine, vRadian);
        }

        /// <summary>
        /// 旋转预埋件实例
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="openingData"></param>
        public static void RotateOpening(this FamilyInstance instance,
            OpeningData openingData)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(instance, nameof(instance));
            Common.ArgumentHelperExtensions.AssertNotNull(openingData, nameof(openingData));
            var localTsfm = instance.GetTransform();
            //将坐标系的Origin变换为0，只保留BasisX和BasisZ（2D下其实变成了保留BasisX和BasisY）
            //如果Origin不为0，那么坐标系变换后Origin仍然于变换前的Origin坐标相同，也即会保持不变。
            localTsfm.Origin = XYZ.Zero;
            // With a zero origin the inverse is a pure rotation. As a result, finalTsfm only
            // reorients the instance and does not shift it by its own location. If dataTsfm equals
            // this zero-origin transform, the product is the identity.
            var localInvTsfm = localTsfm.Inverse;

            var dataTsfm = openingData.GetRotateTransform();
            // The inverse of the current orientation is applied first, then the data rotation.
            var finalTsfm = dataTsfm.Multiply(localInvTsfm);

            instance.ApplyTransform(finalTsfm);

        }
    }
}
