/*
 * Holds the file name of a screenshot taken during capture, with three flags for whether
 * isolation, sectioning and view-filter highlighting were applied when it was taken.
 */
namespace Detection
{
    /// <summary>
    /// 截图过程中保存的截图。
    /// </summary>
    public class CapturedImage
    {
        /// <summary>
        /// Copies each argument into its settable property without any checks, so a null or empty
        /// file name is stored as given.
        /// </summary>
        public CapturedImage(string fileName, bool isolating, bool sectioning, bool avfHighlighting)
        {
            FileName = fileName;
            Isolating = isolating;
            Sectioning = sectioning;
            AvfHighlighting = avfHighlighting;
        }

        /// <summary>
        /// 截图文件名。
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 是否进行了隔离。
        /// </summary>
        public bool Isolating { get; set; }

        /// <summary>
        /// 是否进行了剖切。
        /// </summary>
        public bool Sectioning { get; set; }

        /// <summary>
        /// 是否添加了视图过滤器。
        /// </summary>
        public bool AvfHighlighting { get; set; }
    }
}
