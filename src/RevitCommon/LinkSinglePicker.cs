/*
 * Lets the user pick one element that may sit either in the host document or inside a linked
 * instance, and switches between the two pick modes while a pick is in progress. During Pick a
 * global mouse hook watches the element under the cursor. When that element changes between a link
 * instance and anything else, IfPickingLink flips and PickingTracker.SwitchHostLink is called.
 * Pick treats a cancellation whose CancelStatus is SwitchHostLink as a request to restart
 * PickObject in the new mode, and rethrows any other cancellation. GetVisibleIds is a separate
 * static helper that collects the ids of placed elements visible in a view.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Common;
using Gma.System.MouseKeyHook;
using System;
using System.Collections.Generic;

namespace RevitCommon
{
    public class LinkSinglePicker : ElemPickerBase
    {
        /// <summary>
        /// 特殊过滤器，识别是否拾取到链接图元
        /// </summary>
        protected bool IfPickingLink { get; set; } = false;

        /// <summary>
        /// 上次切换宿主/链接拾取状态时的DateTime
        /// 距此不足200毫秒的鼠标移动不处理
        /// </summary>
        private DateTime _lastMouseMove;

        /// <summary>
        /// 鼠标钩子
        /// </summary>
        private IKeyboardMouseEvents _global;

        public LinkSinglePicker(UIDocument uiDoc) : base(uiDoc)
        {
            // Starting the clock at construction means mouse moves in the first 200 ms are ignored
            // as well.
            _lastMouseMove = DateTime.UtcNow;
            Prompt = "单击拾取一个宿主文档或链接实例中的图元";
        }

        /// <summary>
        /// Must be paired with UnregisterLinkHook, which disposes the hook and clears _global; Pick
        /// does both, the second in a finally block so the hook is released even when picking
        /// throws.
        /// </summary>
        protected void RegisterLinkHook()
        {
            _global = Hook.AppEvents();
            _global.MouseMoveExt += OnMouseMove;
        }

        protected void UnregisterLinkHook()
        {
            _global.MouseMoveExt -= OnMouseMove;
            _global.Dispose();
            _global = null;
        }

        private void OnMouseMove(object sender, MouseEventExtArgs e)
        {
            var now = DateTime.UtcNow;
            var delta = now - _lastMouseMove;
            // _lastMouseMove is updated only after a switch, so this throttle applies only just
            // after one: with a switch at t=0, a move at 150 ms is dropped and one at 250 ms is
            // examined.
            if (delta < TimeSpan.FromMilliseconds(2e2)) return;

            var viewv = UiDoc.ActiveView;
            var point = new System.Drawing.Point(e.X, e.Y);
            var hitReference = viewv.GetRaycastContext(point);

            // Nothing under the cursor leaves the current mode unchanged.
            if (hitReference is null) return;
            var reference = hitReference.GetReference();
            var element = Doc.GetElement(reference);
            var isLinkedInstance = element is RevitLinkInstance;
            // Only a change of kind matters: moving from one host element to another, or between
            // two link instances, does nothing.
            if (IfPickingLink == isLinkedInstance) return;
            IfPickingLink = isLinkedInstance;
            PickingTracker.SwitchHostLink();
            _lastMouseMove = DateTime.UtcNow;
        }

        /// <summary>
        /// 获取视图中可见图元的Id
        /// </summary>
        /// <param name="view"></param>
        /// <param name="includeLinkInstance"></param>
        /// <returns></returns>
        public static HashSet<ElementId> GetVisibleIds(View view, bool includeLinkInstance)
        {
            view.AssertNotNull(nameof(view));
            var doc = view.Document;
            // 获取可视图元。include symbols：Instance, HostObject, and MultistoryStairs etc.
            List<Type> includeSymbols = new List<Type>
            {
                typeof(Autodesk.Revit.DB.Architecture.ContinuousRail),
                typeof(Autodesk.Revit.DB.Architecture.MultistoryStairs),
                typeof(Autodesk.Revit.DB.Architecture.Railing),
                typeof(Autodesk.Revit.DB.Architecture.StairsLanding),
                typeof(Group),
                typeof(HostObject),//contains stair/railing/ContinuousRail, BUTNOT MultistoryStairs
                typeof(Instance),//contains Railing
                typeof(Opening),
                typeof(Autodesk.Revit.DB.Structure.Truss),
            };
            var mcf = new ElementMulticlassFilter(includeSymbols);
            // With includeLinkInstance false the inverted class filter is ANDed with the
            // multiclass filter, so link instances are dropped; with true the multiclass filter
            // alone is used, and link instances pass as Instance.
            var cf = new ElementClassFilter(typeof(RevitLinkInstance), true);
            ElementFilter initialFilter = includeLinkInstance
                ? mcf
                : new LogicalAndFilter(new List<ElementFilter> { mcf, cf });
            return new HashSet<ElementId>(new FilteredElementCollector(doc, view.Id)
                .WhereElementIsNotElementType()
                .WherePasses(initialFilter)
                .ToElementIds());
        }

        /// <summary>
        /// 拾取一个宿主文档或链接实例中的图元
        /// </summary>
        /// <returns></returns>
        protected override bool Pick()
        {
            try
            {
                // The hook is registered once for the whole loop, so it keeps flipping the mode
                // across every restarted PickObject.
                RegisterLinkHook();
                while (true)
                {
                    try
                    {
                        //0.5.5
                        if (Filter is not null)
                        {
                            if (Filter is SelectionFilter sf)
                            {
                                // Keeps a SelectionFilter's IfLinkElement in step with the mode,
                                // so it judges the same kind of element that PickObject is asked
                                // for; filters of other types are passed on unchanged.
                                sf.IfLinkElement = IfPickingLink;
                            }
                        }
                        var reference = IfPickingLink
                            ? UiDoc.Selection.PickObject(ObjectType.LinkedElement, Filter, Prompt)
                            : UiDoc.Selection.PickObject(ObjectType.Element, Filter, Prompt);
                        // PickedData is filled from a one-element array holding the picked
                        // reference, and true reports success.
                        PickedData.Initiate(Doc, new[] { reference });
                        return true;
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        //0.0.6 新增：判定是否是因为SwitchHostLink而中断抛出异常
                        if (PickingTracker.CancelStatus == PickerCancelStatus.SwitchHostLink)
                        {
                            // The status is reset before looping so the next cancellation is
                            // judged afresh; the loop then repeats PickObject with IfPickingLink
                            // as last set by the hook.
                            PickingTracker.CancelStatus = PickerCancelStatus.None;
                            continue;
                        }
                        else
                        {
                            // Any other cancellation, such as the user ending the pick, leaves
                            // Pick with the exception after the hook is released.
                            throw;
                        }
                    }
                }
            }
            finally
            {
                UnregisterLinkHook();
            }
        }

    }
}
