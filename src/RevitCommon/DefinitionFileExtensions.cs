/*
 * Exposes the two DefinitionFileUtils group helpers as extension methods on DefinitionFile,
 * passing the arguments through unchanged so that checking and lookup live in one place.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public static class DefinitionFileExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DefinitionGroup GetGroup(this DefinitionFile definitionFile, string groupName)
        {
            // Returns null when no group matches, the same as DefinitionFileUtils.GetGroup.
            return DefinitionFileUtils.GetGroup(definitionFile, groupName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DefinitionGroup CreateGroup(this DefinitionFile definitionFile, string groupName)
        {
            return DefinitionFileUtils.CreateGroup(definitionFile, groupName);
        }
    }
}
