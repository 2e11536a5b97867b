using System.Windows;
using System.Windows.Interop;

namespace RevitCommon
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Gives the WPF window Revit as its owner so it stays in front of the Revit main window.
        /// </summary>
        public static void SetOwnerToRevit(this Window window)
        {
            WindowUtils.SetOwnerToRevit(window);
        }

        /// <summary>
        /// Same as SetOwnerToRevit, under the name the command classes call.
        /// </summary>
        public static void SetWpfOwner(this Window window)
        {
            SetOwnerToRevit(window);
        }
    }
}
