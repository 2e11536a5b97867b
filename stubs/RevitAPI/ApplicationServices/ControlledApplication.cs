// Stand-in for the host's Autodesk.Revit.ApplicationServices.ControlledApplication (RevitAPI):
// the application as an add-in sees it at startup; its events are those of the session's Application.
using System;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The document events are passed through to the session's Application, so a handler added here
    /// is called when that Application raises the event. ApplicationInitialized is the exception:
    /// it has its own handler list, and no member of this class invokes it, so this stub never
    /// raises it. Revit raises it once the application has finished initializing.
    /// </summary>
    public class ControlledApplication
    {
        private readonly Application _application;

        public ControlledApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public LanguageType Language => _application.Language;

        public string VersionNumber => _application.VersionNumber;

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged
        {
            add { _application.DocumentChanged += value; }
            remove { _application.DocumentChanged -= value; }
        }

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed
        {
            add { _application.DocumentClosed += value; }
            remove { _application.DocumentClosed -= value; }
        }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing
        {
            add { _application.DocumentClosing += value; }
            remove { _application.DocumentClosing -= value; }
        }

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated
        {
            add { _application.DocumentCreated += value; }
            remove { _application.DocumentCreated -= value; }
        }

        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating
        {
            add { _application.DocumentCreating += value; }
            remove { _application.DocumentCreating -= value; }
        }

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add { _application.DocumentOpened += value; }
            remove { _application.DocumentOpened -= value; }
        }

        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening
        {
            add { _application.DocumentOpening += value; }
            remove { _application.DocumentOpening -= value; }
        }

        public event EventHandler<DocumentPrintedEventArgs> DocumentPrinted
        {
            add { _application.DocumentPrinted += value; }
            remove { _application.DocumentPrinted -= value; }
        }

        public event EventHandler<DocumentPrintingEventArgs> DocumentPrinting
        {
            add { _application.DocumentPrinting += value; }
            remove { _application.DocumentPrinting -= value; }
        }

        public event EventHandler<DocumentSavedEventArgs> DocumentSaved
        {
            add { _application.DocumentSaved += value; }
            remove { _application.DocumentSaved -= value; }
        }

        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs
        {
            add { _application.DocumentSavedAs += value; }
            remove { _application.DocumentSavedAs -= value; }
        }

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving
        {
            add { _application.DocumentSaving += value; }
            remove { _application.DocumentSaving -= value; }
        }

        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs
        {
            add { _application.DocumentSavingAs += value; }
            remove { _application.DocumentSavingAs -= value; }
        }

        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral
        {
            add { _application.DocumentSynchronizedWithCentral += value; }
            remove { _application.DocumentSynchronizedWithCentral -= value; }
        }

        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral
        {
            add { _application.DocumentSynchronizingWithCentral += value; }
            remove { _application.DocumentSynchronizingWithCentral -= value; }
        }

        public event EventHandler<ElementTypeDuplicatedEventArgs> ElementTypeDuplicated
        {
            add { _application.ElementTypeDuplicated += value; }
            remove { _application.ElementTypeDuplicated -= value; }
        }

        public event EventHandler<ElementTypeDuplicatingEventArgs> ElementTypeDuplicating
        {
            add { _application.ElementTypeDuplicating += value; }
            remove { _application.ElementTypeDuplicating -= value; }
        }

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing
        {
            add { _application.FailuresProcessing += value; }
            remove { _application.FailuresProcessing -= value; }
        }

        public event EventHandler<FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument
        {
            add { _application.FamilyLoadedIntoDocument += value; }
            remove { _application.FamilyLoadedIntoDocument -= value; }
        }

        public event EventHandler<FamilyLoadingIntoDocumentEventArgs> FamilyLoadingIntoDocument
        {
            add { _application.FamilyLoadingIntoDocument += value; }
            remove { _application.FamilyLoadingIntoDocument -= value; }
        }

        public event EventHandler<FileExportedEventArgs> FileExported
        {
            add { _application.FileExported += value; }
            remove { _application.FileExported -= value; }
        }

        public event EventHandler<FileExportingEventArgs> FileExporting
        {
            add { _application.FileExporting += value; }
            remove { _application.FileExporting -= value; }
        }

        public event EventHandler<FileImportedEventArgs> FileImported
        {
            add { _application.FileImported += value; }
            remove { _application.FileImported -= value; }
        }

        public event EventHandler<FileImportingEventArgs> FileImporting
        {
            add { _application.FileImporting += value; }
            remove { _application.FileImporting -= value; }
        }

        public event EventHandler<LinkedResourceOpenedEventArgs> LinkedResourceOpened
        {
            add { _application.LinkedResourceOpened += value; }
            remove { _application.LinkedResourceOpened -= value; }
        }

        public event EventHandler<LinkedResourceOpeningEventArgs> LinkedResourceOpening
        {
            add { _application.LinkedResourceOpening += value; }
            remove { _application.LinkedResourceOpening -= value; }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged
        {
            add { _application.ProgressChanged += value; }
            remove { _application.ProgressChanged -= value; }
        }

        public event EventHandler<ViewPrintedEventArgs> ViewPrinted
        {
            add { _application.ViewPrinted += value; }
            remove { _application.ViewPrinted -= value; }
        }

        public event EventHandler<ViewPrintingEventArgs> ViewPrinting
        {
            add { _application.ViewPrinting += value; }
            remove { _application.ViewPrinting -= value; }
        }

        public event EventHandler<WorksharedOperationProgressChangedEventArgs> WorksharedOperationProgressChanged
        {
            add { _application.WorksharedOperationProgressChanged += value; }
            remove { _application.WorksharedOperationProgressChanged -= value; }
        }
    }
}
