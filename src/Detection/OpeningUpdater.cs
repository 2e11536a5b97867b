/*
 * Keeps cached openings in step with the model as a Revit dynamic updater. Registration adds
 * triggers for deletions of family instances and for changes to host and pipe elements. Execute
 * then drops cached openings tied to deleted elements, and re-sizes and re-places openings whose
 * host or pipe changed. It reads the per-document cache from OpeningManager and does nothing for
 * documents that have no cache. The global IsUpdating flag brackets each run, and RegisterChanged
 * reports the registration state after Register and after an effective Unregister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Common;
using Common.Collections;
// ReSharper disable InconsistentNaming

namespace Detection
{
    /// <summary>
    /// 监测孔洞修改的更新器类。
    /// </summary>
    public class OpeningUpdater : Common.Singleton<OpeningUpdater>, Autodesk.Revit.DB.IUpdater
    {
        /// <summary>
        /// 孔洞更新器 Guid 。
        /// </summary>
        private static readonly Guid updaterGuid = new Guid("36CEB4A2-E483-4657-A179-9D55A8CB4EED");

        /// <summary>
        /// Updater 的 Id 。
        /// </summary>
        private Autodesk.Revit.DB.UpdaterId updaterId;

        /// <summary>
        /// 孔洞更新器 Guid 。
        /// </summary>
        public static Guid UpdaterGuid => updaterGuid;

        /// <summary>
        /// Private, so instances come through the Singleton base rather than from outside with new.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private OpeningUpdater() : base()
        {
        }

        /// <summary>
        /// 监测孔洞修改的更新器对应的 <see cref="Autodesk.Revit.DB.UpdaterId"/> 。
        /// </summary>
        public Autodesk.Revit.DB.UpdaterId UpdaterId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => updaterId;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => updaterId = value;
        }

        /// <summary>
        /// 孔洞更新器注册变化后的事件。
        /// </summary>
        public event EventHandler<UpdaterEventArgs> RegisterChanged;

        /// <summary>
        /// 检查更新器是否已经注册。
        /// </summary>
        /// <returns>更新器是否已经注册。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRegistered()
        {
            // Every registry call in this class passes UpdaterId, so it has to be set before
            // IsRegistered, Register or Unregister is used.
            return Autodesk.Revit.DB.UpdaterRegistry.IsUpdaterRegistered(UpdaterId);
        }

        /// <summary>
        /// 注册更新器。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register()
        {
            // AddTrigger refers to the updater by UpdaterId, so the registration step runs before
            // it; RegisterChanged is raised with true once both steps are done.
            Register(null);
            AddTrigger();
            RegisterChanged?.Invoke(this, new UpdaterEventArgs(true));
        }

        /// <summary>
        /// 注册指定项目的更新器。
        /// </summary>
        /// <param name="doc">项目文档。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(Autodesk.Revit.DB.Document doc)
        {
            // Returns without touching the registry when already registered, so a repeated call
            // does not register twice.
            if (IsRegistered())
            {
                return;
            }

            // A null document registers the updater for every document; a given document limits it
            // to that one document.
            if (doc == null)
            {
                Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(this);
            }
            else
            {
                Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(this, doc);
            }
        }

        /// <summary>
        /// 反注册更新器。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unregister()
        {
            // When the updater is not registered, nothing is removed and RegisterChanged is not
            // raised.
            if (!IsRegistered())
            {
                return;
            }

            // Triggers are removed before the updater itself is unregistered.
            Autodesk.Revit.DB.UpdaterRegistry.RemoveAllTriggers(updaterId);
            Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(updaterId);
            RegisterChanged?.Invoke(this, new UpdaterEventArgs(false));
        }

        /// <summary>
        /// 更新器触发时的逻辑。
        /// </summary>
        /// <param name="data">触发更新器的文档变化数据。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(Autodesk.Revit.DB.UpdaterData data)
        {
            // Skips runs while IsUpdating is set, which includes the document changes this method
            // makes itself.
            if (AppContext.Global.IsUpdating)
            {
                return;
            }

            var doc = data.GetDocument();

            var cache = OpeningManager.GetCache(doc);

            // Documents with no cache in OpeningManager, such as those never passed to
            // GetOrCreateCache or whose cache was removed, are ignored.
            if (cache == null)
            {
                return;
            }

            // The flag is set to true here and reset when this run ends, so only the updater's own
            // edits below return at the check above.
            AppContext.Global.IsUpdating = true;
            try
            {
                // FindByRelated returns cached openings tied to the deleted ids. All of them leave
                // the cache, but only those whose own id was not deleted are deleted from the
                // document here. Example: deleted {10, 20}, FindByRelated gives openings 20 and
                // 21, so both leave the cache and only 21 is deleted.
                var deletedIds = data.GetDeletedElementIds().ToHashSet();
                var oldRelated = cache.FindByRelated(deletedIds);
                var related = oldRelated.Where(o => !deletedIds.Contains(o.OpeningId)).ToList();
                cache.Remove(oldRelated);
                related.ForEach(o => doc.Delete(o.OpeningId));

                // Modified ids minus the deleted ids and minus the openings just deleted, so no
                // removed element is looked up again; FindByHostsOrPipes then gives the cached
                // openings for what remains.
                var s = data.GetModifiedElementIds().ToHashSet();
                s.ExceptWith(deletedIds);
                s.ExceptWith(related.Select(o => o.OpeningId));

                var found = cache.FindByHostsOrPipes(s);

                foreach (var opening in found)
                {
                    UpdateOneOpening(opening);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and ends the run without being rethrown; finally still
                // clears IsUpdating so later runs are not skipped.
                Logger.Error(ex, "洞口更新器执行时异常");
            }
            finally
            {
                AppContext.Global.IsUpdating = false;
            }

            // Reached after normal runs and after caught exceptions, but not after the early
            // returns above.
            Logger.Trace("洞口更新器运行结束。");
        }

        /// <summary>
        /// 获取附加信息。
        /// </summary>
        /// <returns>附加信息字符串。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAdditionalInformation()
        {
            return "孔洞更新器：构造修改后更新孔洞。";
        }

        /// <summary>
        /// 获取更新的优先级。
        /// </summary>
        /// <returns>表示优先级的值。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.ChangePriority GetChangePriority()
        {
            // Revit uses this priority to order this updater relative to other updaters.
            return Autodesk.Revit.DB.ChangePriority.InteriorWalls;
        }

        /// <summary>
        /// 返回当前运行实例的 <see cref="Autodesk.Revit.DB.UpdaterId"/> 。
        /// </summary>
        /// <returns><see cref="UpdaterId"/></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Autodesk.Revit.DB.UpdaterId GetUpdaterId()
        {
            // Revit reads this id from the updater, so it is the same id that IsRegistered and
            // AddTrigger pass to the registry.
            return UpdaterId;
        }

        /// <summary>
        /// 返回一个更新器的名称，用于启用或禁用该更新器。
        /// </summary>
        /// <returns>更新器的名称。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetUpdaterName()
        {
            return "Opening Updater";
        }

        /// <summary>
        /// 添加更新器触发器。
        /// 触发器设置触发场景，在满足该场景时，<see cref="Execute"/> 方法会被调用。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddTrigger()
        {
            // First trigger: deletion of any FamilyInstance, the element class that OpeningManager
            // collects openings as.
            var typeFilter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilyInstance));
            Autodesk.Revit.DB.UpdaterRegistry.AddTrigger
                (UpdaterId, typeFilter, Autodesk.Revit.DB.Element.GetChangeTypeElementDeletion());

            // Copied into a new set, so the unions below leave the OpeningUtil and OpeningConfig
            // sets unchanged.
            var categories = new HashSet<Autodesk.Revit.DB.BuiltInCategory>(OpeningUtil.HostCategories);
            // 管道包括弯头、三通、法兰与阀体
            categories.UnionWith(OpeningConfig.PipeAndFittingCategories);
            // 风管管件的类别为空
            categories.Add((Autodesk.Revit.DB.BuiltInCategory) (-2001352));
            var categoryFilter = new Autodesk.Revit.DB.ElementMulticategoryFilter(categories);

            var types = new HashSet<Type>(OpeningUtil.HostTypes);
            types.UnionWith(OpeningUtil.PipeTypes);
            types.Add(typeof(Autodesk.Revit.DB.RevitLinkInstance));
            // The AND filter below passes an element only if its category is in the set and its
            // class is a host type, a pipe type or RevitLinkInstance.
            var typeFilter2 = new Autodesk.Revit.DB.ElementMulticlassFilter(types.ToList());

            var andFilter = new Autodesk.Revit.DB.LogicalAndFilter(categoryFilter, typeFilter2);

            // The combined filter fires on any change and, through the second trigger, on
            // deletion.
            Autodesk.Revit.DB.UpdaterRegistry.AddTrigger
                (UpdaterId, andFilter, Autodesk.Revit.DB.Element.GetChangeTypeAny());

            Autodesk.Revit.DB.UpdaterRegistry.AddTrigger
                (UpdaterId, andFilter, Autodesk.Revit.DB.Element.GetChangeTypeElementDeletion());

            // Marked optional, so Revit does not require this updater to be present when a
            // document it changed is opened.
            Autodesk.Revit.DB.UpdaterRegistry.SetIsUpdaterOptional(UpdaterId, true);
        }

        /// <summary>
        /// 更新一个孔洞。
        /// </summary>
        /// <param name="opening">孔洞。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateOneOpening(OpeningBody opening)
        {
            // Both the host and the pipe element are needed; if either is missing, the opening is
            // left as it is.
            var hostElem = opening.GetHostElem();

            if (hostElem == null)
            {
                return;
            }

            var pipeElem = opening.GetPipeElem();

            if (pipeElem == null)
            {
                return;
            }

            // Re-runs intersection detection for just this host and pipe, carrying over the
            // opening's Insulation and Orthogonal settings. If there is no intersection, the
            // opening is not changed.
            var detect = new DetectOneOpening(hostElem, null)
            {
                IsUpdatingCheck = true,
                UpdatingOpening = opening,
                Insulation = opening.Insulation,
                Orthogonal = opening.Orthogonal
            };

            var hasIntersection = detect.Check(pipeElem);
            if (!hasIntersection)
            {
                return;
            }

            var data = detect.OpeningData;
            // Size parameters are written first, so the branch below can read the resulting outer
            // diameter back after regenerating.
            opening.SetSizeParameters(data);

            // 如果是风管防火阀/排烟阀
            if (!double.IsNaN(data.InnerFaceRadius))
            {
                // “测量”修改直径后的长度，差值需要加到原位置
                opening.Doc.Regenerate();
                // A NaN reading falls back to the detected Diameter.
                var newDiameter = opening.GetOuterDiameterParamValue();
                var diameter = data.Diameter;
                if (!double.IsNaN(newDiameter))
                {
                    diameter = newDiameter;
                }

                // With radius r, a chord of length diameter lies l2 from the centre, and diff = r
                // - l2 is its sagitta. Length grows by diff and Position moves diff/2 against
                // Direction. Example: r = 0.5 and diameter = 0.6 give l2 = 0.4 and diff = 0.1, so
                // Position moves back 0.05 and Length grows by 0.1.
                var r = data.InnerFaceRadius;
                var l2 = Math.Sqrt(r * r - diameter * diameter / 4);
                var diff = r - l2;
                data.Position -= data.Direction * diff / 2;
                data.Length += diff;
            }

            // Length is written only after the correction, and the instance is then placed at the
            // corrected Position.
            opening.SetLengthParam(data);

            opening.Place(data);

            // Regenerates after placing, so SetInfoParam runs against the moved and resized
            // instance.
            opening.Doc.Regenerate();

            opening.SetInfoParam(data);
        }
    }
}
