/*
 * Shows WPF message boxes, file and folder dialogs and view-model-driven windows, and changes
 * native window chrome for WPF windows. Each dialog wrapper follows the same path: check the
 * settings object, copy its values into a new framework dialog with ToDialog, show it, and copy
 * the chosen result back with ToSettings only when the user confirmed. The settings object is
 * therefore both input and output, and it keeps its earlier values on cancel. ShowDialog finds a
 * view window by naming convention from the view model's type. The window helpers edit the native
 * system menu or style bits through the window handle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Common;
using Microsoft.Win32;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.FolderBrowser;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using RevitCommon;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

#pragma warning disable 1591

namespace UiCommon
{
    public static class UiUtil
    {
        #region MessageBox

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MessageBoxResult ShowMessageBox(string messageBoxText,
        string caption = "", MessageBoxButton button = MessageBoxButton.OK,
        MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None)
        {
            // With the defaults this shows a plain OK box with an empty caption, no icon and no
            // preset default result.
            return MessageBox.Show(messageBoxText, caption, button, icon, defaultResult);
        }

        #endregion MessageBox

        #region OpenFileDialog

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ShowOpenFileDialog(OpenFileDialogSettings settings)
        {
            // The settings are both read before and written after the dialog, so they are checked
            // before any dialog is created.
            settings.AssertNotNull("settings");

            var dialog = new OpenFileDialog();
            ToDialog(dialog, settings);

            // ShowDialog blocks until the dialog closes, and its nullable result is returned to
            // the caller unchanged.
            bool? result = dialog.ShowDialog();

            // Only a confirmed choice is copied back, so on false or null the caller's FileName,
            // FileNames and FilterIndex keep the values they went in with.
            if (result == true)
            {
                ToSettings(dialog, settings);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ToDialog(OpenFileDialog dialog, OpenFileDialogSettings settings)
        {
            // Every input option is copied one to one; FileNames is not set here because the
            // dialog only produces it.
            dialog.AddExtension = settings.AddExtension;
            dialog.CheckFileExists = settings.CheckFileExists;
            dialog.CheckPathExists = settings.CheckPathExists;
            dialog.DefaultExt = settings.DefaultExt;
            dialog.FileName = settings.FileName;
            dialog.Filter = settings.Filter;
            dialog.FilterIndex = settings.FilterIndex;
            dialog.InitialDirectory = settings.InitialDirectory;
            dialog.Multiselect = settings.Multiselect;
            dialog.Title = settings.Title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToSettings(OpenFileDialog dialog, OpenFileDialogSettings settings)
        {
            // FileNames carries every selected file when Multiselect was on, and FileName holds
            // the first one; FilterIndex is written back so a later call can reopen on the same
            // filter.
            settings.FileName = dialog.FileName;
            settings.FileNames = dialog.FileNames;
            settings.FilterIndex = dialog.FilterIndex;
        }

        #endregion OpenFileDialog

        #region SaveFileDialog

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ShowSaveFileDialog(SaveFileDialogSettings settings)
        {
            settings.AssertNotNull("settings");

            var dialog = new SaveFileDialog();
            ToDialog(dialog, settings);

            // Same flow as the open dialog, so a cancelled save also leaves the settings
            // untouched.
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                ToSettings(dialog, settings);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ToDialog(SaveFileDialog dialog, SaveFileDialogSettings settings)
        {
            dialog.AddExtension = settings.AddExtension;
            dialog.CheckFileExists = settings.CheckFileExists;
            dialog.CheckPathExists = settings.CheckPathExists;
            // CreatePrompt and OverwritePrompt are the two options the save dialog adds over the
            // open dialog.
            dialog.CreatePrompt = settings.CreatePrompt;
            dialog.DefaultExt = settings.DefaultExt;
            dialog.FileName = settings.FileName;
            dialog.Filter = settings.Filter;
            dialog.FilterIndex = settings.FilterIndex;
            dialog.InitialDirectory = settings.InitialDirectory;
            dialog.OverwritePrompt = settings.OverwritePrompt;
            dialog.Title = settings.Title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ToSettings(SaveFileDialog dialog, SaveFileDialogSettings settings)
        {
            settings.FileName = dialog.FileName;
            settings.FileNames = dialog.FileNames;
            settings.FilterIndex = dialog.FilterIndex;
        }

        #endregion SaveFileDialog

        #region OpenFolderDialog

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ToDialog(FolderBrowserDialog dialog, FolderBrowserDialogSettings settings)
        {
            dialog.Description = settings.Description;
            // SelectedPath serves both as the starting folder here and as the result copied back
            // in ToSettings.
            dialog.SelectedPath = settings.SelectedPath;
            dialog.ShowNewFolderButton = settings.ShowNewFolderButton;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ToSettings(FolderBrowserDialog dialog, FolderBrowserDialogSettings settings)
        {
            settings.SelectedPath = dialog.SelectedPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ShowFolderBrowserDialog(FolderBrowserDialogSettings settings)
        {
            settings.AssertNotNull("settings");

            // The Forms dialog is disposable, so the using block releases it on every return path
            // of the switch below.
            using (var dialog = new FolderBrowserDialog())
            {
                ToDialog(dialog, settings);

                // Workspace.RevitWindow is passed as the owner window of the folder dialog.
                switch (dialog.ShowDialog(Workspace.RevitWindow))
                {
                    // OK and Yes both count as confirmation: the chosen path is copied into the
                    // settings and true is returned.
                    case System.Windows.Forms.DialogResult.OK:
                    case System.Windows.Forms.DialogResult.Yes:
                        ToSettings(dialog, settings);
                        return true;

                    // Abort and No return false without touching the settings.
                    case System.Windows.Forms.DialogResult.Abort:
                    case System.Windows.Forms.DialogResult.No:
                        return false;

                    // Cancel and every other result become null, matching the tri-state bool? of
                    // the file dialog wrappers.
                    default:
                        return null;
                }
            }
        }

        #endregion OpenFolderDialog

        #region AlternativeMvvmDialogs

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool? ShowDialog(IModalDialogViewModel viewModel)
        {
            Type type = viewModel.GetType();
            string typeFullName = type.FullName;

            // The view is located by convention, so the view model's full type name must end in
            // ViewModel; otherwise ArgumentWrongType is called.
            if (!typeFullName.EndsWith("ViewModel"))
            {
                Common.ExceptionHelper.ArgumentWrongType("viewModel");
            }

            // For example, a view model type A.Views.SettingsViewModel in module A.dll yields the
            // name A.Views.Settings, A, the module name without its .dll suffix, which is matched
            // in any case, standing in for the assembly name.
            string temp       = System.Text.RegularExpressions.Regex.Replace(typeFullName, "ViewModel$", "");
            string moduleName = System.Text.RegularExpressions.Regex.Replace(type.Module.Name, @"\.dll$", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            string viewTypeName = temp + ", " + moduleName;
            // Type.GetType with this assembly-qualified name returns null when the type cannot be
            // found, which the next check reports.
            Type viewType = Type.GetType(viewTypeName);

            if (viewType == null)
            {
                Common.ExceptionHelper.ArgumentWrongType("viewModel");
            }

            // CreateInstance needs a public parameterless constructor, and the as cast yields null
            // when the view type is not a WPF Window.
            var window = viewType.Assembly.CreateInstance(viewType.FullName) as Window;
            if (window == null)
            {
                Common.ExceptionHelper.ArgumentWrongType("viewModel");
            }

            // Owner and DataContext are set before ShowDialog, so the window opens over its owner
            // with its bindings already pointing at the view model.
            Workspace.RevitWindow.SetWpfOwner(window);
            window.DataContext = viewModel;
            return window.ShowDialog();
        }

        #endregion AlternativeMvvmDialogs

        #region WindowZoomAndClose

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisableClose(Window window)
        {
            // WindowInteropHelper returns IntPtr.Zero until the native window exists, so the
            // window must already have been shown or have its source initialized.
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            // The return value is read as the Close item's previous state: -1 means there is no
            // Close item and throws, while 0, 1 and 2 are all accepted.
            switch (PInvoke.EnableMenuItem(PInvoke.GetSystemMenu(hWnd, 0), PInvoke.SC_CLOSE, PInvoke.MF_GRAYED))
            {
                case -1:
                    throw new Exception("The Close menu item does not exist.");

                case 0:
                case 2:
                case 1:
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HideSystemMenu(Window window)
        {
            // Only the WS_SYSMENU bit is cleared with & ~, so every other style bit read by
            // GetWindowLong32 is written back unchanged.
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            //Hide the window's system menu icon (the one in side the top left corner)
            PInvoke.SetWindowLong(hWnd, PInvoke.GWL_STYLE, PInvoke.GetWindowLong32(hWnd, PInvoke.GWL_STYLE) & ~PInvoke.WS_SYSMENU);
        }

        #endregion WindowZoomAndClose
    }
}
