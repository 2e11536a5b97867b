// Replacement for MvvmDialogs' IDialogService (package not served here): shows dialogs on behalf of view models.
using System.ComponentModel;
using System.Windows;

namespace MvvmDialogs
{
    public interface IDialogService
    {
        bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel);

        MessageBoxResult ShowMessageBox(
            INotifyPropertyChanged ownerViewModel,
            string messageBoxText,
            string caption = "",
            MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None);
    }
}
