/*
 * Maps a point in an ItemsControl to the data item under it by climbing the visual tree from the
 * hit element until a generated item container is found.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
namespace UiCommon
{
	/// <summary>
	/// ItemsControl Extension.
	/// </summary>
	public static class ItemsControlExt
	{
		/// <summary>
		/// 获取指定坐标点包含的元素.
		/// </summary>
		/// <param name="itemsControl">ItemsControl.</param>
		/// <param name="point">坐标点.</param>
		/// <returns>坐标点包含的元素.</returns>
		/// <remarks>返回null，表示指定坐标点没有包含ItemsControl的Item或实际元素.</remarks>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object GetElementFromPoint ( this ItemsControl itemsControl, Point point )
		{
			var elementAtPoint = itemsControl.InputHitTest ( point ) as UIElement;
			while ( elementAtPoint != null )
			{
				// Reaching the control itself means the point lay outside every item container,
				// for example on padding or empty space.
				if ( elementAtPoint == itemsControl )
				{
					return null;
				}
				var element = itemsControl.ItemContainerGenerator.ItemFromContainer ( elementAtPoint );
				// ItemFromContainer gives DependencyProperty.UnsetValue for elements that are not
				// item containers, so the walk moves on to the parent.
				if ( !element.Equals ( DependencyProperty.UnsetValue ) )
				{
					return element;
				}
				elementAtPoint = (UIElement) VisualTreeHelper.GetParent ( elementAtPoint );
			}
			return null;
		}
	}
}
