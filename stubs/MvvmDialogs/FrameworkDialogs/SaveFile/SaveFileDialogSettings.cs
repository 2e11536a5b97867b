// Replacement for MvvmDialogs' SaveFileDialogSettings (package not served here): what a save-file dialog is asked and what it answered.
namespace MvvmDialogs.FrameworkDialogs.SaveFile
{
    public class SaveFileDialogSettings
    {
        public bool AddExtension { get; set; } = true;

        public bool CheckFileExists { get; set; }

        public bool CheckPathExists { get; set; } = true;

        public bool CreatePrompt { get; set; }

        public string DefaultExt { get; set; } = string.Empty;

        public string FileName { get; set; } = string.Empty;

        public string[] FileNames { get; set; } = new string[0];

        public string Filter { get; set; } = string.Empty;

        public int FilterIndex { get; set; } = 1;

        public string InitialDirectory { get; set; } = string.Empty;

        public bool OverwritePrompt { get; set; } = true;

        public string Title { get; set; } = string.Empty;
    }
}
