// Replacement for MvvmDialogs' FolderBrowserDialogSettings (package not served here): what a folder browser is asked and what it answered.
namespace MvvmDialogs.FrameworkDialogs.FolderBrowser
{
    public class FolderBrowserDialogSettings
    {
        public string Description { get; set; } = string.Empty;

        public string SelectedPath { get; set; } = string.Empty;

        public bool ShowNewFolderButton { get; set; } = true;
    }
}
