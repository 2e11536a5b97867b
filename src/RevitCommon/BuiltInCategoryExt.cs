/*
 * Turns a BuiltInCategory into a short lowercase name by trimming its enum text.
 */
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public static class BuiltInCategoryExt
    {
        public static string Description(this BuiltInCategory bic)
        {
            string fullname = bic.ToString().ToLower();
            // Four leading characters and one trailing character are dropped, so OST_Walls becomes
            // "wall"; names shorter than five characters throw.
            fullname = fullname.Substring(4);
            fullname = fullname.Substring(0, fullname.Length - 1);
            return fullname;
        }
    }
}
