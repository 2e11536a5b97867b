using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common;
namespace UiCommon
{
	/// <summary>
	/// Cell lookup starting from a row that is already realized.
	/// </summary>
	public static class DataGridRowExt
	{
		/// <summary>
		/// 获取指定列号的单元格.
		/// </summary>
		/// <param name="row">行.</param>
		/// <param name="colIndex">列号.</param>
		/// <param name="grid">DataGrid.</param>
		/// <returns>单元格.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridCell GetCell ( this DataGridRow row, int colIndex, DataGrid grid = null )
		{
			row.AssertNotNull ( "row" );
			var presenter = row.GetVisualChild<DataGridCellsPresenter> ();
			var cell = (DataGridCell) presenter.ItemContainerGenerator.ContainerFromIndex ( colIndex );
			if ( cell != null )
			{
				return cell;
			}
			// Without a grid nothing is scrolled, so a cell that has not been generated yet comes
			// back as null.
			if ( grid == null )
			{
				return null;
			}
			grid.ScrollIntoView ( row, grid.Columns[colIndex] );
			cell = (DataGridCell) presenter.ItemContainerGenerator.ContainerFromIndex ( colIndex );
			return cell;
		}

		/// <summary>
		/// 获取指定名称的单元格.
		/// </summary>
		/// <param name="row">行.</param>
		/// <param name="columnName">列名.</param>
		/// <param name="grid">DataGrid.</param>
		/// <returns>单元格.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DataGridCell GetCell ( this DataGridRow row, string columnName, DataGrid grid )
		{
			row.AssertNotNull ( "row" );
			columnName.AssertNotNullOrEmpty ( "columnName" );
			grid.AssertNotNull ( "grid" );
			// Columns are matched on SortMemberPath, not on Header. The first match wins, and no
			// match returns null.
			var column = grid.Columns.FirstOrDefault ( item => item.SortMemberPath.OrdinalEquals ( columnName, false ) );
			if ( column == null )
			{
				return null;
			}
			// The index passed on is the column's position in Columns, not its DisplayIndex.
			return row.GetCell ( grid.Columns.IndexOf ( column ), grid );
		}
	}
}
