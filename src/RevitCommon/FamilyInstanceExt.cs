/*
 * Extension helpers on Revit family instances, mostly MEP fittings. They read, remove and recreate
 * duct or pipe insulation and duct lining on a fitting by copying the type and thickness from a
 * reference duct or pipe. They also classify fittings by category or part type, and find
 * connectors. The insulation and lining helpers cast the category id to a BuiltInCategory and
 * return false or null for other categories instead of throwing. Each Create...Refer method calls
 * Has..., then Remove..., which itself calls Get..., so it deletes the fitting's existing layer
 * before creating the new one and changes the document. Connector lookups go to ConnectorUtil, and
 * the part type is read from the family symbol.
 */
namespace RevitCommon
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Mechanical;
    using Autodesk.Revit.DB.Plumbing;

    using Common;

    /// <summary>
    /// 族实例扩展。
    /// </summary>
    public static class FamilyInstanceExt
    {
        #region 保温层

        /// <summary>
        /// 是否具有风管或管道保温。
        /// </summary>
        /// <returns>是否具有保温。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasInsulation(this FamilyInstance instance)
        {
            // The category id's integer value is cast straight to BuiltInCategory, so the instance
            // must have a category. Ducts, pipes and any other non-fitting elements fall through
            // to false.
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            if (builtIn != BuiltInCategory.OST_DuctFitting &&
                builtIn != BuiltInCategory.OST_PipeFitting)
            {
                return false;
            }

            // Presence is judged from the fitting's insulation type parameter rather than by
            // looking up hosted insulation elements. A missing parameter counts as no insulation,
            // and HasValue is true only when the parameter holds a value.
            var para = instance.get_Parameter(BuiltInParameter.RBS_REFERENCE_INSULATION_TYPE);

            if (para == null)
            {
                return false;
            }

            return para.HasValue;
        }

        /// <summary>
        /// 获取全部保温层。
        /// </summary>
        /// <returns>保温层。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<InsulationLiningBase> GetInsulations(this FamilyInstance instance)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            if (builtIn != BuiltInCategory.OST_DuctFitting &&
                builtIn != BuiltInCategory.OST_PipeFitting)
            {
                // Returns null, not an empty sequence, for non-fittings, so callers must check for
                // null before enumerating.
                return null;
            }

            var ids = InsulationLiningBase.GetInsulationIds(instance.Document, instance.Id);

            // The projection is lazy: each element is fetched only when the sequence is
            // enumerated. An element that is not an InsulationLiningBase appears as null in the
            // result.
            return ids.Select(
                x => instance.Document.GetElement(x) as InsulationLiningBase);
        }

        /// <summary>
        /// 获取保温层。
        /// </summary>
        /// <returns>保温层。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InsulationLiningBase GetInsulation(this FamilyInstance instance)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;
            if (builtIn != BuiltInCategory.OST_DuctFitting &&
                builtIn != BuiltInCategory.OST_PipeFitting)
            {
                return null;
            }

            var ids = InsulationLiningBase.GetInsulationIds(instance.Document, instance.Id);
            // Only the first hosted insulation is used. With no insulation, FirstOrDefault returns
            // the default id, and IsInvalid must catch that case before GetElement is reached.
            var id = ids.FirstOrDefault();

            if (id.IsInvalid())
            {
                return null;
            }

            return instance.Document.GetElement(id) as InsulationLiningBase;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveInsulation(this FamilyInstance instance)
        {
            // Deletes at most one insulation element, the one GetInsulation finds. It returns
            // silently for non-fittings and for fittings without insulation.
            var ins = instance.GetInsulation();
            if (ins == null)
            {
                return;
            }

            // Document.Delete modifies the model, so the caller must have an open transaction.
            instance.Document.Delete(ins.Id);
        }

        /// <summary>
        /// Replaces this fitting's insulation with one of the same type and thickness as the
        /// reference segment. Example: a duct fitting given a Duct whose insulation has type T and
        /// thickness 0.1 loses its old insulation and gets a new DuctInsulation of type T and
        /// thickness 0.1. It returns null for categories other than duct or pipe fittings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InsulationLiningBase CreateInsulationRefer(
            this FamilyInstance instance,
            MEPCurve other)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            InsulationLiningBase ins = null;

            if (builtIn == BuiltInCategory.OST_DuctFitting)
            {
                var ductOther = other as Duct;
                if (ductOther == null)
                {
                    // The reference must match the fitting: a duct fitting needs a Duct. A null
                    // reference also lands here, because the cast yields null.
                    throw new ArgumentException("配件与参照管段类型不符。");
                }

                // Reads the reference duct's insulation, which may be null when the duct has none;
                // that case is handled below.
                ins = Mep.DuctExt.GetDuctInsulation(ductOther);
            }
            else if (builtIn == BuiltInCategory.OST_PipeFitting)
            {
                var pipeOther = other as Pipe;
                if (pipeOther == null)
                {
                    // A pipe fitting needs a Pipe as reference; a duct or null reference throws.
                    throw new ArgumentException("配件与参照管段类型不符。");
                }

                ins = pipeOther.GetPipeInsulation();
            }
            else
            {
                return null;
            }

            // Removal runs before the null check below, so a reference without insulation still
            // strips the fitting's existing insulation and the method returns null.
            if (instance.HasInsulation())
            {
                instance.RemoveInsulation();
            }

            if (ins == null)
            {
                return null;
            }

            // Only duct or pipe fittings reach this point, because other categories returned
            // earlier, so the else branch always handles a pipe fitting.
            if (builtIn == BuiltInCategory.OST_DuctFitting)
            {
                // The thickness is passed on unchanged from the reference, in the same internal
                // units.
                return DuctInsulation.Create(
                    instance.Document,
                    instance.Id,
                    ins.GetTypeId(),
                    ins.Thickness);
            }
            else
            {
                return PipeInsulation.Create(
                    instance.Document,
                    instance.Id,
                    ins.GetTypeId(),
                    ins.Thickness);
            }
        }

        #endregion

        #region 内衬层

        /// <summary>
        /// 是否具有风管内衬。
        /// </summary>
        /// <returns>是否具有内衬。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasLining(this FamilyInstance instance)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            // Only duct fittings can carry lining, so pipe fittings and every other category
            // report false.
            if (builtIn != BuiltInCategory.OST_DuctFitting)
            {
                return false;
            }

            var ids = InsulationLiningBase.GetLiningIds(instance.Document, instance.Id);

            // True when at least one lining element is hosted by the fitting.
            return ids.Any();
        }

        /// <summary>
        /// 获取全部内衬层。
        /// </summary>
        /// <returns>内衬层。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<DuctLining> GetLinings(this FamilyInstance instance)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            if (builtIn != BuiltInCategory.OST_DuctFitting)
            {
                // Returns null, not an empty sequence, for anything but a duct fitting.
                return null;
            }

            var ids = InsulationLiningBase.GetLiningIds(instance.Document, instance.Id);

            return ids.Select(
                x => instance.Document.GetElement(x) as DuctLining);
        }

        /// <summary>
        /// 获取风管内衬层。
        /// </summary>
        /// <returns>内衬层。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DuctLining GetLining(this FamilyInstance instance)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            if (builtIn != BuiltInCategory.OST_DuctFitting)
            {
                return null;
            }

            var ids = InsulationLiningBase.GetLiningIds(instance.Document, instance.Id);
            // Same pattern as GetInsulation: the first lining id only, with the empty case
            // rejected by IsInvalid.
            var id = ids.FirstOrDefault();

            if (id.IsInvalid())
            {
                return null;
            }

            return instance.Document.GetElement(id) as DuctLining;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveLining(this FamilyInstance instance)
        {
            // Unlike RemoveInsulation, a null instance is rejected explicitly here before any
            // member access.
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var ins = instance.GetLining();
            if (ins == null)
            {
                return;
            }

            // Deletes only the first lining found, inside the caller's transaction.
            instance.Document.Delete(ins.Id);
        }

        /// <summary>
        /// Lining counterpart of CreateInsulationRefer, limited to duct fittings. A pipe fitting or
        /// any other category returns null without touching the model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DuctLining CreateLiningRefer(
            this FamilyInstance instance,
            MEPCurve other)
        {
            var builtIn = (BuiltInCategory)instance.Category.Id.IntegerValue;

            DuctLining ins = null;

            if (builtIn == BuiltInCategory.OST_DuctFitting)
            {
                var ductOther = other as Duct;
                if (ductOther == null)
                {
                    throw new ArgumentException("配件与参照管段类型不符。");
                }

                // Takes the reference duct's lining, which may be null.
                ins = Mep.DuctExt.GetLining(ductOther);
            }
            else
            {
                return null;
            }

            // As with insulation, the existing lining is removed before the null check, so a
            // reference without lining leaves the fitting unlined and returns null.
            if (instance.HasLining())
            {
                instance.RemoveLining();
            }

            if (ins == null)
            {
                return null;
            }

            // The new lining takes the reference lining's type id and thickness.
            return DuctLining.Create(
                instance.Document,
                instance.Id,
                ins.GetTypeId(),
                ins.Thickness);
        }

        #endregion

        /// <summary>
        /// 指示指定的实例是否为风管配件。
        /// </summary>
        /// <param name="instance">待测试的族实例。</param>
        /// <returns>如果为风管配件，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDuctFittin(this FamilyInstance instance)
        {
            instance.AssertNotNull(nameof(instance));
            // These category tests go through GetBuiltInCategory, not the direct cast the
            // insulation helpers use.
            return instance.GetBuiltInCategory() == BuiltInCategory.OST_DuctFitting;
        }

        /// <summary>
        /// 指示指定的实例是否为管道配件。
        /// </summary>
        /// <param name="instance">待测试的族实例。</param>
        /// <returns>如果为管道配件，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsPipeFitting(this FamilyInstance instance)
        {
            instance.AssertNotNull(nameof(instance));
            return instance.GetBuiltInCategory() == BuiltInCategory.OST_PipeFitting;
        }

        /// <summary>
        /// 指示指定的实例是否为桥架配件。
        /// </summary>
        /// <param name="instance">待测试的族实例。</param>
        /// <returns>如果为桥架配件，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsCableTrayFitting(this FamilyInstance instance)
        {
            instance.AssertNotNull(nameof(instance));
            return instance.GetBuiltInCategory() == BuiltInCategory.OST_CableTrayFitting;
        }

        /// <summary>
        /// 指示指定的实例是否为线管配件。
        /// </summary>
        /// <param name="instance">待测试的族实例。</param>
        /// <returns>如果为线管配件，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsConduitFitting(this FamilyInstance instance)
        {
            instance.AssertNotNull(nameof(instance));
            return instance.GetBuiltInCategory() == BuiltInCategory.OST_ConduitFitting;
        }

        /// <summary>
        /// Collects the fittings attached directly to this one's connected end connectors whose
        /// part type is Transition or one of two further raw part-type values. Connected elements
        /// that are not family instances, such as plain ducts or pipes, are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Element> GetFittingTransitions(this FamilyInstance fi)
        {
            var ret = new List<Element>();

            // 与过渡件直接相连的必定是主连接件。
            var conns = fi.GetConnectors(ConnectorType.End).Where(x => x.IsConnected);
            foreach (var conn in conns)
            {
                // Only the first connector joined to each end is examined. When there is none, the
                // null-conditional yields null, which fails the type test below.
                var p = conn.GetConnectedConnectors().FirstOrDefault()?.Owner;
                if (p is FamilyInstance)
                {
                    var part = conn.GetConnectedConnectors().FirstOrDefault()?.Owner as FamilyInstance;
                    var pt = part.GetMepPartType();
                    switch (pt)
                    {
                        case PartType.Transition:
                        case (PartType)39:
                        case (PartType)47:
                            // The owner is looked up again from the same first connected
                            // connector, so it is the same element that passed the part-type test.
                            ret.Add(conn.GetConnectedConnectors().FirstOrDefault()?.Owner);
                            break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 指示指定的实例是否为三通。
        /// </summary>
        /// <param name="fi">待测试的族实例。</param>
        /// <returns>如果为三通，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepTee(FamilyInstance fi)
        {
            // Matches PartType.Tee plus four further raw enum values; any other part type gives
            // false.
            var pt = fi.GetMepPartType();
            switch (pt)
            {
                case PartType.Tee:
                case (PartType)25:
                case (PartType)30:
                case (PartType)38:
                case (PartType)46:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 指示指定的实例是否为弯头。
        /// </summary>
        /// <param name="fi">待测试的族实例。</param>
        /// <returns>如果为弯头，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepElbow(FamilyInstance fi)
        {
            // Matches PartType.Elbow plus five further raw enum values.
            var pt = fi.GetMepPartType();
            switch (pt)
            {
                case PartType.Elbow:
                case (PartType)34:
                case (PartType)35:
                case (PartType)36:
                case (PartType)43:
                case (PartType)44:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 指示指定的实例是否为支管。
        /// </summary>
        /// <param name="fi">待测试的族实例。</param>
        /// <returns>如果为支管，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepTap(FamilyInstance fi)
        {
            var pt = fi.GetMepPartType();
            // Only the two tap kinds count, adjustable and perpendicular.
            return pt == PartType.TapAdjustable || pt == PartType.TapPerpendicular;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsTap2(this FamilyInstance instance)
        {
            // Reads PART_TYPE directly from the family rather than through GetMepPartType, so the
            // family must have that parameter. The using block disposes the Parameter object once
            // it has been read.
            using (var para = instance.Symbol.Family.get_Parameter(BuiltInParameter.PART_TYPE))
            {
                var value = para.AsInteger();
                return value == (int)PartType.TapPerpendicular || value == (int)PartType.TapAdjustable;
            }
        }

        /// <summary>
        /// 指示指定的实例是否为四通。
        /// </summary>
        /// <param name="fi">待测试的族实例。</param>
        /// <returns>如果为四通，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsMepCross(FamilyInstance fi)
        {
            // Matches PartType.Cross plus four further raw enum values.
            var pt = fi.GetMepPartType();
            switch (pt)
            {
                case PartType.Cross:
                case (PartType)26:
                case (PartType)31:
                case (PartType)37:
                case (PartType)45:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 指示指定的实例是否可调节支管。
        /// </summary>
        /// <param name="fi">待测试的族实例。</param>
        /// <returns>如果为可调节支管，则返回 <c>true</c>，否则为 <c>false</c>。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsAdjustableTap(this FamilyInstance fi)
        {
            return fi.GetMepPartType() == PartType.TapAdjustable;
        }

        /// <summary>
        /// 获取三通支管上的连接件。
        /// </summary>
        /// <param name="fi">三通管件。</param>
        /// <returns>可能的连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetTeeBranchConnector(FamilyInstance fi)
        {
            fi.AssertValidElement(nameof(fi));

            // Non-tees return null without examining connectors.
            if (fi.IsMepTee())
            {
                //// 获取主连接件。
                var primary = fi.GetPrimaryConnector();

                var others = new List<Connector>();
                var conns = fi.GetConnectors(ConnectorType.End);

                // 缩小范围
                foreach (var conn in conns)
                {
                    // Drops every end connector sitting at the primary's origin, which includes
                    // the primary itself, leaving the other run end and the branch.
                    if (!conn.Origin.IsAlmostEqualTo(primary.Origin))
                    {
                        others.Add(conn);
                    }
                }

                // Needs exactly one remaining connector parallel to the primary's axis, taken as
                // the other run end, and then returns the first non-parallel one as the branch.
                // Example: primary axis along X, with others along X and Y, returns the Y
                // connector. If none or both of the others are parallel, the result is null.
                if (others.Count(x => x.BasisZ().IsParallelTo(primary.BasisZ())) == 1)
                {
                    return others.First(x => !x.BasisZ().IsParallelTo(primary.BasisZ()));
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// 获取三通支管长度。
        /// </summary>
        /// <param name="instance">族实例。</param>
        /// <returns>三通管件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetTeeBranchLength(this FamilyInstance instance)
        {
            if (!instance.IsMepTee())
            {
                // Rejects non-tees, with the parameter name as the exception message.
                throw new ArgumentException(nameof(instance));
            }

            var conns = instance.MEPModel.ConnectorManager.Connectors;

            Connector main1 = null;
            Connector main2 = null;
            Connector branch = null;

            // Sorts connectors by their MEP info into primary, secondary and branch. If a kind
            // occurs more than once, the last one seen wins, and all three must be found for the
            // calculation below.
            foreach (Connector conn in conns)
            {
                var info = conn.GetMEPConnectorInfo();

                if (info.IsPrimary)
                {
                    main1 = conn;
                }
                else if (info.IsSecondary)
                {
                    main2 = conn;
                }
                else
                {
                    branch = conn;
                }
            }

            // The branch length is the distance from the branch origin to the unbound line through
            // the two main connectors. Example: mains at (0,0,0) and (2,0,0) and the branch at
            // (1,1.5,0) give 1.5.
            var line = Line.CreateUnbound(main1.Origin, main2.Origin - main1.Origin);
            return branch.Origin.DistanceTo(line);
        }

        /// <summary>
        /// 获取三通支管上的连接件。
        /// </summary>
        /// <param name="instance">三通管件。</param>
        /// <returns>可能的连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static Connector GetTapBranchConnector(this FamilyInstance instance)
        {
            if (!instance.IsMepTee())
            {
                return null;
            }

            var conns = instance.MEPModel.ConnectorManager.Connectors;

            // Returns the first connector flagged secondary, or null when there is none.
            foreach (Connector conn in conns)
            {
                var info = conn.GetMEPConnectorInfo();

                if (info.IsSecondary)
                {
                    return conn;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取当前族实例的族类型。
        /// </summary>
        /// <param name="fi">族实例。</param>
        /// <returns>族类型枚举值。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PartType GetMepPartType(FamilyInstance fi)
        {
            // The part type comes from the symbol, so every instance of the same type reports the
            // same value.
            return fi.Symbol.GetMepPartType();
        }

        /// <summary>
        /// 获取指定族实例的主连接件。
        /// </summary>
        /// <param name="fi">族实例。</param>
        /// <returns>族第一个主连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetPrimaryConnector(FamilyInstance fi)
        {
            return ConnectorUtil.GetPrimaryConnector(fi);
        }

        /// <summary>
        /// 获取指定族实例的第二连接件。
        /// </summary>
        /// <param name="fi">族实例。</param>
        /// <returns>族实例的第二连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetSecondaryConnector(FamilyInstance fi)
        {
            return ConnectorUtil.GetSecondaryConnector(fi);
        }

        /// <summary>
        /// 获取指定实例的连接件。
        /// </summary>
        /// <param name="fi">指定实例。</param>
        /// <param name="ct">指定连接件类型。</param>
        /// <returns>连接件集合。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<Connector> GetConnectors(
            FamilyInstance fi,
            ConnectorType ct = ConnectorType.AllModes)
        {
            // Unlike the nearest-point and vector lookups, this call passes an extra false
            // argument to ConnectorUtil.
            return ConnectorUtil.GetMepConnectors(fi, ct, false);
        }

        /// <summary>
        /// 获取 3D 空间中距指定点最近的连接件。
        /// </summary>
        /// <param name="fi">族实例。</param>
        /// <param name="pnt">指定点。</param>
        /// <param name="ct">连接件类型。</param>
        /// <returns>连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorAt(
            this FamilyInstance fi,
            XYZ pnt,
            ConnectorType ct = ConnectorType.AllModes)
        {
            return ConnectorUtil.GetConnectorAt(fi, pnt, ct);
        }

        /// <summary>
        /// 获取 3D 空间中距指定点最近的连接件。
        /// </summary>
        /// <param name="fi">族实例。</param>
        /// <param name="pnt">指定点。</param>
        /// <param name="ct">连接件类型。</param>
        /// <returns>连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorCloseTo(
            this FamilyInstance fi,
            XYZ pnt,
            ConnectorType ct = ConnectorType.AllModes)
        {
            return ConnectorUtil.GetConnectorCloseTo(fi, pnt, ct);
        }

        /// <summary>
        /// 获取与 vec 平行，且方向一致的连接件。
        /// </summary>
        /// <param name="fi">族实例。</param>
        /// <param name="vec">指定向量。</param>
        /// <param name="ct">连接件类型。</param>
        /// <returns>连接件。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Connector GetConnectorByVector(
            FamilyInstance fi,
            XYZ vec,
            ConnectorType ct = ConnectorType.AllModes)
        {
            // ct defaults to AllModes, so the search is not narrowed by connector type unless the
            // caller passes one.
            return ConnectorUtil.GetConnectorByVector(fi, vec, ct);
        }
    }
}
