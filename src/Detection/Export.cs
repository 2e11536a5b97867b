/*
 * Report formats and the export contract: IExport writes to a given path and exposes an
 * ExternalProgress property. ReportType offers All, Primary or Secondary.
 */
using System.ComponentModel;
using Common;

namespace Detection
{
    public enum ReportFormat
    {
        [Description("Word 文档(*.docx)")]
        Word,

        [Description("Excel 工作簿(*.xlsx)")]
        Excel
    }

    public interface IExport
    {
        void Export(string path);

        ExternalProgress ExternalProgress { get; set; }
    }
}

namespace MainUi.Detection
{
    public enum ReportType
    {
        [Description("全部")]
        All,

        [Description("主体")]
        Primary,

        [Description("对象")]
        Secondary,
    }
}
