/*
 * Attaches and detaches handlers for Revit UI-level and application-level events, the AppDomain
 * assembly resolver and an OpeningUpdater change event. It also raises two events of its own that
 * report when the active document changes. RegisterStart must run before the other wrappers,
 * because it creates the _cmdAid object whose UiCtrlApp or CtrlApp most of them dereference. The
 * private view-activation handlers turn Revit's ViewActivating and ViewActivated into
 * ActiveDocumentSwitching and ActiveDocumentSwitched, raised only when the document behind the
 * view changes. UnregisterStart detaches the startup handlers by passing the same static method
 * groups used to attach them.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Common;
using Detection;
using RevitCommon;

// ReSharper disable once CheckNamespace
namespace MainUi
{
    /// <summary>
    /// Everything here is static, so one shared set of subscriptions and one _cmdAid exist for the
    /// class. Every method carries MethodImplOptions.NoInlining, so each wrapper stays its own call
    /// frame and the JIT does not fold it into its caller.
    /// </summary>
    public static class RevitEventManager
    {
        #region 基础功能

        /// <summary>
        /// Null until RegisterStart assigns it. Any wrapper that reads _cmdAid.UiCtrlApp or
        /// _cmdAid.CtrlApp before then throws a NullReferenceException. A second RegisterStart call
        /// replaces it with a new instance.
        /// </summary>
        private static CmdAid _cmdAid;
        /// <summary>
        /// Raised by RevitEventManager_ViewActivated after a view of a different document becomes
        /// active. Subscribers are added only through RegisterActiveDocumentSwitched. The sender
        /// passed to them is the UIControlledApplication, not Revit's own sender.
        /// </summary>
        static event EventHandler<ActiveDocumentSwitchedEventArgs> ActiveDocumentSwitched;
        /// <summary>
        /// Raised by RevitEventManager_ViewActivating before the view changes, when the outgoing
        /// and incoming views belong to different documents. Subscribers are added only through
        /// RegisterActiveDocumentSwitching.
        /// </summary>
        static event EventHandler<ActiveDocumentSwitchingEventArgs> ActiveDocumentSwitching;
        #region Register

        /// <summary>
        /// Startup entry point. It wraps the UIControlledApplication in a new CmdAid, then
        /// subscribes a fixed set of handlers. The assignment must come first, because every
        /// Register call below except RegisterAssemblyResolve reads _cmdAid. Calling this twice
        /// adds each handler a second time, so every hooked event would then run its handler twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterStart( UIControlledApplication uiCtrlApp)
        {
            _cmdAid = new CmdAid(uiCtrlApp);
            #region 注册事件
            // Hooked before anything else, so it is active for every later step. AssemblyResolve
            // is AppDomain-wide and does not depend on _cmdAid.
            RegisterAssemblyResolve(RevitEventHandler.AssemblyResolve);
            RegisterDockableFrameVisibilityChanged(
                RevitEventHandler.DockableFrameVisibilityChanged);
            RegisterDocumentCreated(RevitEventHandler.DocumentCreated);
            RegisterDocumentOpened(RevitEventHandler.DocumentOpened);
            RegisterDocumentClosing(RevitEventHandler.DocumentClosing);
            RegisterDocumentClosed(RevitEventHandler.DocumentClosed);


            RegisterApplicationClosing(RevitEventHandler.ApplicationClosing);

            // The two view events go to this class's private handlers rather than to
            // RevitEventHandler. Those handlers are the only source of the ActiveDocumentSwitching
            // and ActiveDocumentSwitched events subscribed a few steps below.
            RegisterViewActivated(RevitEventManager_ViewActivated);
            RegisterViewActivating(RevitEventManager_ViewActivating);

            RegisterDocumentChanged(RevitEventHandler.DocumentChanged);
            // This subscribes to an event on the shared OpeningUpdater instance, not to a Revit
            // event. RevitEventHandler.RefreshOpeningLinkageButtonState then runs each time
            // RegisterChanged fires.
            Singleton<OpeningUpdater>.Instance.RegisterChanged
                += RevitEventHandler.RefreshOpeningLinkageButtonState;

            // These attach to this class's own events. They only fire once the view-activation
            // handlers registered above raise them.
            RegisterActiveDocumentSwitching(RevitEventHandler.ActiveDocumentSwitching);
            RegisterActiveDocumentSwitched(RevitEventHandler.ActiveDocumentSwitched);
            // Revit raises Idling repeatedly while it is idle, so RevitEventHandler.Idling runs
            // many times per session.
            RegisterIdling(RevitEventHandler.Idling);

            #endregion
        }

        /// <summary>
        /// Detaches the handlers attached at startup. Removal goes through the _cmdAid stored by
        /// RegisterStart, so RegisterStart must have run first. Each removal passes the same static
        /// method group as the matching add. Delegates built from the same static method compare
        /// equal, so the startup subscription is the one removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterStart( UIControlledApplication uiCtrlApp)
        {
            UnregisterAssemblyResolve(RevitEventHandler.AssemblyResolve);
            UnregisterDockableFrameVisibilityChanged(
                RevitEventHandler.DockableFrameVisibilityChanged);
            UnregisterDocumentCreated(RevitEventHandler.DocumentCreated);
            UnregisterDocumentOpened(RevitEventHandler.DocumentOpened);
            UnregisterDocumentClosing(RevitEventHandler.DocumentClosing);
            UnregisterDocumentClosed(RevitEventHandler.DocumentClosed);


            UnregisterApplicationClosing(RevitEventHandler.ApplicationClosing);

            UnregisterViewActivated(RevitEventManager_ViewActivated);
            UnregisterViewActivating(RevitEventManager_ViewActivating);

            // Uses -= on the singleton's event with the same method group, so the updater stops
            // calling the button-refresh handler from this point on.
            Singleton<OpeningUpdater>.Instance.RegisterChanged
                -= RevitEventHandler.RefreshOpeningLinkageButtonState;

            UnregisterActiveDocumentSwitching(RevitEventHandler.ActiveDocumentSwitching);
            UnregisterActiveDocumentSwitched(RevitEventHandler.ActiveDocumentSwitched);
            UnregisterIdling(RevitEventHandler.Idling);
        }

        #endregion

        #region UIControlledApplication

        #region ApplicationClosing

        /// <summary>
        /// The wrappers from here down to the private view handlers add to or remove from
        /// _cmdAid.UiCtrlApp. Each += adds one more invocation, so registering the same handler
        /// twice makes it run twice per event, and each -= removes one copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterApplicationClosing(
            EventHandler<ApplicationClosingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.ApplicationClosing += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterApplicationClosing(
            EventHandler<ApplicationClosingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.ApplicationClosing -= action;
        }

        #endregion

        #region DialogBoxShowing

        /// <summary>
        /// RegisterStart does not call this wrapper, nor the DisplayingOptionsDialog,
        /// DockableFrameFocusChanged, FabricationPartBrowserChanged, FormulaEditing and
        /// project-standards wrappers that follow. They are exposed for callers elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDialogBoxShowing(
            EventHandler<DialogBoxShowingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DialogBoxShowing += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDialogBoxShowing(
            EventHandler<DialogBoxShowingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DialogBoxShowing -= action;
        }

        #endregion

        #region DisplayingOptionsDialog

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDisplayingOptionsDialog(
            EventHandler<DisplayingOptionsDialogEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DisplayingOptionsDialog += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDisplayingOptionsDialog(
            EventHandler<DisplayingOptionsDialogEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DisplayingOptionsDialog -= action;
        }

        #endregion

        #region DockableFrameFocusChanged

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDockableFrameFocusChanged(
            EventHandler<DockableFrameFocusChangedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DockableFrameFocusChanged += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDockableFrameFocusChanged(
            EventHandler<DockableFrameFocusChangedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DockableFrameFocusChanged -= action;
        }

        #endregion

        #region DockableFrameVisibilityChanged

        /// <summary>
        /// RegisterStart and UnregisterStart call this pair with
        /// RevitEventHandler.DockableFrameVisibilityChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDockableFrameVisibilityChanged(
            EventHandler<DockableFrameVisibilityChangedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DockableFrameVisibilityChanged += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDockableFrameVisibilityChanged(
            EventHandler<DockableFrameVisibilityChangedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.DockableFrameVisibilityChanged -= action;
        }

        #endregion

        #region FabricationPartBrowserChanged

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFabricationPartBrowserChanged(
            EventHandler<FabricationPartBrowserChangedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.FabricationPartBrowserChanged += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFabricationPartBrowserChanged(
            EventHandler<FabricationPartBrowserChangedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.FabricationPartBrowserChanged -= action;
        }

        #endregion

        #region FormulaEditing

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFormulaEditing(EventHandler<FormulaEditingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.FormulaEditing += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFormulaEditing(EventHandler<FormulaEditingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.FormulaEditing -= action;
        }

        #endregion

        #region Idling

        /// <summary>
        /// RegisterStart passes RevitEventHandler.Idling here, and UnregisterStart removes it
        /// through the matching Unregister wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterIdling(EventHandler<IdlingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.Idling += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterIdling(EventHandler<IdlingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.Idling -= action;
        }

        #endregion

        #region TransferredProjectStandards

        /// <summary>
        /// The two project-standards wrappers cover the events before and after a transfer. Neither
        /// is attached at startup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterTransferredProjectStandards(
            EventHandler<TransferredProjectStandardsEventArgs> action)
        {
            _cmdAid.UiCtrlApp.TransferredProjectStandards += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterTransferredProjectStandards(
            EventHandler<TransferredProjectStandardsEventArgs> action)
        {
            _cmdAid.UiCtrlApp.TransferredProjectStandards -= action;
        }

        #endregion

        #region TransferringProjectStandards

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterTransferringProjectStandards(
            EventHandler<TransferringProjectStandardsEventArgs> action)
        {
            _cmdAid.UiCtrlApp.TransferringProjectStandards += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterTransferringProjectStandards(
            EventHandler<TransferringProjectStandardsEventArgs> action)
        {
            _cmdAid.UiCtrlApp.TransferringProjectStandards -= action;
        }

        #endregion

        #region ViewActivated

        /// <summary>
        /// RegisterStart routes this event to RevitEventManager_ViewActivated, which derives
        /// ActiveDocumentSwitched from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterViewActivated(EventHandler<ViewActivatedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.ViewActivated += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterViewActivated(EventHandler<ViewActivatedEventArgs> action)
        {
            _cmdAid.UiCtrlApp.ViewActivated -= action;
        }

        #endregion

        #region ViewActivating

        /// <summary>
        /// RegisterStart routes this event to RevitEventManager_ViewActivating, which derives
        /// ActiveDocumentSwitching from it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterViewActivating(EventHandler<ViewActivatingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.ViewActivating += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterViewActivating(EventHandler<ViewActivatingEventArgs> action)
        {
            _cmdAid.UiCtrlApp.ViewActivating -= action;
        }

        #endregion


        /// <summary>
        /// Raises ActiveDocumentSwitched after a view activates, but only when the document behind
        /// it differs from the one behind the previous view. PreviousActiveView can be null, for
        /// example for the first view shown; previousDoc is then null and previousDoc?.PathName
        /// yields null for the first comparison. When both path names match, titles are compared as
        /// a second test. That test separates documents sharing a PathName, such as two never-saved
        /// projects titled Project1 and Project2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RevitEventManager_ViewActivated(object sender, ViewActivatedEventArgs e)
        {
            var previousDoc = e.PreviousActiveView?.Document;
            var currentDoc = e.CurrentActiveView.Document;
            if (previousDoc?.PathName != currentDoc.PathName)
            {
                // The original Revit arguments travel in innerEventArgs, so subscribers can still
                // read the views involved even though the sender is the UIControlledApplication.
                ActiveDocumentSwitched?.Invoke(_cmdAid.UiCtrlApp, new ActiveDocumentSwitchedEventArgs(previousDoc, currentDoc) { innerEventArgs = e });
            }
            else
            {
                // Reached only when the path names match. OrdinalEquals from Common decides
                // whether the titles count as equal, and a mismatch raises the same event as a
                // path change.
                if (!currentDoc.Title.OrdinalEquals(previousDoc?.Title, false))
                {

                    ActiveDocumentSwitched?.Invoke(_cmdAid.UiCtrlApp, new ActiveDocumentSwitchedEventArgs(previousDoc, currentDoc) { innerEventArgs = e });
                }
            }
        }

        /// <summary>
        /// Raises ActiveDocumentSwitching before a view activates. Here CurrentActiveView is the
        /// outgoing view and NewActiveView the incoming one, which is why they feed previousDoc and
        /// currentDoc. Unlike the ViewActivated handler, sameness here is decided by
        /// Document.IsSame, not by path name and title.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RevitEventManager_ViewActivating(object sender, ViewActivatingEventArgs e)
        {
            var previousDoc = e.CurrentActiveView?.Document;
            var currentDoc = e.NewActiveView.Document;
            if (previousDoc != null) DocInfoManager.TryGetGuid(previousDoc, out var gguid);
            // A null previousDoc, as when no view is active yet, counts as a switch, so the event
            // is raised for it too.
            if (previousDoc == null || !currentDoc.IsSame(previousDoc))
            {
                ActiveDocumentSwitching?.Invoke(_cmdAid.UiCtrlApp, new ActiveDocumentSwitchingEventArgs(previousDoc, currentDoc) { innerEventArgs = e });
            }
        }

        #endregion


        /// <summary>
        /// Adds to the current AppDomain's AssemblyResolve, which .NET raises when normal probing
        /// cannot find an assembly. No _cmdAid is needed, so this can be called before
        /// RegisterStart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterAssemblyResolve(ResolveEventHandler func)
        {
            AppDomain.CurrentDomain.AssemblyResolve += func;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterAssemblyResolve(ResolveEventHandler func)
        {
            AppDomain.CurrentDomain.AssemblyResolve -= func;
        }

        /// <summary>
        /// The own-event wrappers need no _cmdAid. They only change the subscriber list that the
        /// private view handlers invoke through ?.Invoke, which does nothing while that list is
        /// empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterActiveDocumentSwitched(
            EventHandler<ActiveDocumentSwitchedEventArgs> action)
        {
            ActiveDocumentSwitched += action;
        }

        /// <summary>
        /// Removes the last matching delegate from the list. If none matches, the list is left
        /// unchanged and no error is raised.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterActiveDocumentSwitched(EventHandler<ActiveDocumentSwitchedEventArgs> action)
        {
            ActiveDocumentSwitched -= action;
        }
        /// <summary>
        /// Subscribers here run before the active view changes, while ActiveDocumentSwitched
        /// subscribers run after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterActiveDocumentSwitching(
            EventHandler<ActiveDocumentSwitchingEventArgs> action)
        {
            ActiveDocumentSwitching += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterActiveDocumentSwitching(EventHandler<ActiveDocumentSwitchingEventArgs> action)
        {
            ActiveDocumentSwitching -= action;
        }
        #region UIApplication

        #region ApplicationInitialized

        /// <summary>
        /// From here on, the wrappers target _cmdAid.CtrlApp, the application-level object, rather
        /// than the UI object. The same rule applies: one add means one extra run per event.
        /// RegisterStart does not attach ApplicationInitialized.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterApplicationInitialized(
            EventHandler<ApplicationInitializedEventArgs> action)
        {
            _cmdAid.CtrlApp.ApplicationInitialized += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterApplicationInitialized(
            EventHandler<ApplicationInitializedEventArgs> action)
        {
            _cmdAid.CtrlApp.ApplicationInitialized -= action;
        }

        #endregion

        #region DocumentChanged

        /// <summary>
        /// RegisterStart passes RevitEventHandler.DocumentChanged here. Revit raises
        /// DocumentChanged after document changes are committed, undone or redone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentChanged(EventHandler<DocumentChangedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentChanged += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentChanged(
            EventHandler<DocumentChangedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentChanged -= action;
        }

        #endregion


        #region DocumentClosed

        /// <summary>
        /// RegisterStart hooks DocumentClosing and DocumentClosed together, so RevitEventHandler
        /// code runs both before and after a document closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentClosed(EventHandler<DocumentClosedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentClosed += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentClosed(EventHandler<DocumentClosedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentClosed -= action;
        }

        #endregion

        #region DocumentClosing

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentClosing(EventHandler<DocumentClosingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentClosing += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentClosing(EventHandler<DocumentClosingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentClosing -= action;
        }

        #endregion

        #region DocumentCreated

        /// <summary>
        /// Both DocumentCreated and DocumentOpened are hooked at startup, so new and existing
        /// documents each reach a RevitEventHandler method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentCreated(EventHandler<DocumentCreatedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentCreated += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentCreated(EventHandler<DocumentCreatedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentCreated -= action;
        }

        #endregion

        #region DocumentCreating

        /// <summary>
        /// The "-ing" variants, such as DocumentCreating and DocumentOpening, fire before their
        /// operation. They are exposed for callers elsewhere, and RegisterStart does not attach
        /// them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentCreating(EventHandler<DocumentCreatingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentCreating += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentCreating(
            EventHandler<DocumentCreatingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentCreating -= action;
        }

        #endregion

        #region DocumentOpened

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentOpened(EventHandler<DocumentOpenedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentOpened += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentOpened(EventHandler<DocumentOpenedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentOpened -= action;
        }

        #endregion

        #region DocumentOpening

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentOpening(EventHandler<DocumentOpeningEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentOpening += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentOpening(
            EventHandler<DocumentOpeningEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentOpening -= action;
        }

        #endregion

        #region DocumentPrinted

        /// <summary>
        /// The printing wrappers come in before/after pairs. A caller that attaches through one
        /// must detach through its matching Unregister wrapper with an equal delegate for the
        /// removal to match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentPrinted(EventHandler<DocumentPrintedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentPrinted += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentPrinted(
            EventHandler<DocumentPrintedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentPrinted -= action;
        }

        #endregion

        #region DocumentPrinting

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentPrinting(EventHandler<DocumentPrintingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentPrinting += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentPrinting(
            EventHandler<DocumentPrintingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentPrinting -= action;
        }

        #endregion

        #region DocumentSaved

        /// <summary>
        /// None of the save-related wrappers are used by RegisterStart, so any handler attached
        /// through them is owned by its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentSaved(EventHandler<DocumentSavedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSaved += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentSaved(EventHandler<DocumentSavedEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSaved -= action;
        }

        #endregion

        #region DocumentSavedAs

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentSavedAs(EventHandler<DocumentSavedAsEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSavedAs += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentSavedAs(
            EventHandler<DocumentSavedAsEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSavedAs -= action;
        }

        #endregion

        #region DocumentSaving

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentSaving(EventHandler<DocumentSavingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSaving += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentSaving(EventHandler<DocumentSavingEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSaving -= action;
        }

        #endregion

        #region DocumentSavingAs

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentSavingAs(EventHandler<DocumentSavingAsEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSavingAs += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentSavingAs(
            EventHandler<DocumentSavingAsEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSavingAs -= action;
        }

        #endregion

        #region DocumentSynchronizedWithCentral

        /// <summary>
        /// These are the worksharing synchronization wrappers. Like the other optional wrappers,
        /// they need RegisterStart to have set _cmdAid first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentSynchronizedWithCentral(
            EventHandler<DocumentSynchronizedWithCentralEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSynchronizedWithCentral += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentSynchronizedWithCentral(
            EventHandler<DocumentSynchronizedWithCentralEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSynchronizedWithCentral -= action;
        }

        #endregion

        #region DocumentSynchronizingWithCentral

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterDocumentSynchronizingWithCentral(
            EventHandler<DocumentSynchronizingWithCentralEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSynchronizingWithCentral += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterDocumentSynchronizingWithCentral(
            EventHandler<DocumentSynchronizingWithCentralEventArgs> action)
        {
            _cmdAid.CtrlApp.DocumentSynchronizingWithCentral -= action;
        }

        #endregion

        #region ElementTypeDuplicated

        /// <summary>
        /// ElementTypeDuplicated and ElementTypeDuplicating form a before/after pair and are not
        /// attached at startup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterElementTypeDuplicated(
            EventHandler<ElementTypeDuplicatedEventArgs> action)
        {
            _cmdAid.CtrlApp.ElementTypeDuplicated += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterElementTypeDuplicated(
            EventHandler<ElementTypeDuplicatedEventArgs> action)
        {
            _cmdAid.CtrlApp.ElementTypeDuplicated -= action;
        }

        #endregion

        #region ElementTypeDuplicating

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterElementTypeDuplicating(
            EventHandler<ElementTypeDuplicatingEventArgs> action)
        {
            _cmdAid.CtrlApp.ElementTypeDuplicating += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterElementTypeDuplicating(
            EventHandler<ElementTypeDuplicatingEventArgs> action)
        {
            _cmdAid.CtrlApp.ElementTypeDuplicating -= action;
        }

        #endregion

        #region FailuresProcessing

        /// <summary>
        /// Exposed for callers elsewhere and not attached at startup. The action is passed straight
        /// to the CtrlApp event without any check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFailuresProcessing(
            EventHandler<FailuresProcessingEventArgs> action)
        {
            _cmdAid.CtrlApp.FailuresProcessing += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFailuresProcessing(
            EventHandler<FailuresProcessingEventArgs> action)
        {
            _cmdAid.CtrlApp.FailuresProcessing -= action;
        }

        #endregion

        #region FamilyLoadedIntoDocument

        /// <summary>
        /// The family-loading pair covers loads into a document before and after they happen.
        /// Neither is attached at startup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFamilyLoadedIntoDocument(
            EventHandler<FamilyLoadedIntoDocumentEventArgs> action)
        {
            _cmdAid.CtrlApp.FamilyLoadedIntoDocument += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFamilyLoadedIntoDocument(
            EventHandler<FamilyLoadedIntoDocumentEventArgs> action)
        {
            _cmdAid.CtrlApp.FamilyLoadedIntoDocument -= action;
        }

        #endregion

        #region FamilyLoadingIntoDocument

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFamilyLoadingIntoDocument(
            EventHandler<FamilyLoadingIntoDocumentEventArgs> action)
        {
            _cmdAid.CtrlApp.FamilyLoadingIntoDocument += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFamilyLoadingIntoDocument(
            EventHandler<FamilyLoadingIntoDocumentEventArgs> action)
        {
            _cmdAid.CtrlApp.FamilyLoadingIntoDocument -= action;
        }

        #endregion

        #region FileExported

        /// <summary>
        /// The file import and export wrappers follow the same add/remove pattern and are not
        /// attached at startup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFileExported(EventHandler<FileExportedEventArgs> action)
        {
            _cmdAid.CtrlApp.FileExported += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFileExported(EventHandler<FileExportedEventArgs> action)
        {
            _cmdAid.CtrlApp.FileExported -= action;
        }

        #endregion

        #region FileExporting

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFileExporting(EventHandler<FileExportingEventArgs> action)
        {
            _cmdAid.CtrlApp.FileExporting += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFileExporting(EventHandler<FileExportingEventArgs> action)
        {
            _cmdAid.CtrlApp.FileExporting -= action;
        }

        #endregion

        #region FileImported

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFileImported(EventHandler<FileImportedEventArgs> action)
        {
            _cmdAid.CtrlApp.FileImported += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFileImported(EventHandler<FileImportedEventArgs> action)
        {
            _cmdAid.CtrlApp.FileImported -= action;
        }

        #endregion

        #region FileImporting

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterFileImporting(EventHandler<FileImportingEventArgs> action)
        {
            _cmdAid.CtrlApp.FileImporting += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterFileImporting(EventHandler<FileImportingEventArgs> action)
        {
            _cmdAid.CtrlApp.FileImporting -= action;
        }

        #endregion

        #region LinkedResourceOpened

        /// <summary>
        /// The linked-resource pair covers the opening of linked resources before and after it
        /// happens. Neither is used by RegisterStart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterLinkedResourceOpened(
            EventHandler<LinkedResourceOpenedEventArgs> action)
        {
            _cmdAid.CtrlApp.LinkedResourceOpened += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterLinkedResourceOpened(
            EventHandler<LinkedResourceOpenedEventArgs> action)
        {
            _cmdAid.CtrlApp.LinkedResourceOpened -= action;
        }

        #endregion

        #region LinkedResourceOpening

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterLinkedResourceOpening(
            EventHandler<LinkedResourceOpeningEventArgs> action)
        {
            _cmdAid.CtrlApp.LinkedResourceOpening += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterLinkedResourceOpening(
            EventHandler<LinkedResourceOpeningEventArgs> action)
        {
            _cmdAid.CtrlApp.LinkedResourceOpening -= action;
        }

        #endregion

        #region ProgressChanged

        /// <summary>
        /// ProgressChanged can fire many times during one long operation, so every handler attached
        /// here runs on each of those calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterProgressChanged(EventHandler<ProgressChangedEventArgs> action)
        {
            _cmdAid.CtrlApp.ProgressChanged += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterProgressChanged(
            EventHandler<ProgressChangedEventArgs> action)
        {
            _cmdAid.CtrlApp.ProgressChanged -= action;
        }

        #endregion

        #region ViewPrinted

        /// <summary>
        /// The view-printing pair mirrors the document-printing pair, but covers single views.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterViewPrinted(EventHandler<ViewPrintedEventArgs> action)
        {
            _cmdAid.CtrlApp.ViewPrinted += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterViewPrinted(EventHandler<ViewPrintedEventArgs> action)
        {
            _cmdAid.CtrlApp.ViewPrinted -= action;
        }

        #endregion

        #region ViewPrinting

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterViewPrinting(EventHandler<ViewPrintingEventArgs> action)
        {
            _cmdAid.CtrlApp.ViewPrinting += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterViewPrinting(EventHandler<ViewPrintingEventArgs> action)
        {
            _cmdAid.CtrlApp.ViewPrinting -= action;
        }

        #endregion

        #region WorksharedOperationProgressChanged

        /// <summary>
        /// Last wrapper pair. As with every CtrlApp wrapper, calling it before RegisterStart
        /// throws, because _cmdAid is still null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterWorksharedOperationProgressChanged(
            EventHandler<WorksharedOperationProgressChangedEventArgs> action)
        {
            _cmdAid.CtrlApp.WorksharedOperationProgressChanged += action;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnregisterWorksharedOperationProgressChanged(
            EventHandler<WorksharedOperationProgressChangedEventArgs> action)
        {
            _cmdAid.CtrlApp.WorksharedOperationProgressChanged -= action;
        }

        #endregion

        #endregion

        #endregion
    }
}
