/*
 * Reads, removes and copies the insulation and lining attached to a flexible duct, and reads the
 * preferred junction type from the duct type. Every helper starts from the ids that
 * InsulationLiningBase reports as hosted by the duct. The Create…Refer methods combine the others:
 * they read the source duct's first layer, clear the target's layers, then create a matching one.
 * Deleting and creating elements needs an open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Collections;

namespace RevitCommon
{
    public static class FlexDuctExt
    {
        #region 隔热层

        /// <summary> 判断柔性风管是否具有保温层。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasInsulation(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetInsulationIds(duct.Document, duct.Id);
            // True as soon as the duct hosts at least one insulation id.
            return !ids.IsEmpty();
        }

        /// <summary> 获取风管保温层。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IEnumerable<DuctInsulation> GetInsulations(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetInsulationIds(duct.Document, duct.Id);
            // The projection is lazy and casts with as. Each element is fetched only when
            // enumerated, and an element that is not a DuctInsulation yields a null entry.
            return ids.Select(a => duct.Document.GetElement(a) as DuctInsulation);
        }

        /// <summary> 获取风管保温层。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DuctInsulation GetDuctInsulation(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetInsulationIds(duct.Document, duct.Id);
            var insulationId = ids.FirstOrDefault();
            // Only the first id is used. No id, or an invalid one, returns null without looking up
            // an element.
            if (null == insulationId || !insulationId.IsValid())
            {
                return null;
            }
            return duct.Document.GetElement(insulationId) as DuctInsulation;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void RemoveInsulation(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetInsulationIds(duct.Document, duct.Id);
            // Every hosted insulation id is passed to a single Delete call.
            duct.Document.Delete(ids);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DuctInsulation CreateInsulationRefer(this FlexDuct duct, FlexDuct other)
        {
            // The source's type and thickness are captured before the target's insulation is
            // removed. For example, if other has 0.0833 ft insulation, duct ends with one
            // insulation of that type and thickness. If other has none, duct's insulation is
            // deleted and null is returned.
            var insulation = other.GetDuctInsulation();
            var insulationTypeId = insulation?.GetTypeId();
            var insulationThickness = insulation?.Thickness ?? 0;
            if (duct.HasInsulation())
            {
                duct.RemoveInsulation();
            }
            if (null != insulation)
            {
                return DuctInsulation.Create(duct.Document, duct.Id, insulationTypeId, insulationThickness);
            }
            return null;
        }

        #endregion 隔热层

        #region 内衬

        /// <summary> 获取风管内衬 。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasLining(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetLiningIds(duct.Document, duct.Id);
            return !ids.IsEmpty();
        }

        /// <summary> 获取风管内衬 。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IEnumerable<DuctLining> GetLinings(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetLiningIds(duct.Document, duct.Id);
            return ids.Select(a => duct.Document.GetElement(a) as DuctLining);
        }

        /// <summary> 获取风管内衬 。 </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DuctLining GetLining(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetLiningIds(duct.Document, duct.Id);
            var liningId = ids.FirstOrDefault();
            // Returns null when the duct hosts no lining. Otherwise it returns the first lining
            // id's element, cast with as.
            if (liningId == null)
            {
                return null;
            }
            return duct.Document.GetElement(liningId) as DuctLining;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void RemoveLining(this FlexDuct duct)
        {
            var ids = InsulationLiningBase.GetLiningIds(duct.Document, duct.Id);
            duct.Document.Delete(ids);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DuctLining CreateLiningRefer(this FlexDuct duct, FlexDuct other)
        {
            // Mirrors CreateInsulationRefer. The lining type and thickness are read from other
            // before the duct's linings are deleted, and a new lining is created only when other
            // had one.
            var temp = other.GetLining();
            var liningTypeId = temp?.GetTypeId();
            var liningThickness = temp?.Thickness ?? 0;
            if (duct.HasLining())
            {
                duct.RemoveLining();
            }
            if (null != temp)
            {
                return DuctLining.Create(duct.Document, duct.Id, liningTypeId, liningThickness);
            }
            return null;
        }

        #endregion 内衬

        #region PreferredJunctionType

        /// <summary> 首选连接类型。 </summary>
        [System.Obsolete, MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static PreferredJunctionType GetPreferredJunctionType(this FlexDuct duct)
        {
            // The value comes from the duct type's routing preference manager, so every duct of
            // the same type returns the same junction type.
            var flexDuctType = duct.FlexDuctType; // 柔性风管类型
            var rpm = flexDuctType.RoutingPreferenceManager;
            return rpm.PreferredJunctionType;
        }

        #endregion PreferredJunctionType
    }
}
