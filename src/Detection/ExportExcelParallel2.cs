/*
 * Writes parallel-check result records to an Excel sheet through OfficeOpenXml, one row per record
 * across eleven columns. It overrides ExportExcelBase's header, per-record and column-style steps.
 * Each row holds the sequence name, a captured picture, the category, family, type and id of the
 * two elements, and the distance taken from the record's parallel rule. The picture's size drives
 * both the row height and column 2's width.
 */
using System;
using System.Drawing;
using System.IO;

using OfficeOpenXml;
using OfficeOpenXml.Style;
using OfficeOpenXml.Drawing;

namespace Detection
{
  [CLSCompliant( false )]
  public class ExportExcelParallel2 : ExportExcelBase
  {
    public ExportExcelParallel2( ExportData exportData )
      : base( exportData )
    {
      // Eleven, matching the header cells written in ExportTitleRow.
      ColumnCount = 11;
    }

    protected override void ExportTitleRow()
    {
      // 标题
      Row++;

      Sheet.Cells[ Row, 1 ].Value = "序号";
      Sheet.Cells[ Row, 2 ].Value = "视图";
      Sheet.Cells[ Row, 3 ].Value = "主体类别";
      Sheet.Cells[ Row, 4 ].Value = "主体族名称";
      Sheet.Cells[ Row, 5 ].Value = "主体类型";
      Sheet.Cells[ Row, 6 ].Value = "主体ID";
      Sheet.Cells[ Row, 7 ].Value = "对象类别";
      Sheet.Cells[ Row, 8 ].Value = "对象族名称";
      Sheet.Cells[ Row, 9 ].Value = "对象类型";
      Sheet.Cells[ Row, 10 ].Value = "对象ID";
      Sheet.Cells[ Row, 11 ].Value = "平行净距(mm)";

      SetTitleRowStyle();
    }

    protected override void ExportRecord( IResultRecord record )
    {
      Row++;
      // Incremented before the cast, so a record that is not a ParallelResultRecord still advances
      // the row and index but fills no cells.
      Index++;

      var curRecord = record as ParallelResultRecord;
      if( curRecord == null ) { return; }

      //序号
      var nameValue = curRecord.Name;
      Sheet.Cells[ Row, 1 ].Value = nameValue;

      //设置行高
      var row = Sheet.Row( Row );
      row.Height = PictureHeight * PIC_ROW_HEIGHT_RATIO;

      if( curRecord.CapturedImage != null )
      {
        var capturedImagesDir = record.Result.GetCapturedImagesDir();
        var finalFilePath = Path.Combine( capturedImagesDir, record.CapturedImage.FileName );
        var image = Image.FromFile( finalFilePath );
        var picture = Sheet.Drawings.AddPicture( record.CapturedImage.FileName, image );
        // Zero-based arguments: Row - 1 is the current row and column 1 is the second column, with
        // a 5-pixel inset from the top-left.
        picture.SetPosition( Row - 1, 5, 1, 5 );
        picture.SetSize( PictureWidth, PictureHeight );
      }
      //主体
      Sheet.Cells[ Row, 3 ].Value = curRecord.ElemWrap1.CategoryName;
      Sheet.Cells[ Row, 4 ].Value = curRecord.ElemWrap1.FamilyName;
      Sheet.Cells[ Row, 5 ].Value = curRecord.ElemWrap1.SymbolName;
      Sheet.Cells[ Row, 6 ].Value = curRecord.ElemWrap1.IdValue;
      //对象
      Sheet.Cells[ Row, 7 ].Value = curRecord.ElemWrap2.CategoryName;
      Sheet.Cells[ Row, 8 ].Value = curRecord.ElemWrap2.FamilyName;
      Sheet.Cells[ Row, 9 ].Value = curRecord.ElemWrap2.SymbolName;
      Sheet.Cells[ Row, 10 ].Value = curRecord.ElemWrap2.IdValue;

      var curRuleRecord = curRecord.GetRuleRecord() as ParallelRuleRecord;
      // "#." rounds to an integer without decimals, so 80.6 becomes "< 81", and zero prints as "<
      // ".
      var distValue = $"< {curRuleRecord.Distance:#.}";
      Sheet.Cells[ Row, 11 ].Value = distValue;
    }

    protected override void SetContentStyle()
    {
      base.SetContentStyle();

      // Sized from PictureWidth because column 2 holds the captured image.
      Sheet.Column( 2 ).Width = PictureWidth * PIC_ROW_WIDTH_RATIO;
    }
  }
}
