/*
 * Lets the user multi-select elements from the host document and from Revit links in one session,
 * switching the pick mode when the cursor crosses between them. Pick runs PickObjects in a loop
 * and temporarily adjusts a SelectionFilter so link instances themselves cannot be selected.
 * Meanwhile, global mouse hooks raycast under the cursor. When the element found there belongs to
 * the other mode, the move handler flips PickLinked, sets _reFinish and finishes the current
 * multi-select, so the loop starts another PickObjects round seeded with the references gathered
 * so far. Host and link references are kept in separate lists and merged into PickedData at the
 * end.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Gma.System.MouseKeyHook;

namespace RevitCommon
{
    public class LinkMultiPicker : MultiPickerBase
    {
        public LinkMultiPicker(Autodesk.Revit.UI.UIDocument uiDoc) : base(uiDoc)
        {
            // Picking starts in link mode, and the first cursor move over a host element switches
            // it.
            PickLinked = true;
            _hostElemRefs = new List<Reference>();
            _linkElemRefs = new List<Reference>();
        }

        /// <summary>
        /// This property as well as <see cref="_reFinish"/> should access from Revit main thread.
        /// </summary>
        public bool PickLinked { get; set; }

        private bool _reFinish;
        /// <summary>
        /// Drag tracking: once the pressed button moves away from its press point, raycasting stops
        /// until the button is released, so a box selection is not interrupted by mode switches.
        /// </summary>
        private bool _mouseLbtnDown, _moved;
        private System.Drawing.Point _lBtnDownPoint, _movePoint;
        private List<Reference> _hostElemRefs, _linkElemRefs;
        private IKeyboardMouseEvents _mGlobalHook;
        protected void RegisterLinkHook()
        {
            _mGlobalHook = Hook.AppEvents();   // 无需移除多个同类元素，它们都是单例对象。
            _mGlobalHook.MouseMoveExt += OnMessageDevicePause;
            _mGlobalHook.MouseDownExt += OnMouseLbtnDown;
            _mGlobalHook.MouseUpExt += OnMouseLbtnUp;
        }
        protected void UnregisterLinkHook()
        {
            _mGlobalHook.MouseMoveExt -= OnMessageDevicePause;
            _mGlobalHook.MouseDownExt -= OnMouseLbtnDown;
            _mGlobalHook.MouseUpExt -= OnMouseLbtnUp;
            _mGlobalHook.Dispose();
            _mGlobalHook = null;
        }
        /// <summary>
        /// Any button press sets _mouseLbtnDown, but the press point is recorded only for a single
        /// left click.
        /// </summary>
        private void OnMouseLbtnDown(object sender, MouseEventExtArgs e)
        {
            _mouseLbtnDown = true;
            if (e.Button == System.Windows.Forms.MouseButtons.Left && e.Clicks == 1)
            {
                _lBtnDownPoint = new System.Drawing.Point(e.X, e.Y);
            }
        }
        private void OnMouseLbtnUp(object sender, MouseEventExtArgs e)
        {
            _moved = false;
            _mouseLbtnDown = false;
        }
        /// <summary>
        /// Raycasts under the cursor and, only when the hit belongs to the other mode, ends the
        /// running PickObjects so that Pick can restart in the matching mode.
        /// </summary>
        private void OnMessageDevicePause(object sender, MouseEventExtArgs args)
        {
            if (_moved)
            {
                return;
            }

            if (_mouseLbtnDown)
            {
                _movePoint = System.Windows.Forms.Cursor.Position;
                if (!_movePoint.Equals(_lBtnDownPoint))
                {
                    _moved = true;
                    return;
                }
            }

            var view = UiDoc.ActiveGraphicalView;
            var point = new System.Drawing.Point(args.X, args.Y);
            var wrap = view.GetRaycastContext(point);
            // Nothing is under the cursor: link mode is kept, while host mode falls back to link
            // mode.
            if (wrap == null)
            {
                if ( PickLinked )
                {
                    return;
                }
                else
                {
                    PickLinked = true;
                    _reFinish = true;
                    Workspace.RevitWindow.FinishMultiSelect();
                }
            }
            else
            {
                var reference = wrap.GetReference();
                var elem = Doc.GetElement(reference);
                var isLinked = (elem is RevitLinkInstance);
                if (PickLinked == isLinked)
                {
                    return;
                }

                PickLinked = isLinked;
                _reFinish = true;
                Workspace.RevitWindow.FinishMultiSelect();
            }
        }

        /// <summary>
        /// 该选取过程分段进行。
        /// </summary>
        protected override bool Pick()
        {
            // The lists are reset on each call, so references from an earlier Pick are not
            // preselected.
            _hostElemRefs.Clear();
            _linkElemRefs.Clear();
            var allowLinkInstance = false;
            var ifLinkElement = false;
            var excludeRevitLinkInstance = false;
            SelectionFilter filter = Filter as SelectionFilter;
            if (filter != null)
            {
                allowLinkInstance = filter.AllowLinkInstance;
                ifLinkElement = filter.IfLinkElement;
                // The filter's original settings are saved so that finally can restore them.
                // RevitLinkInstance is added to ExcludingTypes only if it was not already there,
                // and only then is it removed afterwards.
                excludeRevitLinkInstance = filter.ExcludingTypes.Contains(typeof(RevitLinkInstance));
                if (!excludeRevitLinkInstance)
                {
                    filter.ExcludingTypes.Add(typeof(RevitLinkInstance));
                }
            }
            else
            {
                filter = null;
            }

            List<Reference> refArr;
            try
            {
                SubscribeHook();
                RegisterLinkHook();

                // Each round lasts until the user finishes or the hook calls FinishMultiSelect.
                // Only the hook sets _reFinish to true, so a normal finish ends the loop.
                do
                {
                    _reFinish = false;
                    if (PickLinked)
                    {
                        if (filter != null)
                        {
                            filter.AllowLinkInstance = true;
                            filter.IfLinkElement = true;
                        }
                        // In link mode both lists are preselected, and UpdateRefList splits the
                        // returned set again, so deselections made in this round drop out of
                        // either list.
                        var existedList = new List<Reference>(_hostElemRefs);
                        existedList.AddRange(_linkElemRefs);
                        var picked = UiDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.LinkedElement, Filter,
                            Prompt, existedList);
                        UpdateRefList(picked);
                    }
                    else
                    {
                        if (filter != null)
                        {
                            filter.AllowLinkInstance = false;
                            filter.IfLinkElement = false;
                        }
                        var picked = UiDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, Filter,
                            Prompt, _hostElemRefs);
                        // Host mode preselects and replaces only host references, and link
                        // references from earlier rounds are kept. For example, with 2 host and 1
                        // link reference, switching to host and adding one element gives 3 host
                        // plus 1 link in PickedData.
                        _hostElemRefs.Clear();
                        _hostElemRefs.AddRange(picked);
                    }
                } while (_reFinish);

                refArr = new List<Reference>(_hostElemRefs);
                refArr.AddRange(_linkElemRefs);
                PickedData.Initiate(Doc, refArr);
                // PickedData is filled even when pausing, but a pause returns false instead of a
                // completed pick.
                if (PickingTracker.IsMultiPausing)
                {
                    return false;
                }

                return true;
            }
            catch (StackOverflowException ex)
            {
                Common.DiagnosticUtils.PickerWriteLine(Common.DiagnosticUtils.GetExceptionMessage(ex));
                return false;
            }
            finally
            {
                // Restores the filter, then removes the hooks in reverse order of setup.
                // IsMultiPausing is cleared so the next Pick starts unpaused.
                if (filter != null)
                {
                    filter.AllowLinkInstance = allowLinkInstance;
                    filter.IfLinkElement = ifLinkElement;
                    // ReSharper disable once InvertIf
                    if (!excludeRevitLinkInstance)
                    {
                        filter.ExcludingTypes.Remove(typeof(RevitLinkInstance));
                    }
                }
                UnregisterLinkHook();
                UnsubscribeHook();
                PickingTracker.IsMultiPausing = false;
            }
        }

        private void UpdateRefList(IList<Reference> picked)
        {
            _hostElemRefs.Clear();
            _linkElemRefs.Clear();
            foreach (var reference in picked)
            {
                // A reference without a linked element id points into the host document, and any
                // other reference points into a link.
                if (reference.LinkedElementId == ElementId.InvalidElementId)
                {
                    _hostElemRefs.Add(reference);
                }
                else
                {
                    _linkElemRefs.Add(reference);
                }
            }
        }
    }
}
