/*
 * Four scopes for detection (selection, filter, view or document), each tagged with a
 * DescriptionAttribute label.
 */
using System.ComponentModel;

namespace MainUi.Detection
{
    public enum DetectRange2
    {
        [Description("临时选择")]
        Selection,

        [Description("选择过滤器")]
        Filter,

        [Description("视图可见")]
        View,

        [Description("整个项目")]
        Document
    }
}
