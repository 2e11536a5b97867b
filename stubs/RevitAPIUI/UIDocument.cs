// Stand-in for the host's Autodesk.Revit.UI.UIDocument (RevitAPIUI): a document as the user
// interface holds it: its selection and open views, shared by every UIDocument of that document.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        private static readonly ConditionalWeakTable<Document, State> States = new ConditionalWeakTable<Document, State>();

        private readonly State _state;

        public UIDocument(Document document)
        {
            Document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            _state = States.GetValue(document, d => new State());
            if (_state.Selection == null)
            {
                _state.Selection = new Selection.Selection(this);
            }
        }

        public Document Document { get; }

        public UIApplication Application => UIApplication.Session;

        public Selection.Selection Selection => _state.Selection;

        public bool IsValidObject => Document.IsValidObject;

        public View ActiveView
        {
            get { return Document.ActiveView; }
            set { Activate(value); }
        }

        /// <summary>
        /// The getter returns the active view even when it is not graphical; Revit instead returns
        /// the most recent graphical view then.
        /// </summary>
        public View ActiveGraphicalView
        {
            get { return Document.ActiveView; }
        }

        public IList<UIView> GetOpenUIViews()
        {
            // The active view is always open in a window.
            if (Document.ActiveView != null)
            {
                GetOrOpen(Document.ActiveView);
            }

            return new List<UIView>(_state.Views);
        }

        /// <summary>
        /// This stub does nothing here, while Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView()
        {
        }

        /// <summary>
        /// This stub does nothing here, while Revit redraws every open view.
        /// </summary>
        public void UpdateAllOpenViews()
        {
        }

        public void ShowElements(ElementId elementId)
        {
            ShowElements(new List<ElementId> { elementId });
        }

        public void ShowElements(ICollection<ElementId> elementIds)
        {
            var view = ActiveView;
            if (view == null)
            {
                return;
            }

            XYZ min = null;
            XYZ max = null;
            foreach (var id in elementIds)
            {
                var box = Document.GetElement(id)?.get_BoundingBox(null);
                if (box == null)
                {
                    continue;
                }

                min = min == null ? box.Min : new XYZ(Math.Min(min.X, box.Min.X), Math.Min(min.Y, box.Min.Y), Math.Min(min.Z, box.Min.Z));
                max = max == null ? box.Max : new XYZ(Math.Max(max.X, box.Max.X), Math.Max(max.Y, box.Max.Y), Math.Max(max.Z, box.Max.Z));
            }

            if (min != null)
            {
                GetOrOpen(view).ZoomAndCenterRectangle(min, max);
            }
        }

        internal void CloseView(UIView uiView)
        {
            _state.Views.Remove(uiView);
        }

        private UIView GetOrOpen(View view)
        {
            var uiView = _state.Views.FirstOrDefault(v => v.ViewId == view.Id);
            if (uiView == null)
            {
                uiView = new UIView(this, view.Id);
                _state.Views.Add(uiView);
            }

            return uiView;
        }

        /// <summary>Opens the view (if not open yet) and makes it the active one, raising the view events.</summary>
        private void Activate(View view)
        {
            if (view == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(view));
            }

            if (view.Document != Document)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view is not a view of this document.");
            }

            var previous = Document.ActiveView;
            var uiApp = Application;
            uiApp?.RaiseViewActivating(new ViewActivatingEventArgs(previous, view));
            GetOrOpen(view);
            Document.ActiveView = view;
            uiApp?.RaiseViewActivated(new ViewActivatedEventArgs(previous, view));
        }

        private sealed class State
        {
            public Selection.Selection Selection;

            public readonly List<UIView> Views = new List<UIView>();
        }
    }
}
