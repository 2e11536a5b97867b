/*
 * Event handlers for parts of a window template: a close button, an expand toggle and a toolbar
 * region. Each handler finds its host window by walking up the visual tree with GetRootWindow. The
 * toggle and toolbar handlers act only when that window is a NaiveWindowBase.
 */
namespace MainUi.Theme
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Common;
    using UiCommon;

    public partial class SoldarixWindowStyle : ResourceDictionary
    {
        public void PART_ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // GetRootWindow throws if no Window is found, and the exception is not caught here.
            var win = this.GetRootWindow((DependencyObject)sender, true);
            win.Close();
        }

        /// <summary>
        /// Returns the nearest Window at or above dObj; when selfFind is false, the search starts
        /// at the parent even if dObj is itself a Window.
        /// </summary>
        Window GetRootWindow(DependencyObject dObj, bool selfFind = true)
        {
            if(dObj == null)
            {
                throw new ArgumentNullException("GetRootWindow: dObj == null");
            }

            var d = dObj;
            if(selfFind && d is Window)
            {
                return d as Window;
            }

            // When GetParent returns null at the top of the tree, the loop condition still holds,
            // so the next pass throws instead of returning null.
            do
            {
                if(d != null)
                {
                    d = VisualTreeHelper.GetParent(d);
                }
                else
                {
                    throw new InvalidOperationException("GetRootWindow: 已经遍历到可视化树顶端，但是没有找到 Window 根元素");
                }
            }
            while(!(d is Window));

            return d as Window;
        }

        void PART_ButtonToggle_Click(object sender, RoutedEventArgs e)
        {
            // The cast yields null for other Window types, so the toggle does nothing there.
            var win = this.GetRootWindow((DependencyObject)sender, true) as NaiveWindowBase;
            if(win != null)
            {
                // 保存下之前的展开状态
                var expanded = win.IsExpanded;

                try
                {
                    // Any value other than Visible, including Hidden, is switched to Visible.
                    if(expanded == Visibility.Visible)
                    {
                        win.IsExpanded = Visibility.Collapsed;
                    }
                    else
                    {
                        win.IsExpanded = Visibility.Visible;
                    }
                }
                catch(Exception ex)
                {
                    // If setting the property throws, the error is logged and the earlier state is
                    // restored.
                    DiagnosticUtils.Diagnostic(ex, null);
                    win.IsExpanded = expanded;
                }
            }
        }

        void PART_ToolbarRegion_Loaded(object sender, RoutedEventArgs e)
        {
            var region = sender as System.Windows.Controls.StackPanel;
            if(region != null)
            {
                var win = this.GetRootWindow(region, true);
                // Hides the toolbar region in windows that are not NaiveWindowBase, because the
                // expand toggle works only on that type.
                if(!(win is UiCommon.NaiveWindowBase))
                {
                    region.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
