/*
 * Helpers for a WPF DataGrid that find row and cell containers by index or by a point, and that
 * append text, image and numeric columns built in code. Row and cell lookups go through item
 * container generators. These return null for rows or cells that virtualization has not realized,
 * so GetRow and GetCell ask once, scroll the target into view on null, then ask again, and may
 * still return null. The column builders check their string arguments, build a column with a
 * binding, append it to grid.Columns and return it for further tweaks, such as the alignment
 * helpers, which layer a TextBlock style over the column's existing ElementStyle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Common;

namespace UiCommon
{
	public static class DataGridExt
	{
		/// <summary>
		/// 获取指定的DataGridRow对象.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="rowIndex">行索引.</param>
		/// <returns>DataGridRow对象.</returns>
		/// <remarks>如果需要获取的行在DataGrid外，方法会首先将目标行滚动至可视区域，然后通过Generator生成DataGridRow对象，再返回.</remarks>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridRow GetRow ( this DataGrid grid, int rowIndex )
		{
			// ContainerFromIndex only yields rows that currently have a generated container; with
			// row virtualization, rows outside the viewport give null here.
			var rowContainer = (DataGridRow) grid.ItemContainerGenerator.ContainerFromIndex ( rowIndex );
			if ( rowContainer == null )
			{
				// Scrolling brings the item into the viewport so the generator can create its row;
				// the second lookup returns whatever exists afterwards, which may still be null,
				// so callers such as GetCell must handle a null row.
				grid.ScrollIntoView ( grid.Items[rowIndex] );
				rowContainer = (DataGridRow) grid.ItemContainerGenerator.ContainerFromIndex ( rowIndex );
			}
			return rowContainer;
		}

		/// <summary>
		/// 获取指定单元格DataGridCell对象.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="rowIndex">行索引.</param>
		/// <param name="colIndex">列索引.</param>
		/// <returns>单元格DataGridCell对象.</returns>
		/// <remarks>如果需要获取的单元格在DataGrid外，方法会首先将目标行滚动至可视区域，然后通过Generator生成DataGridCell对象，再返回.</remarks>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridCell GetCell ( this DataGrid grid, int rowIndex, int colIndex )
		{
			// Reuses GetRow, so a row outside the viewport is scrolled in first; a null row ends
			// the lookup with null.
			var rowContainer = grid.GetRow ( rowIndex );
			if ( rowContainer == null )
			{
				return null;
			}
			// The row's DataGridCellsPresenter, found through GetVisualChild, owns the generator
			// that maps column indexes to DataGridCell containers; without one the method returns
			// null.
			var presenter = rowContainer.GetVisualChild<DataGridCellsPresenter> ();
			if ( presenter == null )
			{
				return null;
			}
			// A null here means the cell has no container yet, as with a column that is scrolled
			// out horizontally under column virtualization.
			var cell = (DataGridCell) presenter.ItemContainerGenerator.ContainerFromIndex ( colIndex );
			if ( cell != null )
			{
				return cell;
			}
			// This overload scrolls to the column as well as the row, then the cell is looked up
			// once more and returned even if still null; a colIndex outside grid.Columns throws at
			// the indexer.
			grid.ScrollIntoView ( rowContainer, grid.Columns[colIndex] );
			cell = (DataGridCell) presenter.ItemContainerGenerator.ContainerFromIndex ( colIndex );
			return cell;
		}

		/// <inheritdoc cref="DataGridRow"/><inheritdoc cref="DataGridCell"/>
		/// <summary>
		/// 从坐标点获取对应的DataGridRow对象和DataGridCell对象.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="point">坐标点.</param>
		/// <returns>包含DataGridRow对象和DataGridCell对象的对.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Wintellect.PowerCollections.Pair<DataGridRow, DataGridCell> GetRowCell ( this DataGrid grid, Point point )
		{
			// The point is in the grid's own coordinates; InputHitTest returns the topmost element
			// hit, or null when nothing is hit, in which case both halves of the pair stay null.
			var element = grid.InputHitTest ( point );
			var obj = element as DependencyObject;
			var pair = new Wintellect.PowerCollections.Pair<DataGridRow, DataGridCell> ();
			// Climbs the visual tree from the hit element, noting a cell when one is passed and
			// stopping at the first DataGridRow. A hit on a row header or on the space beside the
			// cells gives a row with a null cell, and a hit on a column header, which lies outside
			// any row, gives an empty pair.
			while ( obj != null )
			{
				var cell = obj as DataGridCell;
				if ( cell != null )
				{
					// No break here: the loop keeps climbing so that the row owning the cell is
					// found as well.
					pair.Second = cell;
				}
				var row = obj as DataGridRow;
				if ( row != null )
				{
					pair.First = row;
					break;
				}
				obj = VisualTreeHelper.GetParent ( obj );
			}
			return pair;
		}

		/// <summary>
		/// 添加文本列.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="name">列显示名称.</param>
		/// <param name="width">列宽(单位:像素).</param>
		/// <param name="bindingPath">绑定名.</param>
		/// <param name="isReadOnly">是否只读.</param>
		/// <param name="canUserSort">是否允许排序.</param>
		/// <returns>列对象.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridTextColumn AddTextColumn ( this DataGrid grid, string name, int width, string bindingPath, bool isReadOnly = true, bool canUserSort = true )
		{
			name.AssertNotNullOrEmpty ( "name" );
			bindingPath.AssertNotNullOrEmpty ( "bindingPath" );
			// Width is a star weight, so columns with widths 2 and 1 split the spare space two to
			// one.
			var column = new DataGridTextColumn ()
			{
				Header = name,
				Binding = new Binding ( bindingPath ),
				IsReadOnly = isReadOnly,
				CanUserSort = canUserSort,
				Width = new DataGridLength ( width, DataGridLengthUnitType.Star ),
			};
			grid.Columns.Add ( column );
			return column;
		}

		/// <summary>
		/// 添加图片列.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="name">列显示名称.</param>
		/// <param name="width">列宽(单位:像素).</param>
		/// <param name="bindingPath">绑定名.</param>
		/// <param name="isReadOnly">是否只读.</param>
		/// <param name="canUserSort">是否允许排序.</param>
		/// <returns>列对象.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridTemplateColumn AddImageColumn ( this DataGrid grid, string name, int width, string bindingPath, bool isReadOnly = true, bool canUserSort = true )
		{
			name.AssertNotNullOrEmpty ( "name" );
			bindingPath.AssertNotNullOrEmpty ( "bindingPath" );
			// MinWidth and MaxWidth both equal width, so the star sizing is clamped and the column
			// keeps that width however the grid is resized.
			var column = new DataGridTemplateColumn () { Header = name, IsReadOnly = isReadOnly, CanUserSort = canUserSort, Width = new DataGridLength ( width, DataGridLengthUnitType.Star ), MinWidth = width, MaxWidth = width, };
			var dataTemplate = new DataTemplate ();
			// The template makes every cell an Image whose Source is bound to bindingPath on the
			// row's item.
			var factory = new FrameworkElementFactory ( typeof ( Image ) );
			var binding = new Binding ( bindingPath );
			factory.SetBinding ( Image.SourceProperty, binding );
			dataTemplate.VisualTree = factory;
			column.CellTemplate = dataTemplate;
			grid.Columns.Add ( column );
			return column;
		}

		/// <summary>
		/// 添加数字列.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="name">列显示名称.</param>
		/// <param name="digits">小数位数.</param>
		/// <param name="width">列宽(单位:像素).</param>
		/// <param name="bindingPath">绑定名.</param>
		/// <param name="isReadOnly">是否只读.</param>
		/// <param name="canUserSort">是否允许排序.</param>
		/// <returns>列对象.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridTextColumn AddNumberColumn ( this DataGrid grid, string name, int digits, int width, string bindingPath, bool isReadOnly = true, bool canUserSort = true )
		{
			name.AssertNotNullOrEmpty ( "name" );
			bindingPath.AssertNotNullOrEmpty ( "bindingPath" );
			// Negative digit counts are rejected before any column is built; zero is allowed.
			if ( digits < 0 )
			{
				throw ExceptionHelper.ArgumentNegative ( "digits", digits );
			}
			var column = new DataGridTextColumn ();
			// The custom numeric format is '#.' plus one '#' per digit. For digits 2 it is #.##,
			// so 3.14159 shows as 3.14 and 2.5 stays 2.5, because optional '#' places drop
			// trailing zeros. For digits 0 it is #., which shows 3.7 as 4.
			var numberFormat = "#.";
			for ( int i = 0; i < digits; i++ )
			{
				numberFormat += "#";
			}
			column.Header = name;
			column.Binding = new Binding ( bindingPath ) { StringFormat = numberFormat };
			column.IsReadOnly = isReadOnly;
			column.CanUserSort = canUserSort;
			column.Width = new DataGridLength ( width, DataGridLengthUnitType.Star );
			grid.Columns.Add ( column );
			return column;
		}

		/// <summary>
		/// 添加小于XX的数字列.
		/// </summary>
		/// <param name="grid">DataGrid控件对象.</param>
		/// <param name="name">列显示名称.</param>
		/// <param name="digits">小数位数.</param>
		/// <param name="width">列宽(单位:像素).</param>
		/// <param name="bindingPath">绑定名.</param>
		/// <param name="isReadOnly">是否只读.</param>
		/// <param name="canUserSort">是否允许排序.</param>
		/// <returns>列对象.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridTextColumn AddLessThanNumberColumn ( this DataGrid grid, string name, int digits, int width, string bindingPath, bool isReadOnly = true, bool canUserSort = true )
		{
			name.AssertNotNullOrEmpty ( "name" );
			bindingPath.AssertNotNullOrEmpty ( "bindingPath" );
			if ( digits < 0 )
			{
				throw ExceptionHelper.ArgumentNegative ( "digits", digits );
			}
			var column = new DataGridTextColumn ();
			var numberFormat = "#.";
			for ( int i = 0; i < digits; i++ )
			{
				numberFormat += "#";
			}
			// For digits 2 this yields the composite format '< {0:#.##}'. It is handed to
			// FormatConverter on the binding rather than set as Binding.StringFormat.
			var stringFormat = "< {0:" + numberFormat + "}";
			var binding = new Binding ( bindingPath );
			var converter = new FormatConverter ( stringFormat );
			binding.Converter = converter;
			column.Header = name;
			column.Binding = binding;
			column.IsReadOnly = isReadOnly;
			column.CanUserSort = canUserSort;
			column.Width = new DataGridLength ( width, DataGridLengthUnitType.Star );
			grid.Columns.Add ( column );
			return column;
		}

		/// <summary>
		/// 设置文本列单元格的水平对齐.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetHorizontalAlignment ( this DataGridTextColumn column, HorizontalAlignment alignment )
		{
			// The new Style is BasedOn the column's current ElementStyle, so setters added
			// earlier, such as a vertical alignment, are kept. Each call adds another layer, and a
			// later setter for the same property wins.
			column.ElementStyle = new Style ( typeof ( TextBlock ), column.ElementStyle ) { Setters = { new Setter ( FrameworkElement.HorizontalAlignmentProperty, alignment ) } };
		}

		/// <summary>
		/// 设置文本列单元格的垂直对齐.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetVerticalAlignment ( this DataGridTextColumn column, VerticalAlignment alignment )
		{
			// Layers the same way as the horizontal variant and touches only the VerticalAlignment
			// of the cell's TextBlock.
			column.ElementStyle = new Style ( typeof ( TextBlock ), column.ElementStyle ) { Setters = { new Setter ( FrameworkElement.VerticalAlignmentProperty, alignment ) } };
		}
	}
}
