/*
 * Answers two questions about a link type, using the document that owns it: which placed link
 * instances use it, and whether it is loaded.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public static class RevitLinkTypeUtils
    {
        /// <summary>
        /// Returns all the instance of the specified link type in the model
        /// </summary>
        public static IList<RevitLinkInstance> GetInstances(RevitLinkType linkType)
        {
            linkType.AssertNotNull(nameof(linkType));

            var instances = linkType.Document.GetLinkInstances();

            var results = new List<RevitLinkInstance>();
            // Instances are matched by type id, so the result is an empty list when none are
            // placed.
            foreach (var linkInstance in instances)
            {
                var typeId = linkInstance.GetTypeId();
                if (linkType.Id == typeId)
                    results.Add(linkInstance);
            }

            return results;
        }

        public static bool IsLoaded(RevitLinkType linkType)
        {
            linkType.AssertNotNull(nameof(linkType));
            // Delegates to Revit's static check, which takes the owning document and the type id.
            return RevitLinkType.IsLoaded(linkType.Document, linkType.Id);
        }
    }
}
