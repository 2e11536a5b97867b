/*
 * Searches the WPF visual tree below an element for descendants of a given type, visiting children
 * in index order and recursing depth-first through VisualTreeHelper. FindVisualChildren collects
 * matches, while FindVisualChild and the GetVisualChild extension on Visual stop at the first
 * match. When a child matches, none of the searches look inside it, so a match nested inside
 * another match is not found.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace UiCommon
{
    public static class DependObjUtils
    {
        /// <summary>
        /// 根据类型查找对象下层所有的控件
        /// </summary>
        public static List<TChild> FindVisualChildren<TChild>(DependencyObject obj) where TChild : DependencyObject
        {
            List<TChild> ls_children = new List<TChild>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                // A matching child is added and its subtree is not searched, so searching for
                // Border where one Border wraps another returns only the outer one.
                if (child != null && child is TChild)
                {
                    ls_children.Add(child as TChild);
                }
                else
                {
                    ls_children.AddRange(FindVisualChildren<TChild>(child));
                }
            }

            return ls_children;
        }

        /// <summary>
        /// 根据类型查找对象下层第一个同类型控件
        /// </summary>
        public static TChild FindVisualChild<TChild>(DependencyObject obj) where TChild : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject _childspanel = VisualTreeHelper.GetChild(obj, i);
                if (_childspanel != null && _childspanel is TChild)
                {
                    return (TChild)_childspanel;
                }
                else
                {
                    // Depth-first order means a match deep inside the child at index 0 is returned
                    // before a direct child of the same type at index 1.
                    TChild grandChild = FindVisualChild<TChild>(_childspanel);
                    if (grandChild != null)
                    {
                        return grandChild;
                    }
                }
            }
            // Reached when no descendant matches, including when obj has no children at all.
            return null;
        }

        /// <summary>
        /// 下层子控件寻找
        /// </summary>
        /// <param name="parent">控件的父容器对象</param>
        /// <typeparam name="T">控件的类型</typeparam>
        public static T GetVisualChild<T>(this Visual parent) where T : Visual
        {
            T child = default(T);
            //计算其孩子的数目
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (var i = 0; i < numVisuals; i++)
            {
                //利用 VisualTreeHelper.GetChild方法检索一个可视子元素
                var nowChild = (Visual)VisualTreeHelper.GetChild(parent, i);
                // Each child is cast to Visual before the type test, and non-matching children are
                // searched recursively in the same depth-first order as FindVisualChild.
                child = nowChild as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(nowChild);
                }
                // The loop ends at the first child whose own subtree yields a match; otherwise
                // child is still null after the last index and null is returned.
                if (child != null)
                    break;
            }
            return child;
        }
    }

}
