/*
 * Finds an element's window: its direct parent when that is a Window, otherwise whatever
 * Window.GetWindow returns, possibly null.
 */
using System.Runtime.CompilerServices;
using System.Windows;
namespace UiCommon
{
	public static class FrameworkElementExt
	{
		/// <summary>
		/// 获取拥有者.
		/// </summary>
		/// <param name="element">元素.</param>
		/// <returns>拥有者窗口.</returns>
		/// <remarks>如果parent不存在则向上查找.</remarks>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Window GetOwner ( this FrameworkElement element )
		{
			return ( element.Parent as Window ) ?? Window.GetWindow ( element );
		}
	}
}
