// Replacement for MvvmDialogs' OpenFileDialogSettings (package not served here): what an open-file dialog is asked and what it answered.
namespace MvvmDialogs.FrameworkDialogs.OpenFile
{
    public class OpenFileDialogSettings
    {
        public bool AddExtension { get; set; } = true;

        public bool CheckFileExists { get; set; } = true;

        public bool CheckPathExists { get; set; } = true;

        public string DefaultExt { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        public string[] FileNames { get; set; } = new string[0];

        public string Filter { get; set; } = string.Empty;

        public int FilterIndex { get; set; } = 1;

        public string InitialDirectory { get; set; } = string.Empty;

        public bool Multiselect { get; set; }

        public string Title { get; set; } = string.Empty;
    }
}
