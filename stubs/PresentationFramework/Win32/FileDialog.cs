// Runtime stand-in of WPF's Microsoft.Win32.FileDialog (PresentationFramework) under Mono, not used at compile time: what a file dialog is asked; nothing is shown.
namespace Microsoft.Win32
{
    public abstract class FileDialog : CommonDialog
    {
        public bool AddExtension { get; set; } = true;

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; } = true;

        public string DefaultExt { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        /// <summary>The file chosen, as the one-item list that a single choice gives.</summary>
        public string[] FileNames => string.IsNullOrEmpty(FileName) ? new string[0] : new[] { FileName };

        public string Filter { get; set; } = string.Empty;

        public int FilterIndex { get; set; } = 1;

        public string InitialDirectory { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;
    }
}
