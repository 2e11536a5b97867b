/*
 * Picks one point on an element, optionally inside a linked model, and stores the resulting
 * reference in PickedData. The picker passes itself to PickObject as the selection filter, so
 * Revit's AllowElement and AllowReference calls decide what can be clicked. Both checks require
 * every non-null predicate in the matching collection to pass, and both reject on any exception.
 * With AllowLink on, a link instance passes the element stage unchecked. Its element predicates
 * then run at the reference stage against the RefWrap's element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RevitCommon
{
    public sealed class PointOnElementPicker : ElemPickerBase, ISelectionFilter
    {
        readonly PickedGeometryData _pickedData;
        readonly ObjectType _pickObjType;
        bool _allowlink;
        readonly ISelectionFilter _filter;
        readonly ICollection<System.Predicate<Element>> _elemPredicates;
        readonly ICollection<System.Predicate<RefWrap>> _refWrapPredicates;

        public PointOnElementPicker(UIDocument uiDoc) : base(uiDoc)
        {
            _pickedData = new PickedGeometryData();
            // Fixed to PointOnElement, so the returned reference carries a point on the element
            // rather than only the element.
            _pickObjType = ObjectType.PointOnElement;

            // Both collections start empty, and an empty collection accepts everything, so the
            // picker adds no restriction until callers add predicates.
            _elemPredicates = new List<System.Predicate<Element>>();
            _refWrapPredicates = new List<System.Predicate<RefWrap>>();

            Prompt = "单击拾取图元上的一个点";
        }

        public PickedGeometryData PickedData => _pickedData;

        public ObjectType PickObjType => _pickObjType;

        public bool AllowLink
        {
            get
            {
                return _allowlink;
            }
            set
            {
                _allowlink = value;
            }
        }

        private ISelectionFilter Filter => _filter;

        public ICollection<System.Predicate<Element>> ElemPredicates => _elemPredicates;

        // 注意，这个属性里面的 RefWrap 的组成方式不同于 PickedData 中的排列方式
        public ICollection<System.Predicate<RefWrap>> RefWrapPredicates => _refWrapPredicates;

        protected override bool Pick()
        {
            // If the user cancels, PickObject throws and PickedData is not touched.
            Reference pickedRef =
                UiDoc.Selection.PickObject(PickObjType, this, Prompt);
            // The single reference is wrapped in an array together with the active view's
            // direction.
            PickedData.Initiate(Doc, new[] { pickedRef }, UiDoc.ActiveGraphicalView.ViewDirection);
            return true;
        }

        bool ISelectionFilter.AllowElement(Element elem)
        {
            try
            {
                // Link instances are let through without predicates so the cursor can reach
                // elements inside the link; their predicates are applied later in AllowReference.
                if (AllowLink && (elem is RevitLinkInstance))
                {
                    Common.DiagnosticUtils.FilterWriteLine(@"允许链接图元，且鼠标扫过链接实例 " + elem.Id.IntegerValue + @", 继续检查<Reference>");
                    return true;
                }
                Common.DiagnosticUtils.FilterWriteLine(@"不允许链接图元，或者鼠标扫过宿主图元");
                // With AllowLink off, a link instance is tested here like any host element.
                return SatisfyPredicates(elem);
            }
            catch (System.Exception ex)
            {
                // Errors are logged and the element is rejected instead of letting the exception
                // reach Revit's selection loop.
                Common.DiagnosticUtils.FilterWriteLine(Common.DiagnosticUtils.GetExceptionMessage(ex)); return false;
            }
        }

        private bool SatisfyPredicates(Element elem)
        {
            if (ElemPredicates != null && ElemPredicates.Count > 0)
            {
                // All must pass and null entries are skipped: for [returns true, null, returns
                // false] the element is rejected.
                if (ElemPredicates.Any(p => p != null && !p(elem)))
                {
                    Common.DiagnosticUtils.FilterWriteLine(@"ElemPredicates 不通过"); return false;
                }
                else
                {
                    Common.DiagnosticUtils.FilterWriteLine(@"ElemPredicates 全部通过"); return true;
                }
            }
            // A null or empty collection accepts the element.
            return true;
        }

        bool ISelectionFilter.AllowReference(Reference reference, XYZ position)
        {
            try
            {
                // The wrap is built with the reversed view direction, before the link test, so
                // host and link references share it.
                var rw = new RefWrap(Doc, reference, -UiDoc.ActiveGraphicalView.ViewDirection);
                if (AllowLink)
                {
                    // Only a reference that resolves in the host document to a link instance takes
                    // the link path.
                    var link = Doc.GetElement(reference) as RevitLinkInstance;
                    if (link != null)
                    {
                        Common.DiagnosticUtils.FilterWriteLine(@"进入 AllowReference() 方法，开始检查链接图元以及引用");
                        // Element predicates run against the wrap's element, not the link
                        // instance, and the reference predicates must pass as well.
                        return SatisfyPredicates(rw.ElemWrap.Elem) && SatisfyRefPredicates(rw, position);
                    }
                }
                Common.DiagnosticUtils.FilterWriteLine(@"进入 AllowReference() 方法，开始检查宿主引用");
                // Host references only need the reference predicates; their element predicates
                // already ran in AllowElement.
                return SatisfyRefPredicates(rw, position);
            }
            catch (System.Exception ex)
            {
                // A failure while wrapping or testing rejects the reference.
                Common.DiagnosticUtils.FilterWriteLine(Common.DiagnosticUtils.GetExceptionMessage(ex)); return false;
            }
        }

        private bool SatisfyRefPredicates(RefWrap rw, XYZ position)
        {
            if (RefWrapPredicates != null && RefWrapPredicates.Count > 0)
            {
                // Same all-must-pass rule as the element predicates: null entries are skipped, and
                // a null or empty collection accepts.
                if (RefWrapPredicates.Any(p => p != null && !p(rw)))
                {
                    Common.DiagnosticUtils.FilterWriteLine(@"RefWrapPredicates 不通过"); return false;
                }
                else
                {
                    Common.DiagnosticUtils.FilterWriteLine(@"RefWrapPredicates 全部通过"); return true;
                }
            }
            return true;
        }
    }
}
