/*
 * Writes detection results to a docx file created at the given path. The file holds a cover page
 * ending in a section break, an optional title from derived classes, and one table filled record
 * by record. The sealed Export fixes the order: ExportCover, then ExportTitle, then ExportTable.
 * ExportTable calls the derived InitTable to create Table and the derived ExportRecord for each
 * record, then inserts the table. Progress is sized to the record count and stepped per record. A
 * cancellation at any checkpoint leaves without calling Save.
 */
using Common;
using System;
using System.IO;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace Detection
{
    /// <summary>
    /// 适用于docx格式的抽象类
    /// </summary>
    [System.CLSCompliant(false)]
    public abstract class ExportWordBase : ExportBase
    {
        /// <summary>
        /// 给派生类用的构造器
        /// </summary>
        /// <param name="exportData">导出的相关数据</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected ExportWordBase(ExportData exportData)
            : base(exportData)
        {
            // Word pictures use a height of 225 rather than the 200 of the Excel base; the width
            // is derived the same way and truncated by the cast.
            PictureHeight = 225;
            PictureWidth = (int)(PictureHeight * ASPECT_RATIO);
        }
        ///<inheritdoc cref="IExport.Export(string)"/>
        public sealed override void Export(string filePath)
        {
            ArgumentHelperExtensions.AssertNotNullOrEmpty(filePath, "filePath");

            // Progress is sized before the document is created, so a run cancelled at the first
            // checkpoint still has its range set.
            ExternalProgress?.SetRange(ExportData.Records.Count);

            // The using disposes the DocX when the block ends, including on each early return.
            // Document stays assigned meanwhile because every export step below writes through it.
            using (Document = DocX.Create(filePath))
            {
                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                //导出封面
                ExportCover();

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                //导出标题
                ExportTitle();

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                //导出表格
                ExportTable();

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }


                // Save runs only when no checkpoint saw cancellation.
                Document.Save();
            }

            // Clearing both references after a completed export drops the disposed document and
            // its table from the instance; an early return skips these lines.
            Document = null;
            Table = null;
        }
        /// <summary>
        /// 文档对象
        /// </summary>
        protected DocX Document { get; private set; }
        /// <summary>
        /// 表对象
        /// </summary>
        protected Table Table { get; set; }
        /// <summary>
        /// 初始化表对象
        /// </summary>
        protected abstract void InitTable();
        /// <summary>
        /// 导出封面
        /// </summary>
        protected virtual void ExportCover()
        {
            //1段空白
            Document.InsertParagraph().FontSize(32);

            //1段项目名称
            Document.InsertParagraph(ExportData.Name).FontSize(32).SpacingAfter(50).Alignment = Alignment.center;//设置字体居中


            //1段报告类别
            var detectTypeName = EnumExt.GetDescription(ExportData.Result.DetectType) + "分析报告";
            Document.InsertParagraph(detectTypeName).FontSize(18).SpacingAfter(50).Alignment = Alignment.center;//设置字体居中


            //9段空白
            for (int i = 0; i < 9; i++)
            {
                // Nine empty 32-point paragraphs push the date toward the lower part of the cover
                // page.
                Document.InsertParagraph().FontSize(32);
            }


            //1段日期
            var today = DateTime.Today.ToString("D", AppContext.CultureManager.Curlture_zh_CN);
            Document.InsertParagraph(today).FontSize(16).SpacingAfter(50).Alignment = Alignment.center;//设置字体居中

            //不需要加入目录，所以直接设置分页
            Document.InsertSectionPageBreak(false);
        }
        /// <summary>
        /// 导出标题
        /// </summary>
        protected virtual void ExportTitle()
        {
        }
        /// <summary>
        /// 导出表格
        /// </summary>
        private void ExportTable()
        {
            // InitTable must run first because it creates Table with one row per record, and
            // ExportRecord fills those rows by index.
            InitTable();
            foreach (var record in ExportData.Records)
            {
                ExportRecord(record);

                if (ExternalProgress != null && ExternalProgress.CancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }

                // Progress advances only after the record's row is written and no cancellation was
                // seen.
                ExternalProgress?.StepIt();
            }

            // The table joins the document only after all rows are filled; a cancellation returns
            // before this line, so no table is inserted.
            Document.InsertTable(Table);
        }
    }
}
