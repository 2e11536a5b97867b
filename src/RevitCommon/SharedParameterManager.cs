/*
 * Finds and creates groups and definitions in the application's shared parameter file, reached
 * through Workspace.App. The file is reopened on each DefinitionFile access, so each method reads
 * it once into a local and works on that. A lookup returns null when the group is absent.
 * CreateDefinition goes through CreateGroup, so the group is created before the definition is
 * added.
 */
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon {
    public static class SharedParameterManager {
        /// <summary>
        /// Setting this changes which file later DefinitionFile reads open.
        /// </summary>
        public static string FileName {
            get => Workspace.App.SharedParametersFilename;
            set => Workspace.App.SharedParametersFilename = value;
        }

        /// <summary>
        /// Every access calls OpenSharedParameterFile again instead of caching the result.
        /// </summary>
        public static DefinitionFile DefinitionFile =>
            Workspace.App.OpenSharedParameterFile();

        public static DefinitionGroup GetGroup(string groupName) {
            groupName.AssertNotNullOrWhiteSpace(nameof(groupName));

            var definitionFile = DefinitionFile;

            return definitionFile.GetGroup(groupName);
        }

        public static Definition GetDefinition(
            string groupName,
            string definitionName) {
            groupName.AssertNotNullOrEmpty(nameof(groupName));
            definitionName.AssertNotNullOrEmpty(nameof(definitionName));

            var definitionFile = DefinitionFile;

            var definitionGroup = definitionFile.GetGroup(groupName);

            // A missing group yields null instead of a definition lookup.
            if (definitionGroup == null) {
                return null;
            }

            return definitionGroup.GetDefinition(definitionName);
        }

        public static DefinitionGroup CreateGroup(string groupName) {
            groupName.AssertNotNullOrEmpty(nameof(groupName));

            var definitionFile = DefinitionFile;

            // The file is asserted because CreateGroup is called on it directly.
            definitionFile.AssertNotNull(nameof(definitionFile));

            return definitionFile.CreateGroup(groupName);
        }

        public static Definition CreateDefinition(
            string groupName,
            ExternalDefinitionCreationOptions option) {
            groupName.AssertNotNullOrEmpty(nameof(groupName));
            option.AssertNotNull(nameof(option));

            // The group is created, not looked up, before the definition is added to it.
            var definitionGroup = CreateGroup(groupName);

            if (definitionGroup == null) {
                return null;
            }

            return definitionGroup.CreateDefinition(option);
        }
    }
}
