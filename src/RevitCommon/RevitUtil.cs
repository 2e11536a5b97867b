/*
 * GetAllCulturesNames returns null, so callers get no array.
 */
namespace RevitCommon
{
    public static class RevitUtil
    {
        public static string[] GetAllCulturesNames() { return null; }
    }
}
