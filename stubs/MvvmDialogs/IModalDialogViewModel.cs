// Replacement for MvvmDialogs' IModalDialogViewModel (package not served here): a view model shown as a modal dialog.
using System.ComponentModel;

namespace MvvmDialogs
{
    public interface IModalDialogViewModel : INotifyPropertyChanged
    {
        /// <summary>The dialog's result; setting it closes the dialog.</summary>
        bool? DialogResult { get; }
    }
}
