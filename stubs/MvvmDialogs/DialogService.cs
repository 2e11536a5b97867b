// Replacement for MvvmDialogs' DialogService (package not served here): finds a view model's window by naming convention and shows it.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace MvvmDialogs
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Shows the window named after the view model ("X.FooViewModel" shows "X.Foo", from the view
        /// model's assembly), owned by the owner view model's window; the view model's DialogResult closes it.
        /// </summary>
        public bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            var dialog = CreateWindow(viewModel);
            dialog.Owner = FindOwnerWindow(ownerViewModel);
            dialog.DataContext = viewModel;

            PropertyChangedEventHandler handler = (sender, e) =>
            {
                if (e.PropertyName == nameof(IModalDialogViewModel.DialogResult) && dialog.DialogResult != viewModel.DialogResult)
                {
                    dialog.DialogResult = viewModel.DialogResult;
                }
            };
            viewModel.PropertyChanged += handler;
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                viewModel.PropertyChanged -= handler;
            }
        }

        public MessageBoxResult ShowMessageBox(
            INotifyPropertyChanged ownerViewModel,
            string messageBoxText,
            string caption = "",
            MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.None,
            MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            var owner = FindOwnerWindow(ownerViewModel);
            return owner == null
                ? MessageBox.Show(messageBoxText, caption, button, icon, defaultResult)
                : MessageBox.Show(owner, messageBoxText, caption, button, icon, defaultResult);
        }

        private static Window CreateWindow(IModalDialogViewModel viewModel)
        {
            var viewModelType = viewModel.GetType();
            var name = viewModelType.FullName;
            const string suffix = "ViewModel";
            if (name == null || !name.EndsWith(suffix, StringComparison.Ordinal))
            {
                throw new ArgumentException($"'{name}' does not end with '{suffix}', so no view is named after it.", nameof(viewModel));
            }
            var viewName = name.Substring(0, name.Length - suffix.Length);
            var viewType = viewModelType.Assembly.GetType(viewName);
            if (viewType == null || !typeof(Window).IsAssignableFrom(viewType))
            {
                throw new TypeLoadException($"No window '{viewName}' in {viewModelType.Assembly.GetName().Name} for {name}.");
            }
            return (Window)Activator.CreateInstance(viewType);
        }

        private static Window FindOwnerWindow(INotifyPropertyChanged ownerViewModel)
        {
            // A null owner view model gives no owner window in this stub, where MvvmDialogs
            // rejects it with an ArgumentNullException.
            if (ownerViewModel == null)
            {
                return null;
            }
            // An owner view model with no registered view also gives a null owner here, unlike
            // MvvmDialogs, which throws a ViewNotRegisteredException.
            var view = DialogServiceViews.Views.FirstOrDefault(v => ReferenceEquals(v.DataContext, ownerViewModel));
            return view == null ? null : view as Window ?? Window.GetWindow(view);
        }
    }
}
