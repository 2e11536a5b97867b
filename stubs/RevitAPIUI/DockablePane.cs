// Stand-in for the host's Autodesk.Revit.UI.DockablePane (RevitAPIUI): a registered pane kept as
// data; showing or hiding it records the state and raises DockableFrameVisibilityChanged.
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class DockablePane
    {
        private readonly UIApplication _uiApplication;
        private bool _shown;

        internal DockablePane(UIApplication uiApplication, DockablePaneId id, string title, DockablePaneProviderData data)
        {
            _uiApplication = uiApplication;
            Id = id;
            Title = title;
            Data = data;
            _shown = true;
        }

        public DockablePaneId Id { get; }

        /// <summary>The title it was registered with.</summary>
        public string Title { get; }

        /// <summary>What the provider set up: its element and initial state.</summary>
        public DockablePaneProviderData Data { get; }

        public bool IsShown()
        {
            return _shown;
        }

        public void Show()
        {
            SetShown(true);
        }

        public void Hide()
        {
            SetShown(false);
        }

        private void SetShown(bool shown)
        {
            if (_shown == shown)
            {
                return;
            }

            _shown = shown;
            _uiApplication.RaiseDockableFrameVisibilityChanged(new DockableFrameVisibilityChangedEventArgs(Id, shown));
        }
    }
}
