/*
 * Exposes DefinitionGroupUtils' lookup and creation of definitions as extension methods on
 * DefinitionGroup, passing arguments through unchanged so that all checks happen in
 * DefinitionGroupUtils.
 */
using Autodesk.Revit.DB;

namespace RevitCommon {
    public static class DefinitionGroupExtensions {
        public static Definition GetDefinition(
            this DefinitionGroup definitionGroup,
            string definitionName) {
            return DefinitionGroupUtils.GetDefinition(definitionGroup, definitionName);
        }

        public static Definition CreateDefinition(
            this DefinitionGroup definitionGroup,
            ExternalDefinitionCreationOptions option) {
            return DefinitionGroupUtils.CreateDefinition(definitionGroup, option);
        }
    }
}
