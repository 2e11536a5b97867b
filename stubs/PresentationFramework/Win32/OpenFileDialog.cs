// Runtime stand-in of WPF's Microsoft.Win32.OpenFileDialog (PresentationFramework) under Mono, not used at compile time: what an open-file dialog is asked; nothing is shown.
namespace Microsoft.Win32
{
    public sealed class OpenFileDialog : FileDialog
    {
        public OpenFileDialog()
        {
            CheckFileExists = true;
        }

        public bool Multiselect { get; set; }
    }
}
