/*
 * Finds or creates a group in a Revit shared-parameter definition file, after checking that the
 * file is not null and the name is not null or empty.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public static class DefinitionFileUtils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DefinitionGroup GetGroup(DefinitionFile definitionFile, string groupName)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(definitionFile, nameof(definitionFile));
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(groupName, nameof(groupName));
            // Returns the first group whose name matches through OrdinalEquals with the true flag,
            // or null when none matches.
            return definitionFile.Groups.FirstOrDefault(a => a.Name.OrdinalEquals(groupName, true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DefinitionGroup CreateGroup(DefinitionFile definitionFile, string groupName)
        {
            Common.ArgumentHelperExtensions.AssertNotNull(definitionFile, nameof(definitionFile));
            Common.ArgumentHelperExtensions.AssertNotNullOrEmpty(groupName, nameof(groupName));
            // Nothing is looked up first, so a get-or-create caller should try GetGroup before
            // calling this.
            return definitionFile.Groups.Create(groupName);
        }
    }
}
