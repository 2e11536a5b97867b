/*
 * Writes detection results into a single-sheet xlsx workbook and saves it to a path. Export builds
 * the package in memory and resets the row pointer Row and the record counter Index. It then calls
 * ExportTitle, ExportDate, the derived ExportTitleRow, and the derived ExportRecord once per
 * record, each appending below the last used row. It styles the content block and only then saves.
 * Progress is sized to the record count and stepped once per record. A cancellation seen at any
 * checkpoint leaves the using block before SaveAs, so this method writes no file.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Drawing;
using System;
using System.Linq;
using System.Drawing;
using System.IO;
using Common;

namespace Detection
{
    /// <summary>
    /// 适用于xlsx格式的抽象类
    /// </summary>
    [System.CLSCompliant(false)]
    public abstract class ExportExcelBase : ExportBase
    {
        /// <summary>
        /// 导出的图片占调整后行宽度的百分比
        /// </summary>
        protected const double PIC_ROW_WIDTH_RATIO = 0.15;
        /// <summary>
        /// 导出的图片占调整后行高度的百分比
        /// </summary>
        protected const double PIC_ROW_HEIGHT_RATIO = 0.78;

        /// <summary>
        /// 给派生类用的构造器
        /// </summary>
        /// <param name="exportData">导出的相关数据</param>
        protected ExportExcelBase(ExportData exportData)
            : base(exportData)
        {
            // Pictures start from a fixed height of 200; the width is that height times
            // ASPECT_RATIO, truncated to an int by the cast.
            PictureHeight = 200;
            PictureWidth = (int)(PictureHeight * ASPECT_RATIO);
        }
        ///<inheritdoc cref="IExport.Export(string)"/>
        public override void Export(string filePath)
        {
            //parameter check
            ArgumentHelperExtensions.AssertNotNullOrEmpty(filePath, "filePath");

            // The workbook exists only in memory until SaveAs at the end, so disposing the package
            // on an early return discards everything built so far.
            using (var excelPackage = new ExcelPackage())
            {
                this.Sheet = excelPackage.Workbook.Worksheets.Add("Sheet1");

                //初始化已使用的行的指针为0
                this.Row = 0;
                // Both counters restart at zero so that a reused instance begins at the top of the
                // new sheet. The base ExportTitle and ExportDate then take rows 1 and 2, which
                // GetTitleRowRange and GetContentRange rely on when they start at row 3.
                this.Index = 0;

                // The range equals the record count because StepIt runs once for each exported
                // record in the loop below.
                ExternalProgress?.SetRange(ExportData.Records.Count);


                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                //导出标题行
                ExportTitle();

                //导出日期
                ExportDate();

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                //导出标题行

                ExportTitleRow();

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                //导出记录
                foreach (var record in ExportData.Records)
                {
                    ExportRecord(record);

                    // Cancellation is checked after the record is written but before StepIt, so
                    // the record written last before cancelling is not counted in progress.
                    if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    ExternalProgress?.StepIt();
                }

                //格式化表格，布置样式
                if (!ExportData.Records.IsEmpty())
                {
                    // Styling is skipped when there are no records; otherwise the content range
                    // runs from the header row down to the last row written.
                    SetContentStyle();
                }

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                // Reached only when no checkpoint saw cancellation; SaveAs writes the finished
                // workbook to filePath.
                excelPackage.SaveAs(new FileInfo(filePath));
            }
        }
        /// <summary>
        /// Excel内容操作对象的引用
        /// </summary>
        protected ExcelWorksheet Sheet { get; private set; }
        /// <summary>
        /// 当前Excel表格中已使用的行数
        /// </summary>
        protected int Row { get; set; }
        /// <summary>
        /// 表列数
        /// </summary>
        protected int ColumnCount { get; set; }
        /// <summary>
        /// 导出表头行
        /// </summary>
        protected abstract void ExportTitleRow();
        /// <summary>
        /// 导出标题行
        /// </summary>
        protected virtual void ExportTitle()
        {
            //指针指向下一行
            ++Row;

            // The title is the export name, a space, the description of the result's DetectType
            // and a fixed suffix, written into column 1 of row 1.
            Sheet.Cells[Row, 1].Value = ExportData.Name + " " + EnumExt.GetDescription(ExportData.Result.DetectType) + "分析报告";

            // The title cell is merged across columns 1 to ColumnCount, so ColumnCount needs its
            // final table width before Export starts.
            var range = Sheet.Cells[Row, 1, Row, ColumnCount];
            range.Merge = true;
            range.Style.Font.Size = 18;
            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.CenterContinuous;
            range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
        }
        /// <summary>
        /// 导出日期
        /// </summary>
        protected virtual void ExportDate()
        {
            //指针指向下一行
            ++Row;

            // Format "D" gives the long date pattern of the culture object held in
            // AppContext.CultureManager.Curlture_zh_CN, so the text does not follow the machine's
            // culture.
            var today = DateTime.Today.ToString("D", AppContext.CultureManager.Curlture_zh_CN);

            Sheet.Cells[Row, 1].Value = today;
            // Like the title, the date spans columns 1 to ColumnCount, right-aligned within the
            // merged range.
            var range = Sheet.Cells[Row, 1, Row, ColumnCount];
            range.Merge = true;
            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
            range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
        }
        /// <inheritdoc cref="ExportWordBase.GetTitleRowRange"/>
        protected virtual ExcelRange GetTitleRowRange()
        {
            // Row 3 is fixed because the base ExportTitle and ExportDate take rows 1 and 2. An
            // override that uses a different number of rows would move the header away from this
            // range.
            var range = Sheet.Cells[3, 1, 3, ColumnCount];
            return range;
        }
        /// <inheritdoc cref="ExportWordBase.GetContentRange"/>
        protected virtual ExcelRange GetContentRange()
        {
            // Runs from the header row down to Row, the last row written; if the records ended at
            // row 8, the range is rows 3 to 8 across all columns.
            var range = Sheet.Cells[3, 1, Row, ColumnCount];
            return range;
        }
        /// <inheritdoc cref="ExportWordBase.SetTitleRowStyle"/>
        protected virtual void SetTitleRowStyle()
        {
            var range = GetTitleRowRange();

            // Bold text, thin borders on every side and a solid light fill set the header row
            // apart from the content.
            range.Style.Font.Bold = true;
            range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            range.Style.Fill.PatternType = ExcelFillStyle.Solid;
            range.Style.Fill.BackgroundColor.SetColor(Color.FromArgb(211, 235, 247));
            range.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
        }
        /// <inheritdoc cref="ExportWordBase.SetContentStyle"/>
        protected virtual void SetContentStyle()
        {
            var range = GetContentRange();
            // Columns are auto-fitted from this range only, so the long merged title and date in
            // rows 1 and 2 do not drive the widths.
            range.AutoFitColumns();
            range.Style.VerticalAlignment = ExcelVerticalAlignment.Center;
            range.Style.Border.Left.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Top.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Right.Style = ExcelBorderStyle.Thin;
            range.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
        }
    }
}
