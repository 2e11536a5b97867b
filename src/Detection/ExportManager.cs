/*
 * Picks and runs the exporter for a report file. The lowercased extension selects Word (.docx) or
 * Excel (.xlsx), the first record's detect type selects the kind of check, and
 * ExportData.ExportImage selects the classes ending in 2 over those ending in 1. GetWordInstanceBy
 * builds that instance for either format. Export then attaches the progress object and hands over
 * the path. With no records, the method returns before any exporter is created.
 */
using System;
using System.Linq;
using System.IO;
using Common;

namespace Detection
{
    /// <summary>
    /// 导出管理器
    /// </summary>
    public static class ExportManager
    {
        /// <summary>
        /// 导出文件
        /// </summary>
        /// <param name="filePath">路径名</param>
        /// <param name="exportData">导出的相关数据</param>
        public static void Export(string filePath, ExportData exportData, ExternalProgress externalProgress)
        {
            //parameter check
            ArgumentHelperExtensions.AssertNotNullOrEmpty(filePath, "filePath");

            // exportData is checked because its Records are read next. externalProgress is not
            // checked and may be null, which both export bases test for before each use.
            ArgumentHelperExtensions.AssertNotNull(exportData, "exportData");

            // Lowercasing lets a name such as Report.XLSX match the .xlsx case. A path with no
            // extension yields an empty string and falls through to the ArgumentException below.
            var extension = Path.GetExtension(filePath).ToLower();

            var record = exportData.Records.FirstOrDefault();

            //导出时没有任何数据，直接返回
            if (record == null)
            {
                // Returning here, before any exporter exists, means no file at filePath is created
                // or overwritten.
                return;
            }

            // Only the first record's type is read, so it decides the exporter for every record in
            // the collection.
            var detectType = record.GetDetectType();


            //new一个合适的导出类
            IExport exportInfo;
            switch (extension)
            {
                case ".docx":
                    exportInfo = GetWordInstanceBy(ReportFormat.Word, detectType, exportData);
                    break;

                case ".xlsx":
                    // GetWordInstanceBy builds the Excel exporters as well when it is passed
                    // ReportFormat.Excel.
                    exportInfo = GetWordInstanceBy(ReportFormat.Excel, detectType, exportData);
                    break;
                default:
                    throw new ArgumentException("不支持的导出文件格式：" + extension + "。");
            }

            // The progress object must be set before Export, which sizes it to the record count
            // and steps it during the run.
            exportInfo.ExternalProgress = externalProgress;

            exportInfo.Export(filePath);
        }
        /// <summary>
        /// 根据指定参数返回一个ExportInfo实例
        /// </summary>
        /// <param name="format">报告格式</param>
        /// <param name="detectType">检查类型</param>
        /// <param name="exportData">导出的相关数据</param>
        /// <returns>ExportInfo派生类实例</returns>
        private static IExport GetWordInstanceBy(ReportFormat format, DetectType detectType, ExportData exportData)
        {
            //含有图片的版本
            if (exportData.ExportImage)
            {
                // Each format and detect-type pair maps to exactly one class. A DetectType outside
                // Collision, Cross, Parallel and Opening throws InvalidOperationException instead
                // of returning null.
                switch (format)
                {
                    case ReportFormat.Word:
                        switch (detectType)
                        {
                            case DetectType.Collision:
                                return new ExportWordCollision2(exportData);
                            case DetectType.Cross:
                                return new ExportWordCross2(exportData);
                            case DetectType.Parallel:
                                return new ExportWordParallel2(exportData);
                            case DetectType.Opening:
                                return new ExportWordOpening2(exportData);
                            default:
                                throw new InvalidOperationException("不支持的检查类别。");
                        }
                    case ReportFormat.Excel:
                        switch (detectType)
                        {
                            case DetectType.Collision:
                                return new ExportExcelCollision2(exportData);
                            case DetectType.Cross:
                                return new ExportExcelCross2(exportData);
                            case DetectType.Parallel:
                                return new ExportExcelParallel2(exportData);
                            case DetectType.Opening:
                                return new ExportExcelOpening2(exportData);
                            default:
                                throw new InvalidOperationException("不支持的检查类别。");
                        }
                    default:
                        // Export only passes Word or Excel, so this default is not reached from
                        // that path.
                        throw new InvalidOperationException("不支持的报告格式。");
                }
            }

            //不含图片的版本
            switch (format)
            {
                // Reached when ExportImage is false: the same mapping as above, but to the classes
                // ending in 1.
                case ReportFormat.Word:
                    switch (detectType)
                    {
                        case DetectType.Collision:
                            return new ExportWordCollision1(exportData);
                        case DetectType.Cross:
                            return new ExportWordCross1(exportData);
                        case DetectType.Parallel:
                            return new ExportWordParallel1(exportData);
                        case DetectType.Opening:
                            return new ExportWordOpening1(exportData);
                        default:
                            throw new InvalidOperationException("不支持的检查类别。");
                    }
                case ReportFormat.Excel:
                    switch (detectType)
                    {
                        case DetectType.Collision:
                            return new ExportExcelCollision1(exportData);
                        case DetectType.Cross:
                            return new ExportExcelCross1(exportData);
                        case DetectType.Parallel:
                            return new ExportExcelParallel1(exportData);
                        case DetectType.Opening:
                            return new ExportExcelOpening1(exportData);
                        default:
                            throw new InvalidOperationException("不支持的检查类别。");
                    }
                default:
                    throw new InvalidOperationException("不支持的报告格式。");
            }


        }
    }
}
