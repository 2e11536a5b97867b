/*
 * Path predicates on strings that delegate to Directory.Exists and FileUtils. Only IsParentPath
 * screens out null or empty arguments, returning false before FileUtils is reached.
 */
using System.IO;

namespace Common
{
    public static class PathExtensions
    {
        public static bool DirectoryExists(this string arg)
        {
            return Directory.Exists(arg);
        }

        public static bool IsSamePath(this string arg, string other)
        {
           return FileUtils.IsSamePath(arg, other);
        }

        public static bool IsParentPath(this string arg, string other)
        {
            if (string.IsNullOrEmpty(arg))
               return false;

            if (string.IsNullOrEmpty(other))
               return false;

            return FileUtils.IsParentPath(arg, other);
        }
    }
}
