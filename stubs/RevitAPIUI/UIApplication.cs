// Stand-in for the host's Autodesk.Revit.UI.UIApplication (RevitAPIUI): the session as the user
// interface holds it. The host builds it from the Application, sets ActiveUIDocument, and raises
// Idling; the dockable panes registered and the commands posted are kept as data.
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        private readonly Dictionary<DockablePaneId, DockablePane> _panes = new Dictionary<DockablePaneId, DockablePane>();

        public UIApplication(Application application)
        {
            Application = application ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(application));
            Session = this;
        }

        /// <summary>The session's UIApplication: the one built last (on this thread if one was, as tests run side by side).</summary>
        internal static UIApplication Session
        {
            get { return threadSession ?? lastSession; }
            private set { threadSession = lastSession = value; }
        }

        [ThreadStatic]
        private static UIApplication threadSession;

        private static UIApplication lastSession;

        public Application Application { get; }

        private UIDocument _activeUIDocument;

        /// <summary>
        /// The document active in the user interface; the host sets it, which also opens its
        /// document in the session (Application.Documents) if it is not open yet.
        /// </summary>
        public UIDocument ActiveUIDocument
        {
            get { return _activeUIDocument; }
            set
            {
                _activeUIDocument = value;
                var document = value?.Document;
                if (document != null)
                {
                    Application.Documents.Insert(document);
                    if (document.Application == null)
                    {
                        document.Application = Application;
                    }
                }
            }
        }

        /// <summary>The add-in being run; the host sets it from the add-in's manifest.</summary>
        public AddInId ActiveAddInId { get; set; } = new AddInId(new Guid("6E5A3C1B-1F0E-4C53-9D1B-5A2F0B7D8C01"));

        /// <summary>There is no main window here.</summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;

        private readonly Queue<RevitCommandId> _pending = new Queue<RevitCommandId>();

        /// <summary>The commands posted so far, oldest first; each runs on the next Idling.</summary>
        public List<RevitCommandId> PostedCommands { get; } = new List<RevitCommandId>();

        /// <summary>The dockable panes registered, by id.</summary>
        public IReadOnlyDictionary<DockablePaneId, DockablePane> DockablePanes => _panes;

        public event EventHandler<ApplicationClosingEventArgs> ApplicationClosing;

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        public event EventHandler<DisplayingOptionsDialogEventArgs> DisplayingOptionsDialog;

        public event EventHandler<DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged;

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;

        public event EventHandler<FabricationPartBrowserChangedEventArgs> FabricationPartBrowserChanged;

        public event EventHandler<FormulaEditingEventArgs> FormulaEditing;

        public event EventHandler<IdlingEventArgs> Idling;

        public event EventHandler<TransferredProjectStandardsEventArgs> TransferredProjectStandards;

        public event EventHandler<TransferringProjectStandardsEventArgs> TransferringProjectStandards;

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;

        public event EventHandler<ViewActivatingEventArgs> ViewActivating;

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            if (id == null || !_panes.TryGetValue(id, out var pane))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The dockable pane is not registered.");
            }

            return pane;
        }

        public bool CanPostCommand(RevitCommandId commandId)
        {
            return commandId != null;
        }

        public void PostCommand(RevitCommandId commandId)
        {
            if (commandId == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(commandId));
            }

            PostedCommands.Add(commandId);
            _pending.Enqueue(commandId);
        }

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            foreach (Document document in Application.Documents)
            {
                if (string.Equals(document.PathName, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    ActiveUIDocument = new UIDocument(document);
                    return ActiveUIDocument;
                }
            }

            throw new Autodesk.Revit.Exceptions.ArgumentException("The file is not open in the session: " + fileName);
        }

        /// <summary>The host calls this when it is idle: it runs the commands posted, then raises Idling.</summary>
        public IdlingEventArgs RaiseIdling()
        {
            while (_pending.Count > 0)
            {
                _pending.Dequeue().Run();
            }

            var args = new IdlingEventArgs();
            Autodesk.Revit.ApplicationServices.EventRaiser.Raise(Idling, this, args, nameof(Idling));
            return args;
        }

        internal void RaiseViewActivating(ViewActivatingEventArgs args)
        {
            Autodesk.Revit.ApplicationServices.EventRaiser.Raise(ViewActivating, this, args, nameof(ViewActivating));
        }

        internal void RaiseViewActivated(ViewActivatedEventArgs args)
        {
            Autodesk.Revit.ApplicationServices.EventRaiser.Raise(ViewActivated, this, args, nameof(ViewActivated));
        }

        internal void RaiseDockableFrameVisibilityChanged(DockableFrameVisibilityChangedEventArgs args)
        {
            Autodesk.Revit.ApplicationServices.EventRaiser.Raise(DockableFrameVisibilityChanged, this, args, nameof(DockableFrameVisibilityChanged));
        }

        internal void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (id == null || provider == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(id == null ? nameof(id) : nameof(provider));
            }

            if (_panes.ContainsKey(id))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A dockable pane with this id is already registered.");
            }

            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            _panes.Add(id, new DockablePane(this, id, title, data));
        }
    }
}
