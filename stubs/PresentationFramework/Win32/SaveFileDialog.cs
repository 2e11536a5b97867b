// Runtime stand-in of WPF's Microsoft.Win32.SaveFileDialog (PresentationFramework) under Mono, not used at compile time: what a save-file dialog is asked; nothing is shown.
namespace Microsoft.Win32
{
    public sealed class SaveFileDialog : FileDialog
    {
        public bool CreatePrompt { get; set; }

        public bool OverwritePrompt { get; set; } = true;
    }
}
