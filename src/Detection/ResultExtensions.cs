/*
 * Resolves a result's Revit document from its DocGuid through Workspace and derives where its data
 * file and image folders lie on disk.
 */
using System.IO;
using Common;

namespace Detection
{
    public static class ResultExtensions
    {
        /// <summary>
        /// Asks Workspace for the document keyed by the result's DocGuid.
        /// </summary>
        public static Autodesk.Revit.DB.Document GetDocument(this IResult result)
        {
            result.AssertNotNull("result");
            return RevitCommon.Workspace.GetDocument(result.DocGuid);
        }

        ///<summary>
        ///获取结果数据的本地文件路径。
        ///</summary>
        ///<param name="result">结果数据。</param>
        ///<returns>结果数据的本地文件路径。</returns>
        public static string GetFilePath(this IResult result)
        {
            result.AssertNotNull("result");
            // An explicit FilePath wins; otherwise the path falls back to the temp folder as
            // <temp>\<UniqueId>.xml, so a result without one still maps to a fixed file name for
            // its UniqueId.
            if (!result.FilePath.IsNullOrEmpty())
            {
                return result.FilePath;
            }

            return Path.Combine(Path.GetTempPath(), result.UniqueId.ToString() + ".xml");
        }

        ///<summary>
        ///获取结果数据的本地文件所在的目录。
        ///</summary>
        ///<param name="result">结果数据。</param>
        ///<returns>结果数据的本地文件所在的目录。</returns>
        public static string GetDirectory(this IResult result)
        {
            result.AssertNotNull("result");
            string path = result.GetFilePath();
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// 获取结果数据关联的本地图片文件夹。
        /// </summary>
        /// <param name="result">结果数据。</param>
        /// <returns>结果数据关联的本地图片文件夹。</returns>
        public static string GetImagesDir(this IResult result)
        {
            result.AssertNotNull("result");
            var dir = result.GetDirectory();
            // Image folders sit beside the data file in a subfolder named by UniqueId, as
            // <dir>\<UniqueId>\Images, so a set FilePath moves them too.
            return Path.Combine(dir, result.UniqueId.ToString(), "Images");
        }
        /// <summary>
        /// 获取结果数据关联的本地带标记的图片文件夹。
        /// </summary>
        /// <param name="result">结果数据。</param>
        /// <returns>结果数据关联的本地带标记的图片文件夹。</returns>
        public static string GetCapturedImagesDir(this IResult result)
        {
            result.AssertNotNull("result");
            var dir = result.GetDirectory();
            // Same layout as GetImagesDir but ending in CapturedImages, so both folders share the
            // UniqueId parent.
            return Path.Combine(dir, result.UniqueId.ToString(), "CapturedImages");
        }
    }
}
