/*
 * Looks up and creates definitions inside a shared-parameter definition group, asserting every
 * argument first; DefinitionGroupExtensions forwards its calls here.
 */
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon {
    public static class DefinitionGroupUtils {
        public static Definition GetDefinition(
            DefinitionGroup definitionGroup,
            string definitionName) {
            definitionGroup.AssertNotNull(nameof(definitionGroup));
            // Empty names are rejected here, before the Definitions indexer runs.
            definitionName.AssertNotNullOrEmpty(nameof(definitionName));

            return definitionGroup.Definitions[definitionName];
        }

        public static Definition CreateDefinition(
            DefinitionGroup definitionGroup,
            ExternalDefinitionCreationOptions option) {
            definitionGroup.AssertNotNull(nameof(definitionGroup));
            option.AssertNotNull(nameof(option));

            // The definition is created through this group's Definitions collection, so it lands
            // in this group.
            return definitionGroup.Definitions.Create(option);
        }
    }
}
