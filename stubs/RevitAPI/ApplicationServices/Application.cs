// Stand-in for the host's Autodesk.Revit.ApplicationServices.Application (RevitAPI):
// the session: its open documents, language and version, and the document events.
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application()
        {
            Documents = new DocumentSet();
        }

        /// <summary>The documents open in the session; the host inserts those it opens.</summary>
        public DocumentSet Documents { get; }

        /// <summary>The host's user interface language; the host may set it.</summary>
        public LanguageType Language { get; set; } = LanguageType.Chinese_Simplified;

        public string VersionNumber { get; set; } = "2019";

        public string SharedParametersFilename { get; set; } = string.Empty;

        public bool IsValidObject => true;

        public DefinitionFile OpenSharedParameterFile()
        {
            return DefinitionFile.Open(SharedParametersFilename);
        }

        /// <summary>
        /// Gives the open document of that path. The stand-in holds its models in memory and
        /// cannot read the host's model files, so a model must be open in the session already.
        /// </summary>
        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            if (modelPath == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(modelPath));
            }

            foreach (Document document in Documents)
            {
                if (string.Equals(document.PathName, modelPath.UserVisiblePath, StringComparison.OrdinalIgnoreCase))
                {
                    return document;
                }
            }

            throw new Autodesk.Revit.Exceptions.InvalidOperationException(
                "The model file cannot be read here: " + modelPath.UserVisiblePath);
        }

        /// <summary>
        /// Writes the part atom (the XML that lists a family's types) of a family file. The stand-in
        /// cannot read the host's binary family files; it reads a family file given as its part atom XML.
        /// </summary>
        public void ExtractPartAtomFromFamilyFile(string familyFilePath, string xmlFilePath)
        {
            if (string.IsNullOrEmpty(familyFilePath) || !File.Exists(familyFilePath))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family file does not exist: " + familyFilePath);
            }

            var text = File.ReadAllText(familyFilePath);
            if (!text.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The family file cannot be read here: " + familyFilePath);
            }

            File.WriteAllText(xmlFilePath, text);
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

        public event EventHandler<DocumentCreatingEventArgs> DocumentCreating;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;

        public event EventHandler<DocumentPrintedEventArgs> DocumentPrinted;

        public event EventHandler<DocumentPrintingEventArgs> DocumentPrinting;

        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;

        public event EventHandler<DocumentSavedAsEventArgs> DocumentSavedAs;

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;

        public event EventHandler<DocumentSynchronizedWithCentralEventArgs> DocumentSynchronizedWithCentral;

        public event EventHandler<DocumentSynchronizingWithCentralEventArgs> DocumentSynchronizingWithCentral;

        public event EventHandler<ElementTypeDuplicatedEventArgs> ElementTypeDuplicated;

        public event EventHandler<ElementTypeDuplicatingEventArgs> ElementTypeDuplicating;

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        public event EventHandler<FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument;

        public event EventHandler<FamilyLoadingIntoDocumentEventArgs> FamilyLoadingIntoDocument;

        public event EventHandler<FileExportedEventArgs> FileExported;

        public event EventHandler<FileExportingEventArgs> FileExporting;

        public event EventHandler<FileImportedEventArgs> FileImported;

        public event EventHandler<FileImportingEventArgs> FileImporting;

        public event EventHandler<LinkedResourceOpenedEventArgs> LinkedResourceOpened;

        public event EventHandler<LinkedResourceOpeningEventArgs> LinkedResourceOpening;

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public event EventHandler<ViewPrintedEventArgs> ViewPrinted;

        public event EventHandler<ViewPrintingEventArgs> ViewPrinting;

        public event EventHandler<WorksharedOperationProgressChangedEventArgs> WorksharedOperationProgressChanged;

        public void RaiseDocumentChanged(DocumentChangedEventArgs args)
        {
            EventRaiser.Raise(DocumentChanged, this, args, nameof(DocumentChanged));
        }

        public void RaiseDocumentOpened(DocumentOpenedEventArgs args)
        {
            EventRaiser.Raise(DocumentOpened, this, args, nameof(DocumentOpened));
        }
    }
}
