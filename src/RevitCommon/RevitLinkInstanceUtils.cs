/*
 * Resolves a link instance to its RevitLinkType element in the host document, then builds
 * file-reference, load-state and unload helpers on that lookup. GetRevitLinkType returns null if
 * the type element is not a RevitLinkType, and GetExternalFileReference passes that null on.
 */
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public static class RevitLinkInstanceUtils
    {
        public static RevitLinkType GetRevitLinkType(RevitLinkInstance linkInstance)
        {
            linkInstance.AssertNotNull(nameof(linkInstance));

            var linkTypeId = linkInstance.GetTypeId();
            // The as cast yields null rather than throwing when the element is missing or of
            // another type.
            var linkType = linkInstance.Document.GetElement(linkTypeId) as RevitLinkType;

            return linkType;
        }

        public static ExternalFileReference GetExternalFileReference(RevitLinkInstance linkInstance)
        {
            linkInstance.AssertNotNull(nameof(linkInstance));

            var linkType = GetRevitLinkType(linkInstance);
            return linkType?.GetExternalFileReference();
        }

        public static bool IsLoaded(RevitLinkInstance linkInstance)
        {
            linkInstance.AssertNotNull(nameof(linkInstance));

            var linkType = GetRevitLinkType(linkInstance);
            // A null link type is handed on unchecked; RevitLinkTypeUtils.IsLoaded asserts it is
            // not null.
            return RevitLinkTypeUtils.IsLoaded(linkType);
        }

        public static void Unload(RevitLinkInstance linkInstance, ISaveSharedCoordinatesCallback callback = null)
        {
            linkInstance.AssertNotNull(nameof(linkInstance));

            // With no link document there is nothing loaded to unload, so this returns early.
            if (linkInstance.GetLinkDocument() == null)
                return;

            var linkType = linkInstance.Document.GetElement(linkInstance.GetTypeId()) as RevitLinkType;
            // A null callback, the default, is passed straight to RevitLinkType.Unload.
            linkType?.Unload(callback);
        }
    }
}
