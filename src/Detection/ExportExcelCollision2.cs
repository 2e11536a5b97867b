/*
 * Writes clash results like the nine-column table, but inserts a view column (column 2) holding
 * each record's captured picture. This shifts the element columns to 3–10. Every record row is
 * made tall enough for a picture, and SetContentStyle widens column 2 to fit picture widths.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using OfficeOpenXml;
using OfficeOpenXml.Drawing;
using Common;

namespace Detection
{
    [CLSCompliant(false)]
    public class ExportExcelCollision2 : ExportExcelBase
    {
        #region 构造函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExportExcelCollision2(ExportData exportData) : base(exportData)
        {
            // Ten columns: the nine of the plain clash table plus the view column.
            ColumnCount = 10;
        }
        #endregion

        #region 受保护的方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportTitleRow()
        {
            Row = Row + 1;
            Sheet.Cells[Row, 1].Value = "序号";
            Sheet.Cells[Row, 2].Value = "视图";
            Sheet.Cells[Row, 3].Value = "主体类别";
            Sheet.Cells[Row, 4].Value = "主体族名称";
            Sheet.Cells[Row, 5].Value = "主体类型";
            Sheet.Cells[Row, 6].Value = "主体ID";
            Sheet.Cells[Row, 7].Value = "对象类别";
            Sheet.Cells[Row, 8].Value = "对象族名称";
            Sheet.Cells[Row, 9].Value = "对象类型";
            Sheet.Cells[Row, 10].Value = "对象ID";

            SetTitleRowStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ExportRecord(IResultRecord record)
        {
            Row = Row + 1;
            Index = Index + 1;

            var collisionRecord = record as CollisionResultRecord;
            if (collisionRecord == null) return;

            string name = collisionRecord.Name;
            
            Sheet.Cells[Row, 1].Value = name;

            var excelRow = Sheet.Row(Row);
            // Every collision row gets the picture height, scaled by the base ratio, even when the
            // record has no image, so all rows share one height.
            excelRow.Height = PictureHeight * PIC_ROW_HEIGHT_RATIO;
			
			if (collisionRecord.CapturedImage != null)
			{
				// The image file is found by joining the result's captured-images directory with
				// the captured image's file name.
				string capturedImagesDir = record.Result.GetCapturedImagesDir();
		        string capturedImage = Path.Combine(capturedImagesDir, record.CapturedImage.FileName);
				
			    System.Drawing.Image image = System.Drawing.Image.FromFile(capturedImage);
			    var pictureChartExcel = Sheet.Drawings.AddPicture(record.CapturedImage.FileName, image);
			    // EPPlus positions are zero-based, so Row - 1 anchors the picture on the current
			    // sheet row (Row 3 gives index 2, which is sheet row 3). Column index 1 is the
			    // view column B, and both offsets are 5 pixels.
			    pictureChartExcel.SetPosition(Row - 1, 5, 1, 5);
			    pictureChartExcel.SetSize(PictureWidth, PictureHeight);
            }
            
            // The element columns start at 3 because column 2 is reserved for the picture.
            Sheet.Cells[Row, 3].Value = collisionRecord.ElemWrap1.CategoryName;
            Sheet.Cells[Row, 4].Value = collisionRecord.ElemWrap1.FamilyName;
            Sheet.Cells[Row, 5].Value = collisionRecord.ElemWrap1.SymbolName;
            Sheet.Cells[Row, 6].Value = collisionRecord.ElemWrap1.IdValue;
            Sheet.Cells[Row, 7].Value = collisionRecord.ElemWrap2.CategoryName;
            Sheet.Cells[Row, 8].Value = collisionRecord.ElemWrap2.FamilyName;
            Sheet.Cells[Row, 9].Value = collisionRecord.ElemWrap2.SymbolName;
            Sheet.Cells[Row, 10].Value = collisionRecord.ElemWrap2.IdValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetContentStyle()
        {
            // Base styling runs first; column 2's width is then set from the picture width.
            base.SetContentStyle();
            Sheet.Column(2).Width = PictureWidth * PIC_ROW_WIDTH_RATIO;
        }
        #endregion
    }
}
