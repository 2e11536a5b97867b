// Runtime stand-in of WPF's Microsoft.Win32.CommonDialog (PresentationFramework) under Mono, not used at compile time: a base type of the file dialogs; a dialog cannot be shown here.
namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        /// <summary>Shows nothing: a dialog cannot be shown here.</summary>
        public virtual bool? ShowDialog()
        {
            throw new System.NotSupportedException("WPF does not run here");
        }
    }
}
