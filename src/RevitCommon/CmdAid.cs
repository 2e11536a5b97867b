/*
 * Wraps whichever Revit entry object the caller has (the controlled application at startup, the
 * running UI application, or an external command's data) and derives the other Revit objects from
 * it on demand. Each constructor stores one source, and the getters chain UiApp → UiDoc → Doc →
 * CreateDoc through null-propagation, so a missing link makes every later value null rather than
 * throwing. Only the command-data constructor stores a view.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JetBrains.Annotations;

namespace RevitCommon
{
    public class CmdAid
    {
        [CanBeNull]
        private readonly UIApplication _uiApp;

        [CanBeNull]
        private readonly View _view;

        [CanBeNull]
        private readonly UIControlledApplication _uiCtrlApp;

        [CanBeNull]
        public UIControlledApplication UiCtrlApp
        {
            get
            {
                return _uiCtrlApp;
            }
        }

        [CanBeNull]
        public UIApplication UiApp
        {
            get
            {
                // A stored UI application takes precedence. An instance built from a
                // UIControlledApplication falls back to asking that object for its UI application.
                return _uiApp ?? UiCtrlApp?.GetUIApplication();
            }
        }

        [CanBeNull]
        public ControlledApplication CtrlApp
        {
            get
            {
                // This is null unless the instance was built from a UIControlledApplication.
                return UiCtrlApp?.ControlledApplication;
            }
        }

        [CanBeNull]
        public Application App
        {
            get
            {
                return UiApp?.Application;
            }
        }

        [CanBeNull]
        public UIDocument UiDoc
        {
            get
            {
                return UiApp?.ActiveUIDocument;
            }
        }

        [CanBeNull]
        public Document Doc
        {
            get
            {
                return UiDoc?.Document;
            }
        }

        [CanBeNull]
        public Autodesk.Revit.Creation.Document CreateDoc
        {
            get
            {
                return Doc?.Create;
            }
        }

        [CanBeNull]
        public View View
        {
            get
            {
                // The view captured from command data takes precedence. Otherwise this returns the
                // active document's active graphical view, which is null when no document is open.
                return _view ?? UiDoc?.ActiveGraphicalView;
            }
        }

        public CmdAid([NotNull] UIControlledApplication uiCtrlApp)
        {
            if(uiCtrlApp == null)
            {
                throw new ArgumentNullException(nameof(uiCtrlApp));
            }

            _uiCtrlApp = uiCtrlApp;
        }

        public CmdAid([NotNull] UIApplication uiApp)
        {
            if(uiApp == null)
            {
                throw new ArgumentNullException(nameof(uiApp));
            }

            _uiApp = uiApp;
        }

        /// <summary>
        /// Both the application and the invoking view are captured here, so View prefers this view
        /// over whatever is active later.
        /// </summary>
        public CmdAid([NotNull] ExternalCommandData commandData)
        {
            if(commandData == null)
            {
                throw new ArgumentNullException(nameof(commandData));
            }

            _uiApp = commandData.Application;
            _view = commandData.View;
        }
    }
}
